/// <summary>
/// Two player view orientations: Left has value 0 and Right has value 1.
/// </summary>
public enum PlayerViewOrientation
{
	Left,
	Right
}
