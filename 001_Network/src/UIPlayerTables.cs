/*
 * Shows a button that opens the lobby view of another player's tables while that player is online
 * and in a game, and collapses to zero height otherwise. Update re-evaluates that condition every
 * frame and rebuilds the button only when the result flips.
 */
using System;
using UnityEngine;

public class UIPlayerTables : UINode
{
	public static UIPlayerTables Create(UINode _Group, string _ID, Rect _Rect, PlayerInfo _Profile, Action _Action)
	{
		return Create(_Group, _ID, _Rect, _Profile, UIRender.GetStyle("menu_page_button"), _Action);
	}

	public static UIPlayerTables Create(UINode _Group, string _ID, Rect _Rect, PlayerInfo _Profile, UIStyle _Style, Action _Action)
	{
		UIPlayerTables Object = UITools.CreateObject<UIPlayerTables>(_Group, _ID);
		Object.Create(_Rect, _Profile, _Style, _Action);
		return Object;
	}

	private void Update()
	{
		if (m_Player != null)
			UpdateTables();
	}

	public void Create(Rect _Rect, PlayerInfo _Player, UIStyle _Style, Action _Action)
	{
		Create(_Rect);
		m_Style = _Style;
		m_Action = _Action;
		m_Player = _Player;
		// A zero height in the given rect falls back to a 52-pixel button.
		m_Height = RectInLCS.height == 0 ? 52 : RectInLCS.height;
		UpdateTables(true);
	}

	private void UpdateTables(bool _Force = false)
	{
		// The player's own account never gets the button.
		bool inGame = !m_Player.IsAccount && m_Player.InGame && m_Player.Online;
		if (m_IsInGame == inGame && !_Force)
			return;
		m_IsInGame = inGame;

		// Button should be rebuilded because ready state can changed while button is active
		RemoveAllNodes();
		if (m_IsInGame)
		{
			UIButton.Create(
				this,
				"button",
				new Rect(0, 0, RectInLCS.width, m_Height),
				Language.Get("PROFILE_VIEW_TABLES"),
				m_Style,
				() =>
				{
					// The optional action runs after the lobby is opened.
					MenuLobby.Instantiate(m_Player, true, MultiviewSlot.All);
					if (m_Action != null)
						m_Action();
				},
				UIButtonHoverModificator.DarkeningEffect
			);
			// Adds 3 pixels of spacing below the button.
			RectInLCS = new Rect(0, 0, RectInLCS.width, m_Height + 3);
		}
		else
			RectInLCS = new Rect(0, 0, RectInLCS.width, 0);
	}

	private PlayerInfo m_Player;
	private bool m_IsInGame;
	private float m_Height;
	private UIStyle m_Style;
	private Action m_Action;
}
