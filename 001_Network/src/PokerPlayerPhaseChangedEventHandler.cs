/// <summary>
/// Handler delegate for poker player phase changes, taking PlayerPhaseChangedEventArgs as argument.
/// </summary>
public delegate void PokerPlayerPhaseChangedEventHandler( PlayerPhaseChangedEventArgs _Args );
