/// <summary>
/// Parameterless callback signature for server disconnection; carries no data.
/// </summary>
public delegate void DisconnectedFromServerEventHandler();
