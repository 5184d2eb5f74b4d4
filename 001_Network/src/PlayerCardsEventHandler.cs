/// <summary>
/// Handler delegate for player card events, taking CardsCombinationEventArgs as its argument.
/// </summary>
public delegate void PlayerCardsEventHandler( CardsCombinationEventArgs _Args );
