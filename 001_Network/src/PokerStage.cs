/// <summary>
/// Poker community card stages Flop, Turn and River, numbered 0 to 2.
/// </summary>
public enum PokerStage
{
	Flop,
	Turn,
	River
}
