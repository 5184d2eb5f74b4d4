/*
 * A bubble with a text label and Yes and No buttons aligned to its right edge; each button just
 * invokes the action passed to Create. All positions are derived from RectInLCS through the margin
 * properties, so Create must set the base rect before adding the children.
 */
using System;
using UnityEngine;

public class UIMessageQuestion : UINode
{
    public static UIMessageQuestion Create(UINode _Group, string _ID, Rect _Rect, string _Text, Action _YesButtonAction, Action _NoButtonAction)
	{
		UIMessageQuestion Node = UITools.CreateObject<UIMessageQuestion>(_Group, _ID);
		Node.Create(_Rect, _Text, _YesButtonAction, _NoButtonAction);
		return Node;
    }

	private int TopMargin    { get { return 24; } }
    private int BottomMargin { get { return 28; } }
    private int RightMargin  { get { return 42; } }
    private int HorizontalMargin { get { return 19; } }

    private int ButtonWidth { get { return AppConfig.IS_HD ? 150 : 100; } }
	/// <summary>
	/// Node height minus the top and bottom margins; for example, 100 - (24 + 28) = 48.
	/// </summary>
	private int TextHeight   { get { return Mathf.FloorToInt(RectInLCS.height) - (TopMargin + BottomMargin); } }

	private Rect YesButtonRect  { get { return new Rect(RectInLCS.xMax - ButtonWidth - RightMargin, RectInLCS.y + TopMargin, ButtonWidth, TextHeight + 1); } }
	/// <summary>
	/// Placed left of the Yes button with a 19-pixel gap, so without HD its left edge is xMax -
	/// 261.
	/// </summary>
	private Rect NoButtonRect   { get { return new Rect(RectInLCS.xMax - ButtonWidth * 2 - RightMargin - HorizontalMargin, RectInLCS.y + TopMargin, ButtonWidth, TextHeight + 1); } }
    /// <summary>
    /// The No button's left x is used as the width, so the label reaches that button when the local
    /// rect starts at x 0.
    /// </summary>
    private Rect LabelRect      { get { return new Rect(RectInLCS.xMin, RectInLCS.yMin, NoButtonRect.xMin, RectInLCS.height); } }

	private UIStyle BubbleStyle
	{
		get
		{
			string StyleName = "messages_newmsg_bubble";
			if (AppConfig.IS_HD)
			{
				StyleName += "_hd";
			}
			return UIRender.GetStyle(StyleName);
		}
	}

    public void Create(Rect _Rect, string _Text, Action _YesButtonAction, Action _NoButtonAction)
    {
        base.Create(_Rect);

	    UIImage.Create(this, "background", RectInLCS, BubbleStyle);
        UIText.Create(this, "text", LabelRect, _Text, UIRender.GetStyle("message_question_text"));
        UIButton.Create(this, "yes_button", YesButtonRect, Language.Get("DIALOG_QUIT_YES"), UIRender.GetStyle("messages_question_button"), _YesButtonAction);
        UIButton.Create(this, "no_button", NoButtonRect, Language.Get("DIALOG_QUIT_NO"), UIRender.GetStyle("messages_question_button"), _NoButtonAction);
    }
}
