/*
 * Opens settings as a floating panel when MenuBase.TryInstantiatePanel makes one, or else as a
 * TopLeft page that is built once and reattached later. The statics hold both for HasDialog and
 * the Destroy methods.
 */
using System;
using UnityEngine;

[AddComponentMenu("Scripts/Menu/Settings")]
public class MenuSettings : MenuBase
{
	public static void Instantiate(bool _Preload = false)
	{
		// Clears an earlier dialog so m_DialogInstance tracks only the newest one.
		MenuSettings.DestroyDialog();
		Action close = delegate()
		{
			if (MenuSettings.m_DialogInstance.IsNotNULL())
			{
				MenuSettings.m_DialogInstance.Remove(false);
			}
		};
		// The panel version is always built with preload off. The close action removes whichever
		// dialog m_DialogInstance holds at the moment it runs.
		UIDialogModal.CreateContentMethod createContent = (Rect _DialogRect) => UISettings.Create(null, "settings", _DialogRect, close, false);
		try
		{
			MenuSettings.m_DialogInstance = MenuBase.TryInstantiatePanel(createContent, UIMenuBar.MenuKind.Settings, true);
			if (MenuSettings.m_DialogInstance.IsNULL())
			{
				if (MenuSettings.m_MenuInstance.IsNULL())
				{
					MenuSettings.m_MenuInstance = MenuUtils.CreateAndAttachView<MenuSettings>(MultiviewSlot.TopLeft, true);
					// _Preload reaches UISettings only here, on the first build of the page; a
					// reattached page keeps what it was built with.
					MenuSettings.m_MenuInstance.Create(_Preload);
				}
				else
				{
					MenuUtils.AttachView(MultiviewSlot.TopLeft, MenuSettings.m_MenuInstance, true);
				}
				GoogleAnalitics.TrackScreen("MenuSettings");
			}
		}
		catch (NullReferenceException ex)
		{
			// NullReferenceExceptions from either path are logged, not rethrown.
			Print.LogException(ex);
		}
	}

	public static bool HasDialog()
	{
		return MenuSettings.m_DialogInstance.IsNotNULL();
	}

	public static void DestroyDialog()
	{
		if (MenuSettings.m_DialogInstance.IsNotNULL())
		{
			MenuSettings.m_DialogInstance.Remove(false);
		}
	}

	public static void DestroyInstance()
	{
		if (MenuSettings.m_MenuInstance.IsNotNULL())
		{
			MenuSettings.m_MenuInstance.Remove(-1f);
		}
	}

	public override string Title
	{
		get
		{
			return Language.Get("SETTINGS_MENU_TITLE", false, null);
		}
	}

	public override UIMenuBar.MenuKind MenuKind
	{
		get
		{
			return UIMenuBar.MenuKind.Settings;
		}
	}

	private void Create(bool _Preload)
	{
		base.OnCreateMenu();
		this.m_Settings = UISettings.Create(this.m_BeforeAdNode, "settings", MenuUtils.STANDART_PAGES_VIEW, new Action(MenuMain.Instantiate), _Preload);
	}

	private static UIDialogModal m_DialogInstance;

	private static MenuSettings m_MenuInstance;

	private UISettings m_Settings;
}
