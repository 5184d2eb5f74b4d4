using UnityEngine;

/// <summary>
/// A single-line text field for passwords: whatever keyboard is asked for, the text is shown
/// masked with '*' and typed on the password keyboard.
/// </summary>
public class UIPassField : UITextField
{
	// Parameter names as the login form names them.
	public static UIPassField Create(UINode _Group, string _ID, Rect _Rect, string _Text, string _Placeholder, UIStyle _Style, int maxSymbols, bool bSingleLine, UIKeyboardType keyboardType)
	{
		UIPassField field = UITools.CreateObject<UIPassField>(_Group, _ID);
		// A single-line field applies typed text as it goes (UITextField's _Commit); the keyboard is
		// always the password one, which also masks the text.
		field.Create(_Rect, _Text, _Placeholder, _Style, maxSymbols, bSingleLine, UIKeyboardType.Password, true);
		return field;
	}
}
