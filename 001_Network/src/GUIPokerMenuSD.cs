/*
 * Builds the poker table's slide-down menu. A resume entry is put first and a settings entry last
 * in the caller's list, which is changed in place. The menu is placed left of the poker area's
 * right edge, shifted further left when multiview is enabled, and an optional multiview button
 * sits just right of it.
 */
using System.Collections.Generic;
using UnityEngine;
using DataObjects;

public class GUIPokerMenuSD : GUIPokerMenu
{
	private const float MENU_BUTTON_WIDTH = 130.0f;

	private const float MENU_BUTTON_HEIGHT = 50.0f;

	private const float MENU_WIDTH = 280.0f;

	private const float POKER_MENU_OFFSET = 20.0f;

	private const float POKER_MENU_OFFSET_MULTIVIEW = 55.0f;

	private UIMultiviewButton m_MultiviewButton;

	public UIMultiviewButton MultiviewButton
	{
		get
		{
			return m_MultiviewButton;
		}
	}

	public void Create(Rect _Rect, List<UIMenu.ButtonConfig> _ButtonConfigs, bool _CreateMultiviewButton)
	{
		base.Create(_Rect);
		// Declared before the resume lambda so the lambda can capture it; it is assigned at
		// instantiation, before the button can be pressed.
		UIMenuSlidedown uiMenuSlidedown = null;
		_ButtonConfigs.Insert(
			0,
			new UIMenu.ButtonConfig(
				"GAME_RESUME", () => { uiMenuSlidedown.HideMenu(); }));

		_ButtonConfigs.Add(
			new UIMenu.ButtonConfig(
				"GAME_MENU_SETTINGS", () => { MenuSettings.Instantiate(false); }));

		float fMenuOffset = (Account.instance.EnableMultiview ? POKER_MENU_OFFSET_MULTIVIEW : 0.0f);

		// With width 800 and multiview on, x is 800 - 20 - 55 = 725.
		Vector2 vecMenuTopRightPosition = new Vector2(Poker.RectInLCS.width - POKER_MENU_OFFSET - fMenuOffset, 0);

		// Slide-Container.
		Rect rectSlideContainer = new Rect(vecMenuTopRightPosition.x - MENU_WIDTH + 4, 0, MENU_WIDTH, RectInLCS.height);

		// Togglable Button.
		Rect rectToggleButton = new Rect(rectSlideContainer.width - MENU_BUTTON_WIDTH, 0, MENU_BUTTON_WIDTH, MENU_BUTTON_HEIGHT);
		uiMenuSlidedown = UIMenuSlidedown.Instantiate(this, rectSlideContainer, rectToggleButton, _ButtonConfigs, UIRender.GetStyle("poker_menu_button"));

		if (_CreateMultiviewButton)
		{
			m_MultiviewButton = UIMultiviewButton.Create(
				this, "multiview.Button", new Rect(vecMenuTopRightPosition.x + 15, -5, MENU_BUTTON_HEIGHT, MENU_BUTTON_HEIGHT),
				UIRender.GetStyle("side_button_top"));
			// The button is created even when multiview is off, but starts hidden.
			m_MultiviewButton.gameObject.SetActive(Account.instance.EnableMultiview);
		}
	}

}
