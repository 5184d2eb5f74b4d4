/// <summary>
/// None is 0, meaning no direction.
/// </summary>
public enum UIEventDirection
{
	None,
	/// <summary>
	/// Up is supported only for keyboard input
	/// </summary>
	Up,
	/// <summary>
	/// Down is supported only for keyboard input
	/// </summary>
	Down,
	Left,
	Right,
};
