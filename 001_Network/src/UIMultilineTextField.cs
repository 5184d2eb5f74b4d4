using UnityEngine;

/// <summary>
/// A text field whose text wraps over several lines: its height grows with the text (never below
/// the height it was made with), which OnChangeSize reports to the layout around it.
/// </summary>
public class UIMultilineTextField : UITextField
{
	private float m_MinHeight;

	public static UIMultilineTextField Instantiate(UINode _Group, string _ID, Rect _Rect, string _Text, string _Placeholder, UIStyle _Style, int _MaxLength, bool _Commit, UIKeyboardType _KeyboardType, bool _CutInitialString)
	{
		UIMultilineTextField field = UITools.CreateObject<UIMultilineTextField>(_Group, _ID);
		field.m_MinHeight = _Rect.height;
		field.Create(_Rect, _Text, _Placeholder, _Style, _MaxLength, _Commit, _KeyboardType, _CutInitialString);
		field.FitHeight();
		return field;
	}

	protected override void CommitChanges(bool _KeepEditing)
	{
		base.CommitChanges(_KeepEditing);
		FitHeight();
	}

	private void FitHeight()
	{
		UIStyle style = Style;
		if (style == null)
			return;
		string text = string.IsNullOrEmpty(Text) ? PlaceHolder : Text;
		float height = string.IsNullOrEmpty(text) ? 0f : style.CalcScreenHeight(text, RectInLCS.width - style.Padding.horizontal);
		height = Mathf.Max(m_MinHeight, height);
		Rect rect = RectInLCS;
		if (rect.height != height)
			RectInLCS = new Rect(rect.x, rect.y, rect.width, height);
	}
}
