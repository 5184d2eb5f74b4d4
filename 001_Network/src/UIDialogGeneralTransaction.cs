/// <summary>
/// Id shared by the notification dialogs (transactions, gifts, achievements), so a new one
/// replaces the one on screen instead of stacking on it.
/// </summary>
public class UIDialogGeneralTransaction
{
	public static string ID
	{
		get { return "UIDialogGeneralTransaction"; }
	}
}
