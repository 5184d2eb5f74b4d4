/// <summary>
/// Callback signature for game start events; takes GameStartedEventArgs, returns nothing.
/// </summary>
public delegate void GameStartedEventHandler(GameStartedEventArgs _Args);
