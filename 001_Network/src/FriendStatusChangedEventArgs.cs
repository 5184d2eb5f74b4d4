using System;

/// <summary>
/// Об изменении статуса друга
/// </summary>
public class FriendStatusChangedEventArgs : EventArgs {

    /// <summary>
    /// Конструктор, инициализирует данные
    /// </summary>
    public FriendStatusChangedEventArgs(UInt64 _ID, bool _Online) {
        // ID is the friend's ID and Online is the new status.
        ID = _ID;
        Online = _Online;
    }

    /// <summary>
    /// Идентификатор друга, статус которого обновлен
    /// </summary>
    public UInt64 ID { get; private set; }

    /// <summary>
    /// В сети ли 
    /// </summary>
    public bool Online { get; private set; }
}
