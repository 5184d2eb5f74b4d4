/*
 * Opens the help UI in the same way as the friends menu. A menu-bar dialog is used when
 * TryInstantiatePanel returns one; otherwise a single full menu view is created once in the
 * top-left slot and reused on later calls. _Start picks the starting help page. Preload passes
 * true down to UIHelp.Create.
 */
using System;
using UnityEngine;

[AddComponentMenu("Scripts/Menu/Help")]
public class MenuHelp : MenuBase
{
	public static void Preload()
	{
		MenuHelp.Instantiate(null, true);
	}

	public static void Instantiate(Enum _Start = null, bool _Preload = false)
	{
		MenuHelp.DestroyDialog();
		// Looks up the current static dialog when invoked, not when this delegate is built.
		Action close = delegate()
		{
			if (MenuHelp.m_DialogInstance.IsNotNULL())
			{
				MenuHelp.m_DialogInstance.Remove(false);
			}
		};
		UIDialogModal.CreateContentMethod createContent = (Rect _DialogRect) => UIHelp.Create(null, "help", _DialogRect, _Start, close, false);
		try
		{
			MenuHelp.m_DialogInstance = MenuBase.TryInstantiatePanel(createContent, UIMenuBar.MenuKind.Help, true);
			if (MenuHelp.m_DialogInstance.IsNULL())
			{
				if (MenuHelp.m_MenuInstance.IsNULL())
				{
					MenuHelp.m_MenuInstance = MenuUtils.CreateAndAttachView<MenuHelp>(MultiviewSlot.TopLeft, true);
					MenuHelp.m_MenuInstance.Create(_Start, _Preload);
				}
				else
				{
					MenuUtils.AttachView(MultiviewSlot.TopLeft, MenuHelp.m_MenuInstance, true);
					// Open switches the existing help content to _Start and does nothing if no
					// help content was created.
					MenuHelp.m_MenuInstance.Open(_Start);
				}
				GoogleAnalitics.TrackScreen("MenuHelp");
			}
		}
		catch (NullReferenceException ex)
		{
			// Logging here keeps a missing HD menu bar or button from propagating to the caller.
			Print.LogException(ex);
		}
	}

	public static bool HasDialog()
	{
		return MenuHelp.m_DialogInstance.IsNotNULL();
	}

	public static void DestroyDialog()
	{
		if (MenuHelp.m_DialogInstance.IsNotNULL())
		{
			MenuHelp.m_DialogInstance.Remove(false);
		}
	}

	public static void DestroyInstance()
	{
		if (MenuHelp.m_MenuInstance.IsNotNULL())
		{
			MenuHelp.m_MenuInstance.Remove(-1f);
		}
	}

	public override string Title
	{
		get
		{
			return Language.Get("HELP_MENU_TITLE", false, null);
		}
	}

	public override UIMenuBar.MenuKind MenuKind
	{
		get
		{
			return UIMenuBar.MenuKind.Help;
		}
	}

	private void Create(Enum _Start, bool _Preload)
	{
		base.OnCreateMenu();
		// Content goes under m_BeforeAdNode, which OnCreateMenu must have created first, and its
		// back action opens the main menu.
		this.m_Help = UIHelp.Create(this.m_BeforeAdNode, "help", MenuUtils.STANDART_PAGES_VIEW, _Start, new Action(MenuMain.Instantiate), _Preload);
	}

	private void Open(Enum _Page)
	{
		if (this.m_Help.IsNotNULL())
		{
			this.m_Help.Open(_Page);
		}
	}

	private static UIDialogModal m_DialogInstance;

	private static MenuHelp m_MenuInstance;

	private UIHelp m_Help;
}
