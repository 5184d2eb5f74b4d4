/// <summary>
/// Callback signature for private cards-ready events; takes CardsReadyEventArgsPrivate.
/// </summary>
public delegate void CardsReadyPrivateEventHandler(CardsReadyEventArgsPrivate _Args);
