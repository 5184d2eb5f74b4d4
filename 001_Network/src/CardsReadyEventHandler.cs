/// <summary>
/// Callback signature for public cards-ready events; takes CardsReadyEventArgs.
/// </summary>
public delegate void CardsReadyEventHandler(CardsReadyEventArgs _Args);
