using System;
using UnityEngine;

/// <summary>
/// Window chrome around dialog content: a background and frame drawn behind the content, the
/// content built by the caller inside the padding, and a close button at the top right when a
/// close action is given. The window takes the size of the content plus the padding.
/// </summary>
public class UIWindowFrame : UINode
{
	private UIImage m_Background;
	private UIFrame m_Frame;

	/// <summary>
	/// _Content gets the window node and the inner rect (in the window's space) and returns the
	/// rect the content takes there. _Multiview picks the full-screen window look.
	/// </summary>
	public static UINode Create(UINode _Parent, string _ID, Rect _Rect, Func<UINode, Rect, Rect> _Content, Action _Close, RectOffset _Padding = null, bool _Multiview = false)
	{
		UIWindowFrame frame = UITools.CreateObject<UIWindowFrame>(_Parent, _ID);
		frame.Create(_Rect, _Content, _Close, _Padding, _Multiview);
		return frame;
	}

	private void Create(Rect _Rect, Func<UINode, Rect, Rect> _Content, Action _Close, RectOffset _Padding, bool _Multiview)
	{
		base.Create(_Rect);
		UIStyle style = UIUtils.GetWindowFrameStyle(_Multiview);
		RectOffset padding = _Padding ?? style.Padding ?? new RectOffset();

		// Built before the content so they are drawn behind it; sized once the content is known.
		m_Background = UIImage.Create(this, "background", RectInLCS, UIRender.GetStyle("dialog_background"));
		m_Frame = UIFrame.Create(this, "frame", RectInLCS, style);

		Rect inner = padding.Remove(RectInLCS);
		if (_Content != null)
		{
			Rect content = _Content(this, inner);
			RectInLCS = Rect.MinMaxRect(Mathf.Min(0f, content.xMin - padding.left), Mathf.Min(0f, content.yMin - padding.top), content.xMax + padding.right, content.yMax + padding.bottom);
		}
		m_Background.Rect = RectInLCS;
		m_Frame.Rect = RectInLCS;

		if (_Close != null)
			UIUtils.CreateDialogFrameButtonClose(this, RectInLCS, style, _Close);
	}
}
