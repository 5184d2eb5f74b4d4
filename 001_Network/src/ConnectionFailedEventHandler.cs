/// <summary>
/// Parameterless callback signature for a failed connection; returns nothing.
/// </summary>
public delegate void ConnectionFailedEventHandler();
