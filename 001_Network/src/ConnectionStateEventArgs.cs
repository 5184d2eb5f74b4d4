using System;

/// <summary>
/// Содержит данные о изменении состояния соединения
/// </summary>
public class ConnectionStateEventArgs : EventArgs {
    /// <summary>
    /// Инициализирует обьект соединения
    /// </summary>
    /// <param name="_State">Состояние соединения</param>
    /// <param name="_Tables">Сведения о загруженных столах</param>
    public ConnectionStateEventArgs(bool _State, TableInfo[] _Tables) {
        // Tables is stored as given, with no copy and no null check.
        State = _State;
        Tables = _Tables;
    }

    /// <summary>
    /// Состояние соединения
    /// </summary>
    public bool State { get; private set; }

    /// <summary>
    /// Сведения о столах
    /// </summary>
    public TableInfo[] Tables { get; private set; }
}
