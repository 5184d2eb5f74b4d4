/// <summary>
/// Poker player phases from None through Sitout, implicitly numbered 0 to 5.
/// </summary>
public enum PokerPlayerPhase 
{
	None,
	BeforeFirstGame,
	NotInGame,
	StandBy,
	DoingStake,
	Sitout
}
