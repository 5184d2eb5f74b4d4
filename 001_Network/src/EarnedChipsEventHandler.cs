/// <summary>
/// Callback signature for earned chips; takes EarnedChipsEventArgs and returns nothing.
/// </summary>
public delegate void EarnedChipsEventHandler(EarnedChipsEventArgs _Args);
