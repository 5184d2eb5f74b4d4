/// <summary>
/// Desk selection modes; MinBet is an alias sharing Inserts' value 0.
/// </summary>
public enum PokerDeskSelectionType
{
	Inserts,
	Simple,
	Difficulty,
	MinBet = Inserts
}
