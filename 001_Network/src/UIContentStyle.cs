/// <summary>
/// Modal is the default value of this enum.
/// </summary>
public enum UIContentStyle
{
	Modal,
	List,
	Popup,
	Full,
	Dialog = Modal,
}
