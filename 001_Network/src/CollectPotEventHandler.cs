/// <summary>
/// Callback signature for pot collection; takes CollectPotEventArgs and returns nothing.
/// </summary>
public delegate void CollectPotEventHandler(CollectPotEventArgs _Args);
