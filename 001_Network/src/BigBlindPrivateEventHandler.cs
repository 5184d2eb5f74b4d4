/// <summary>
/// Callback signature for private big blind events; takes BigBlindEventArgsPrivate.
/// </summary>
public delegate void BigBlindPrivateEventHandler(BigBlindEventArgsPrivate _Args);
