/// <summary>
/// Round phases Preflop to River, 0 to 3; unlike PokerStage, Flop here is 1.
/// </summary>
public enum RoundPhase
{
	Preflop,
	Flop,
	Turn,
	River
}
