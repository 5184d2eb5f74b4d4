/// <summary>
/// Callback signature for game end events; takes GameEndedEventArgs and returns nothing.
/// </summary>
public delegate void GameEndedEventHandler(GameEndedEventArgs _Args);
