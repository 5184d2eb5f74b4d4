/// <summary>
/// Callback signature for public ante events; takes AnteEventArgs and returns nothing.
/// </summary>
public delegate void AnteEventHandler(AnteEventArgs _Args);
