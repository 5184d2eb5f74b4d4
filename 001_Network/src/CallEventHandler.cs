/// <summary>
/// Callback signature for call actions; takes CallEventArgs and returns nothing.
/// </summary>
public delegate void CallEventHandler(CallEventArgs _Args);
