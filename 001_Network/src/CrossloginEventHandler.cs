/// <summary>
/// Parameterless callback signature for cross-login events; carries no data.
/// </summary>
public delegate void CrossloginEventHandler();
