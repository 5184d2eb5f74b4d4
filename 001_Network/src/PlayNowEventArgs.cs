/// <summary>
/// Событие о подключении к столу
/// </summary>
public class PlayNowEventArgs : GameEventArgs {
    /// <summary>
    /// Инициализируем объет данными
    /// </summary>
    public PlayNowEventArgs(TableInfo _TableInfo) : base (_TableInfo.ID) {
        TableInfo = _TableInfo;
    }

    /// <summary>
    /// Стол, на который мы подключились
    /// </summary>
    public TableInfo TableInfo { get; private set; }
}
