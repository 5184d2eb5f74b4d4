/// <summary>
/// Parameterless callback signature for a successful connection; returns nothing.
/// </summary>
public delegate void ConnectionSuccessEventHandler();
