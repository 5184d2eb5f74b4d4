using UnityEngine;

/// <summary>
/// The menu bar's button that leads to the multiview screen: a text-less button drawn with the
/// given style. What the press does is set by the multiview manager through Action.
/// </summary>
public class UIMultiviewButton : UIButton
{
	public static UIMultiviewButton Create(UINode _Group, string _ID, Rect _Rect, UIStyle _Style)
	{
		UIMultiviewButton button = UITools.CreateObject<UIMultiviewButton>(_Group, _ID);
		button.Create(_Rect, null, string.Empty, null, UIStyleStateType.Normal, true, _Style, null, UIButtonHoverModificator.AppearingEffect);
		return button;
	}
}
