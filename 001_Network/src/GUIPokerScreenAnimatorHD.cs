using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The HD table's screen layout: where each set of table buttons goes and the button sets placed
/// there, so they can be moved together; also whether the free chat line is silenced (while the
/// chat is open in a panel of its own).
/// </summary>
public class GUIPokerScreenAnimatorHD : UINode
{
	public enum ButtonType
	{
		MainMenu,
	}

	private const float MENU_WIDTH = 190f;
	private const float MARGIN = 10f;

	public Dictionary<ButtonType, UINode> Buttons { get; private set; }

	public bool IgnoreFreeChatNotification { get; set; }

	public static GUIPokerScreenAnimatorHD Instantiate(PokerBase _Poker)
	{
		GUIPokerScreenAnimatorHD animator = UITools.CreateObject<GUIPokerScreenAnimatorHD>(_Poker, "ScreenAnimator");
		animator.Create(_Poker.RectInLCS);
		animator.Buttons = new Dictionary<ButtonType, UINode>();
		return animator;
	}

	/// <summary>
	/// The rect of a button set in the table's space; null for a set the layout does not place.
	/// </summary>
	public Rect? ButtonCurrentModeRect(ButtonType _Type)
	{
		switch (_Type)
		{
		case ButtonType.MainMenu:
			return new Rect(RectInLCS.xMax - MENU_WIDTH - MARGIN, RectInLCS.y + MARGIN, MENU_WIDTH, RectInLCS.height * 0.5f);
		}
		return null;
	}
}
