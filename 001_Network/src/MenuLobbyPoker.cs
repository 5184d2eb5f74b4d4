/*
 * Builds the poker lobby on top of MenuLobby, which calls the overridden hooks. CreateWheel places
 * the bets wheel between the profile panel and the friends button, and CreateMenu lays out a row
 * of buttons left to right through NextRect. Each filter button writes its choice into
 * Account.instance and calls FilterChanged, which relabels the strip from the Account and searches
 * again. The controller's CategoryChanged event drives OnCategoryChanged, which relabels the strip
 * and moves the wheel to the Account's poker category.
 */
using System;
using UnityEngine;

/// <summary>
/// The poker lobby: the table row of the base lobby, the bets wheel of the desk categories and a
/// strip of filter buttons (seats, speed, full, empty and VIP tables) kept in the Account.
/// </summary>
public class MenuLobbyPoker : MenuLobby
{
	/// <summary>
	/// Keys of m_Buttons. Only one of Empty and Vip ever gets a button, chosen by
	/// AppConfig.SUPPORT_VIP.
	/// </summary>
	private enum Filter
	{
		Back,
		Seats,
		Speed,
		Full,
		Empty,
		Vip,
	}

	/// <summary>
	/// Strip layout: with x starting at FILTER_SPACING, NextRect puts Back at x=10, Seats at 170,
	/// Speed at 330, Full at 490 and the Empty or Vip toggle at 650.
	/// </summary>
	private const float FILTER_TOP = 8f;
	private const float FILTER_HEIGHT = 44f;
	private const float FILTER_WIDTH = 150f;
	private const float FILTER_SPACING = 10f;

	private UILobbyControllerPoker m_Controller;
	private UIBuyInWheelLobbyPoker m_Wheel;

	public override UILobbyController Controller
	{
		get
		{
			// Built lazily. An existing UILobbyControllerPoker on the object is reused; otherwise
			// one is added, and CategoryChanged is hooked on that path only. DoDestroy unhooks it.
			if (m_Controller == null)
			{
				m_Controller = gameObject.GetComponent<UILobbyControllerPoker>();
				if (m_Controller == null)
				{
					m_Controller = gameObject.AddComponent<UILobbyControllerPoker>();
					m_Controller.CategoryChanged += OnCategoryChanged;
				}
			}
			return m_Controller;
		}
	}

	protected override UIBuyInWheelLobby BetsWheel
	{
		get { return m_Wheel; }
	}

	protected override void Initialize(PlayerInfo _SelectedFriend)
	{
		base.Initialize(_SelectedFriend);
		// Runs after base initialization and matches the friends view to the controller's
		// ShowFriends flag before the controller's values are pushed.
		SwitchDisplayFriend(Controller.ShowFriends, false);
		Controller.PushValues();
	}

	protected override void DoDestroy()
	{
		// Unhooks before the base teardown so a destroyed lobby gets no more category events.
		if (m_Controller != null)
			m_Controller.CategoryChanged -= OnCategoryChanged;
		base.DoDestroy();
	}

	protected override void CreateWheel(UINode _ParentNode)
	{
		float left = CONTROL_PANEL_PROFILE_WIDTH;
		// The wheel fills the width left between the profile panel and the friends button, at a
		// fixed height of 116.
		float width = _ParentNode.RectInLCS.width - CONTROL_PANEL_PROFILE_WIDTH - CONTROL_PANEL_FRIENDS_BUTTON_WIDTH;
		m_Wheel = UIBuyInWheelLobbyPoker.Create(_ParentNode, "bets_wheel", new Rect(left, 0f, width, 116f), Controller);
		m_Wheel.gameObject.SetActive(!Controller.ShowFriends);
	}

	protected override void CreateMenu()
	{
		float x = FILTER_SPACING;
		UIStyle style = UIRender.GetStyle("lobby_filter_button");

		m_Buttons[Filter.Back] = UIButton.Create(this, "lobby_back_button", NextRect(ref x), Language.Get("LOBBY_BACK"), style,
			() => { MenuMain.Instantiate(); }, UIButtonHoverModificator.AppearingEffect);

		m_Buttons[Filter.Seats] = UIButton.Create(this, "lobby_filter_seats", NextRect(ref x), SeatsText, style,
			() =>
			{
				// Cycles through three seat values: (n + 1) % 3 takes 0 to 1, 1 to 2 and 2 back to
				// 0. SeatsText maps the result to a label.
				Account.instance.PokerTableSeats = (PokerTableSeats)(((int)Account.instance.PokerTableSeats + 1) % 3);
				FilterChanged();
			}, UIButtonHoverModificator.AppearingEffect);

		m_Buttons[Filter.Speed] = UIButton.Create(this, "lobby_filter_speed", NextRect(ref x), SpeedText, style,
			() =>
			{
				// Same three-way cycle for speed, labelled by SpeedText.
				Account.instance.PokerTableSpeed = (PokerTableSpeed)(((int)Account.instance.PokerTableSpeed + 1) % 3);
				FilterChanged();
			}, UIButtonHoverModificator.AppearingEffect);

		UIStyle toggleStyle = UIRender.GetStyle("lobby_filter_toggle");
		m_Buttons[Filter.Full] = UIToggle.Create(this, "lobby_filter_full", NextRect(ref x), Account.instance.ShowFullTables, Language.Get("LOBBY_SHOW_FULL"), toggleStyle,
			(bool _Value) =>
			{
				Account.instance.ShowFullTables = _Value;
				FilterChanged();
			}, UIButtonHoverModificator.AppearingEffect);

		// With VIP support the Account always shows empty tables, so the toggle is left out.
		if (!AppConfig.SUPPORT_VIP)
		{
			m_Buttons[Filter.Empty] = UIToggle.Create(this, "lobby_filter_empty", NextRect(ref x), Account.instance.ShowEmptyTables, Language.Get("LOBBY_SHOW_EMPTY"), toggleStyle,
				(bool _Value) =>
				{
					Account.instance.ShowEmptyTables = _Value;
					FilterChanged();
				}, UIButtonHoverModificator.AppearingEffect);
		}
		else
		{
			// Starts on for any VIP setting other than DoNotShowVIP.
			m_Buttons[Filter.Vip] = UIToggle.Create(this, "lobby_filter_vip", NextRect(ref x), Account.instance.PokerTableVIP != PokerTableVIP.DoNotShowVIP, Language.Get("LOBBY_SHOW_VIP"), toggleStyle,
				(bool _Value) =>
				{
					// Showing VIP tables needs VIP status; the toggle goes back when refused.
					if (!Account.instance.TrySetPokerTableVIP(_Value ? PokerTableVIP.All : PokerTableVIP.DoNotShowVIP))
						((UIToggle)m_Buttons[Filter.Vip]).Toggled = false;
					else
						FilterChanged();
				}, UIButtonHoverModificator.AppearingEffect);
		}
	}

	private static Rect NextRect(ref float _X)
	{
		Rect rect = new Rect(_X, FILTER_TOP, FILTER_WIDTH, FILTER_HEIGHT);
		// Advances the cursor by one button plus the gap, 160 per call, so consecutive calls tile
		// the strip.
		_X += FILTER_WIDTH + FILTER_SPACING;
		return rect;
	}

	private static string SeatsText
	{
		get
		{
			switch (Account.instance.PokerTableSeats)
			{
			case PokerTableSeats.Five:
				return Language.Get("LOBBY_SEATS_5");
			case PokerTableSeats.Nine:
				return Language.Get("LOBBY_SEATS_9");
			}
			// Any seat value other than Five and Nine shows the "any" label.
			return Language.Get("LOBBY_SEATS_ANY");
		}
	}

	private static string SpeedText
	{
		get
		{
			switch (Account.instance.PokerTableSpeed)
			{
			case PokerTableSpeed.Normal:
				return Language.Get("LOBBY_SPEED_NORMAL");
			case PokerTableSpeed.Fast:
				return Language.Get("LOBBY_SPEED_FAST");
			}
			return Language.Get("LOBBY_SPEED_ANY");
		}
	}

	/// <summary>
	/// Filters apply to the search by filter, so a change leaves the friends view and searches again.
	/// </summary>
	private void FilterChanged()
	{
		// Relabels first, so the strip already shows the new Account values when the search
		// refreshes.
		UpdateMenu();
		Controller.UpdateShowFriend(false, true, true);
	}

	private void UpdateMenu()
	{
		UIButton button;
		// TryGetValue skips filters that have no button, such as Empty when VIP is supported or
		// Vip when it is not. The UIToggle casts below hold because those keys are only ever
		// filled by UIToggle.Create.
		if (m_Buttons.TryGetValue(Filter.Seats, out button) && button.IsNotNULL())
			button.Text = SeatsText;
		if (m_Buttons.TryGetValue(Filter.Speed, out button) && button.IsNotNULL())
			button.Text = SpeedText;
		if (m_Buttons.TryGetValue(Filter.Full, out button) && button.IsNotNULL())
			((UIToggle)button).Toggled = Account.instance.ShowFullTables;
		if (m_Buttons.TryGetValue(Filter.Empty, out button) && button.IsNotNULL())
			((UIToggle)button).Toggled = Account.instance.ShowEmptyTables;
		if (m_Buttons.TryGetValue(Filter.Vip, out button) && button.IsNotNULL())
			((UIToggle)button).Toggled = Account.instance.PokerTableVIP != PokerTableVIP.DoNotShowVIP;
	}

	private void OnCategoryChanged()
	{
		UpdateMenu();
		// The wheel is null before CreateWheel runs, so a category change before then only
		// relabels the strip.
		if (m_Wheel.IsNotNULL())
			m_Wheel.SelectCategory(Account.instance.GetDeskCategoryID(GameID.POKER));
	}
}
