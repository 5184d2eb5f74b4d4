/// <summary>
/// Callback signature for broadcast messages; takes BroadcastEventArgs and returns nothing.
/// </summary>
public delegate void BroadcastEventHandler(BroadcastEventArgs _Args);
