/*
 * Builds the HD poker menu as a vertical button set placed at the animator's current main-menu
 * button rect, then registers that set with the animator.
 */
using System.Collections.Generic;
using UnityEngine;

public class GUIPokerMenuHD : GUIPokerMenu
{	
	public void Create(Rect _Rect, List<UIMenu.ButtonConfig> _ButtonConfigs)
	{
		base.Create(_Rect);
		
		UINode buttonset = UIMenuVerticalButtonset.Instantiate(
			this, 
			Poker.ScreenAnimator.ButtonCurrentModeRect(GUIPokerScreenAnimatorHD.ButtonType.MainMenu).Value, 
			_ButtonConfigs, 
			UIRender.GetStyle("game_menu_button_active_poker_hd"), 
			38, 
			8);
			
		Poker.ScreenAnimator.Buttons[GUIPokerScreenAnimatorHD.ButtonType.MainMenu] = buttonset;
	}
}
