/// <summary>
/// Modal is the default value of this enum.
/// </summary>
public enum UIContentStyle
{
	Modal,
	List,
	// The live presentation of a server event (EventManager asks for Modal) goes by these names too.
	Popup = Modal,
	Full = Modal,
	Dialog = Modal,
}
