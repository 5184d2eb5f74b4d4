/// <summary>
/// Four style states, with Focus, Default, Press, Checked and Selected aliasing them.
/// </summary>
public enum UIStyleStateType
{
	Normal,
	Hover,
	Active,
	Focused,
	Focus = Focused, Default = Normal, Press = Active, Checked = Active, Selected = Active
}
