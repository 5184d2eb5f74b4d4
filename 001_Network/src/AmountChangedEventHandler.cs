/// <summary>
/// Callback signature for amount changes; takes AmountChangedEventArgs and returns nothing.
/// </summary>
public delegate void AmountChangedEventHandler(AmountChangedEventArgs _Args);
