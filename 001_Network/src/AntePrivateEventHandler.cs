/// <summary>
/// Callback signature for private ante events; takes AnteEventArgsPrivate, returns nothing.
/// </summary>
public delegate void AntePrivateEventHandler(AnteEventArgsPrivate _Args);
