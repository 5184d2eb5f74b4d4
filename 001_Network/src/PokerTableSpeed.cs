/// <summary>
/// Table speed options; Any is 0, the enum's default value, then Normal and Fast.
/// </summary>
public enum PokerTableSpeed
{
	Any,
	Normal,
	Fast
}
