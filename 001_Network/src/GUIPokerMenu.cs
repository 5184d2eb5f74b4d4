/*
 * Builds the poker menu as the HD or SD subclass chosen by AppConfig.IS_HD, sets its Poker
 * reference, then calls that subclass's Create; only the SD path receives the multiview flag.
 */
using System.Collections.Generic;
using UnityEngine;

public abstract class GUIPokerMenu : UINode
{
	protected PokerBase Poker { get; private set; }
	
	protected GUIPokerMenu() : base() {}
	
	public static GUIPokerMenu Instantiate(UINode _Group, Rect _Rect, PokerBase _Poker, List<UIMenu.ButtonConfig> _ButtonConfigs, bool _CreateMultiviewButton = true)
	{
		GUIPokerMenu pokerMenu = null;
		if (AppConfig.IS_HD)
		{
			pokerMenu = UITools.CreateObject<GUIPokerMenuHD>(_Group, "GUIPokerMenu");
			// Poker must be set before Create, because the HD Create reads Poker.ScreenAnimator.
			pokerMenu.Poker = _Poker;
			((GUIPokerMenuHD)pokerMenu).Create(_Rect, _ButtonConfigs);
		}
		else
		{
			pokerMenu = UITools.CreateObject<GUIPokerMenuSD>(_Group, "GUIPokerMenu");
			pokerMenu.Poker = _Poker;
			((GUIPokerMenuSD)pokerMenu).Create(_Rect, _ButtonConfigs, _CreateMultiviewButton);
		}
		return pokerMenu;
	}
}
