/// <summary>
/// Reflection types; X is an alias that shares Horizontal's value 1.
/// </summary>
public enum UIReflectType
{
	None,
	Horizontal,
	Vertical,
	X = Horizontal
}
