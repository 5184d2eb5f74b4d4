/// <summary>
/// Normal is the default value of this enum.
/// </summary>
public enum UIStyleStateType
{
	Normal,
	Hover,
	Active,
	Focused
}
