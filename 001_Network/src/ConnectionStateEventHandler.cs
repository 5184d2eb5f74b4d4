/// <summary>
/// Callback signature for connection state changes; takes ConnectionStateEventArgs.
/// </summary>
public delegate void ConnectionStateEventHandler(ConnectionStateEventArgs _Args);
