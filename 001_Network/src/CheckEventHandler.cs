/// <summary>
/// Callback signature for check actions; takes CheckEventArgs and returns nothing.
/// </summary>
public delegate void CheckEventHandler(CheckEventArgs _Args);
