/// <summary>
/// Poker table difficulty levels Easy, Normal and Hard, numbered 0 to 2.
/// </summary>
public enum PokerTableDifficulty
{
	Easy,
	Normal,
	Hard
}
