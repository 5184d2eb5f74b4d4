/// <summary>
/// Callback signature for bet events; takes BetEventArgs and returns nothing.
/// </summary>
public delegate void BetEventHandler(BetEventArgs _Args);
