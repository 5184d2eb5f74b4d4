/// <summary>
/// Callback signature for in-game gifts; takes GameGiftReceivedEventArgs and returns nothing.
/// </summary>
public delegate void GameGiftReceivedEventHandler(GameGiftReceivedEventArgs _Args);
