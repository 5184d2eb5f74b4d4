using System;
using UnityEngine;

/// <summary>
/// The hub page the player lands on after login, in the TopLeft slot: profile tile, balance,
/// play now (with its one-time tutorial), lobby, tournaments, free chips, the online counter and
/// the friends strip. The root page: its Title is empty, so Escape asks to quit. On HD it also
/// brings up the shared HD menu bar; on SD the page is a MenuMainSD with its own bar.
/// </summary>
[AddComponentMenu("Scripts/Menu/Main")]
public class MenuMain : MenuBase
{
	private static MenuMain m_MenuInstance;

	private UIButton m_PlayNow;

	public static void Instantiate()
	{
		Instantiate(null, true);
	}

	/// <summary>
	/// Shows (or builds) the main page; a selected player (a friend chosen in the lobby) gets
	/// their profile shown over it.
	/// </summary>
	public static void Instantiate(PlayerInfo _SelectedPlayer, bool _Switch)
	{
		MenuBase.RemovePanel();
		if (AppConfig.IS_HD && UIMenuBarHD.instance.IsNULL())
		{
			UIMenuBarHD.Instantiate();
		}

		if (m_MenuInstance.IsNULL())
		{
			m_MenuInstance = AppConfig.IS_HD ? MenuUtils.CreateAndAttachView<MenuMain>(MultiviewSlot.TopLeft, _Switch)
			                                 : MenuUtils.CreateAndAttachView<MenuMainSD>(MultiviewSlot.TopLeft, _Switch);
			m_MenuInstance.Create();
		}
		else
		{
			MenuUtils.AttachView(MultiviewSlot.TopLeft, m_MenuInstance, _Switch);
		}

		if (_SelectedPlayer != null)
		{
			UIDialogProfile.Instantiate(null, _SelectedPlayer);
		}
		GoogleAnalitics.TrackScreen("MenuMain");
	}

	public static void DestroyInstance()
	{
		if (m_MenuInstance.IsNotNULL())
		{
			m_MenuInstance.Remove(-1f);
		}
		m_MenuInstance = null;
		UIMenuBarHD.DestroyInstance();
	}

	public override UIMenuBar.MenuKind MenuKind
	{
		get { return UIMenuBar.MenuKind.Main; }
	}

	/// <summary>
	/// The area the page's tiles are laid out in.
	/// </summary>
	protected virtual Rect ContentRect
	{
		get
		{
			Rect view = MenuUtils.FULLSCREEN_PAGE_VIEW_HD;
			return new Rect(28f, view.y + 20f, view.width - 56f, view.height - 40f);
		}
	}

	private void Create()
	{
		base.OnCreateMenu();

		Rect area = ContentRect;
		UINode content = UINode.Create(m_BeforeAdNode, "main", area, false);
		float width = area.width;
		float height = area.height;
		const float column = 300f;

		// Left column: the profile tile (nick, balance, coins), the level and the animated balance.
		UIMenuProfile.Create(content, "profile", new Rect(0f, 27f, column, 120f), ProfileDelegate);
		if (Account.instance.Info != null)
		{
			UIPlayerLevel.Create(content, "level", new Rect(0f, 152f, column, 30f), Account.instance.Info, UIRender.GetStyle("main_level_label"));
			UIFancyBalance.Create(content, "balance", new Rect(0f, 190f, UIFancyBalance.Size.x, UIFancyBalance.Size.y),
				() => Account.instance.Info != null ? Account.instance.Info.Amount : 0.0, null, "MAIN_BALANCE", Vector2.one);
		}

		// Centre column: play now, lobby, tournaments, free chips.
		float centerX = column + 20f;
		float centerWidth = Mathf.Max(200f, width - 2f * column - 40f);
		m_PlayNow = UIButton.Create(content, "button_play_now", new Rect(centerX, 27f, centerWidth, 110f), Language.Get("MAIN_PLAY_NOW"),
			UIRender.GetStyle("main_play_now_button"), PlayNowDelegate, UIButtonHoverModificator.AppearingEffect);
		UIButton.Create(content, "button_lobby", new Rect(centerX, 152f, centerWidth, 70f), Language.Get("MAIN_LOBBY"),
			UIRender.GetStyle("main_button"), LobbyDelegate, UIButtonHoverModificator.AppearingEffect);
		UIButton.Create(content, "button_tournaments", new Rect(centerX, 232f, centerWidth, 70f), Language.Get("MAIN_TOURNAMENTS"),
			UIRender.GetStyle("main_button"), TournamentsDelegate, UIButtonHoverModificator.AppearingEffect);
		UIButton.Create(content, "button_free_chips", new Rect(centerX, 312f, centerWidth, 70f), Language.Get("MAIN_FLOATING_FREE_CHIPS"),
			UIRender.GetStyle("main_free_chips_button"), FreeChipsDelegate, UIButtonHoverModificator.AppearingEffect);
		UIOnlineCounter.Create(content, "online_counter", new Rect(centerX, height - 40f, centerWidth, 30f));

		// Right column: friends and other players.
		float friendSize = 90f;
		UIMenuFriendList.Create(content, "friend_list", new Vector2(Mathf.Max(centerX + centerWidth + 20f, width - 3f * friendSize), 27f), friendSize, 3, 2,
			SelectPlayer, SelectPlayer, SelectPlayer);

		if (UIPlayNowTutorial.NeedToShow)
		{
			UIPlayNowTutorial.NeedToShow = false;
			UIPlayNowTutorial.Create(this, m_PlayNow);
		}
	}

	private void ProfileDelegate()
	{
		StatisticManager.LogUIButtonClick("main_button_profile");
		MenuProfile.Instantiate();
	}

	private void PlayNowDelegate()
	{
		StatisticManager.LogUIButtonClick("main_button_play_now");
		TableManager.instance.PlayNow(() => MenuMain.Instantiate());
	}

	private void LobbyDelegate()
	{
		StatisticManager.LogUIButtonClick("main_button_lobby");
		MenuLobby.Instantiate();
	}

	private void TournamentsDelegate()
	{
		StatisticManager.LogUIButtonClick("main_button_tournaments");
		MenuTournaments.InstantiateMenuOrDialog();
	}

	private void FreeChipsDelegate()
	{
		StatisticManager.LogUIButtonClick("main_button_free_chips");
		UIDialogOfferWall.Instantiate();
	}

	private void SelectPlayer(PlayerInfo _Player)
	{
		if (_Player != null)
		{
			UIDialogProfile.Instantiate(null, _Player);
		}
	}
}
