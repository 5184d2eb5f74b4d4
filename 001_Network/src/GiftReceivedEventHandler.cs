/// <summary>
/// Callback signature for received gifts; takes GiftReceivedEventArgs and returns nothing.
/// </summary>
public delegate void GiftReceivedEventHandler(GiftReceivedEventArgs _Args);
