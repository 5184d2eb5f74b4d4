/// <summary>
/// Callback signature for public big blind events; takes BigBlindEventArgs.
/// </summary>
public delegate void BigBlindEventHandler(BigBlindEventArgs _Args);
