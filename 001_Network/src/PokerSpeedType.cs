/// <summary>
/// Poker speed types: NORMAL has value 0 and FAST has value 1.
/// </summary>
public enum PokerSpeedType
{
	NORMAL,
	FAST
}
