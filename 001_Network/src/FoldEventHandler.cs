/// <summary>
/// Callback signature for fold actions; takes FoldEventArgs and returns nothing.
/// </summary>
public delegate void FoldEventHandler(FoldEventArgs _Args);
