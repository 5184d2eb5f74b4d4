/// <summary>
/// Poker table access kinds: Public has value 0, Private has value 1.
/// </summary>
public enum PokerTableAccess
{
	Public,
	Private
}
