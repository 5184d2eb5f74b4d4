/*
 * Image node built with the Normal style state that ignores events, used as a button frame.
 */
using UnityEngine;

public class UIFrame : UIImage
{
	public static UIFrame Create(UINode _Group, string _ID, Rect _Rect, UIStyle _Style)
	{
		UIFrame uIFrame = UITools.CreateObject<UIFrame>(_Group, _ID);
		uIFrame.Create(_Rect, UIStyleStateType.Normal, true, _Style);
		uIFrame.IgnoreEvents = true;
		return uIFrame;
	}
}
