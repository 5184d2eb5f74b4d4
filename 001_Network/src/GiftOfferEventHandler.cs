/// <summary>
/// Callback signature for gift offers; takes GiftOfferEventArgs and returns nothing.
/// </summary>
public delegate void GiftOfferEventHandler(GiftOfferEventArgs _Args);
