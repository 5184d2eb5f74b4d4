/// <summary>
/// Callback signature for gifted chips; takes ChipsGiftedEventArgs and returns nothing.
/// </summary>
public delegate void ChipsGiftedEventHandler(ChipsGiftedEventArgs _Args);
