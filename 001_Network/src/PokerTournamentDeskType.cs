/// <summary>
/// Tournament desk types; values run 0 to 5, then NewbieWithBots jumps to 9.
/// </summary>
public enum PokerTournamentDeskType
{
	Regular = 0,
	Private,
	Sitngo,
	ShootoutRound1,
	ShootoutRound2,
	ShootoutRound3	= 5,
	NewbieWithBots	= 9,
}
