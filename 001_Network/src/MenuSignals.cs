/*
 * Opens the signals view on a chosen page, optionally with a player, as a floating panel or as a
 * TopLeft page. A reused page is reattached and told through its UISignals to open the requested
 * page, whereas the panel is rebuilt on each call. Preload is the Messages entry with the preload
 * flag set.
 */
using System;
using UnityEngine;

[AddComponentMenu("Scripts/Menu/Signals")]
public class MenuSignals : MenuBase
{
	public static void Preload()
	{
		// The preload flag reaches only the first build of the full page; when a panel opens
		// instead, the flag is dropped.
		MenuSignals.Instantiate(UISignals.PageType.Messages, null, true);
	}

	// The messages page with a thread to this player.
	public static void Instantiate(PlayerInfo _Player)
	{
		MenuSignals.Instantiate(UISignals.PageType.Messages, _Player, false);
	}

	// Closes any earlier dialog, then tries a floating panel; otherwise shows or reuses a full page
	// in TopLeft.
	public static void Instantiate(UISignals.PageType _Start, PlayerInfo _Player = null, bool _Preload = false)
	{
		MenuSignals.DestroyDialog();
		Action close = delegate()
		{
			if (MenuSignals.m_DialogInstance.IsNotNULL())
			{
				MenuSignals.m_DialogInstance.Remove(false);
			}
		};
		// The panel content always gets preload false and is built from _Start and _Player on each
		// call.
		UIDialogModal.CreateContentMethod createContent = (Rect _DialogRect) => UISignals.Create(null, "signals", _DialogRect, _Start, close, _Player, false);
		try
		{
			MenuSignals.m_DialogInstance = MenuBase.TryInstantiatePanel(createContent, UIMenuBar.MenuKind.Signals, true);
			if (MenuSignals.m_DialogInstance.IsNULL())
			{
				if (MenuSignals.m_MenuInstance.IsNULL())
				{
					MenuSignals.m_MenuInstance = MenuUtils.CreateAndAttachView<MenuSignals>(MultiviewSlot.TopLeft, true);
					MenuSignals.m_MenuInstance.Create(_Start, _Player, _Preload);
				}
				else
				{
					MenuUtils.AttachView(MultiviewSlot.TopLeft, MenuSignals.m_MenuInstance, true);
					// Reattaching alone would leave the old page and player in place, so Open
					// switches them. _Preload is not passed on this path.
					if (MenuSignals.m_MenuInstance.m_Signals.IsNotNULL())
					{
						MenuSignals.m_MenuInstance.m_Signals.Open(_Start, _Player, true);
					}
				}
				GoogleAnalitics.TrackScreen("MenuSignals");
			}
		}
		catch (NullReferenceException ex)
		{
			// A NullReferenceException from either path is logged and not rethrown.
			Print.LogException(ex);
		}
	}

	public static bool HasDialog()
	{
		return MenuSignals.m_DialogInstance.IsNotNULL();
	}

	public static void DestroyDialog()
	{
		if (MenuSignals.m_DialogInstance.IsNotNULL())
		{
			MenuSignals.m_DialogInstance.Remove(false);
		}
	}

	public static void DestroyInstance()
	{
		if (MenuSignals.m_MenuInstance.IsNotNULL())
		{
			MenuSignals.m_MenuInstance.Remove(-1f);
		}
	}

	public override string Title
	{
		get
		{
			return Language.Get("SIGNALS_MENU_TITLE", false, null);
		}
	}

	public override UIMenuBar.MenuKind MenuKind
	{
		get
		{
			return UIMenuBar.MenuKind.Signals;
		}
	}

	private void Create(UISignals.PageType _Start, PlayerInfo _Player, bool _Preload)
	{
		base.OnCreateMenu();
		// The full page gets MenuMain.Instantiate where the panel gets close.
		this.m_Signals = UISignals.Create(this.m_BeforeAdNode, "signals", MenuUtils.STANDART_PAGES_VIEW, _Start, new Action(MenuMain.Instantiate), _Player, _Preload);
	}

	private static UIDialogModal m_DialogInstance;

	private static MenuSignals m_MenuInstance;

	private UISignals m_Signals;
}
