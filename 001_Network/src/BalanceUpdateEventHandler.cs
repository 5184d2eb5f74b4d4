/// <summary>
/// Callback signature for balance updates; takes BalanceUpdateEventsArgs and returns nothing.
/// </summary>
public delegate void BalanceUpdateEventHandler(BalanceUpdateEventsArgs _Args);
