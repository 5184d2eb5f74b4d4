/*
 * Opens the friends UI as a menu-bar dialog when the layout allows, or else as a single reusable
 * full menu view in the top-left multiview slot. Instantiate removes any open friends dialog
 * before trying TryInstantiatePanel. If that yields nothing, it creates the menu view once and
 * reuses it later. A NullReferenceException along the way is logged and nothing opens.
 */
using System;
using UnityEngine;

[AddComponentMenu("Scripts/Menu/Friends")]
public class MenuFriends : MenuBase
{
	public static void Preload()
	{
		MenuFriends.Instantiate(UIFriends.PageType.Friends, null, true);
	}

	public static void Instantiate()
	{
		MenuFriends.Instantiate(UIFriends.PageType.Friends, null, false);
	}

	public static void Instantiate(UIFriends.PageType _Start, PlayerInfo _Player = null, bool _Preload = false)
	{
		MenuFriends.DestroyDialog();
		// Reads the static field when invoked, so it removes whichever friends dialog is current
		// at that moment.
		Action close = delegate()
		{
			if (MenuFriends.m_DialogInstance.IsNotNULL())
			{
				MenuFriends.m_DialogInstance.Remove(false);
			}
		};
		UIDialogModal.CreateContentMethod createContent = (Rect _DialogRect) => UIFriends.Create(null, "friends", _DialogRect, _Start, close, _Player, false);
		try
		{
			MenuFriends.m_DialogInstance = MenuBase.TryInstantiatePanel(createContent, UIMenuBar.MenuKind.Friends, true);
			// A null dialog means the layout doesn't allow one, so the full menu view is shown
			// instead.
			if (MenuFriends.m_DialogInstance.IsNULL())
			{
				if (MenuFriends.m_MenuInstance.IsNULL())
				{
					MenuFriends.m_MenuInstance = MenuUtils.CreateAndAttachView<MenuFriends>(MultiviewSlot.TopLeft, true);
					MenuFriends.m_MenuInstance.Create(_Start, _Player, _Preload);
				}
				else
				{
					MenuUtils.AttachView(MultiviewSlot.TopLeft, MenuFriends.m_MenuInstance, true);
					if (MenuFriends.m_MenuInstance.m_Friends.IsNotNULL())
					{
						// A reused view only switches its existing UIFriends to the requested page
						// and player.
						MenuFriends.m_MenuInstance.m_Friends.Open(_Start, _Player, true);
					}
				}
				GoogleAnalitics.TrackScreen("MenuFriends");
			}
		}
		catch (NullReferenceException ex)
		{
			Print.LogException(ex);
		}
	}

	public static bool HasDialog()
	{
		return MenuFriends.m_DialogInstance.IsNotNULL();
	}

	public static void DestroyDialog()
	{
		if (MenuFriends.m_DialogInstance.IsNotNULL())
		{
			MenuFriends.m_DialogInstance.Remove(false);
		}
	}

	public static void DestroyInstance()
	{
		if (MenuFriends.m_MenuInstance.IsNotNULL())
		{
			MenuFriends.m_MenuInstance.Remove(-1f);
		}
	}

	public override string Title
	{
		get
		{
			return Language.Get("FRIENDS_MENU_TITLE", false, null);
		}
	}

	public override UIMenuBar.MenuKind MenuKind
	{
		get
		{
			return UIMenuBar.MenuKind.Friends;
		}
	}

	private void Create(UIFriends.PageType _Start, PlayerInfo _Player, bool _Preload)
	{
		base.OnCreateMenu();
		// The back action returns to the main menu, unlike the dialog version, whose close action
		// just removes the dialog.
		this.m_Friends = UIFriends.Create(this.m_BeforeAdNode, "friends", MenuUtils.STANDART_PAGES_VIEW, _Start, new Action(MenuMain.Instantiate), _Player, _Preload);
	}

	private static UIDialogModal m_DialogInstance;

	private static MenuFriends m_MenuInstance;

	private UIFriends m_Friends;
}
