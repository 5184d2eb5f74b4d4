/// <summary>
/// Callback signature for VIP purchases; takes BoughtVipEventArgs and returns nothing.
/// </summary>
public delegate void BoughtVipEventHandler(BoughtVipEventArgs _Args);
