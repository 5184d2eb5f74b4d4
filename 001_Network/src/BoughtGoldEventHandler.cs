/// <summary>
/// Callback signature for gold purchases; takes BoughtGoldEventArgs and returns nothing.
/// </summary>
public delegate void BoughtGoldEventHandler(BoughtGoldEventArgs _Args);
