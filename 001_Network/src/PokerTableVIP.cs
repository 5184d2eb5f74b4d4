/// <summary>
/// VIP table visibility choices: DoNotShowVIP, OnlyVIP and All, numbered 0 to 2.
/// </summary>
public enum PokerTableVIP
{
	DoNotShowVIP,
	OnlyVIP,
	All
}
