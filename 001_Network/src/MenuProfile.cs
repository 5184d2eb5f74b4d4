using System;
using UnityEngine;

[AddComponentMenu("Scripts/Menu/Profile")]
public class MenuProfile : MenuBase
{
	/// <summary>
	/// Closes any earlier dialog, then tries a floating panel. Otherwise it shows or reuses a full
	/// page in TopLeft. A given avatar path (a "cmd/avatar?path=" link) goes on to the crop and
	/// upload of that picture.
	/// </summary>
	public static void Instantiate(string _AvatarPath = null)
	{
		MenuProfile.DestroyDialog();
		Action close = delegate()
		{
			if (MenuProfile.m_DialogInstance.IsNotNULL())
			{
				MenuProfile.m_DialogInstance.Remove(false);
			}
		};
		// The panel draws its own frame, so the profile builds none there.
		UIDialogModal.CreateContentMethod createContent = (Rect _DialogRect) => UIProfile.Create(null, "profile", _DialogRect, close, false);
		try
		{
			MenuProfile.m_DialogInstance = MenuBase.TryInstantiatePanel(createContent, UIMenuBar.MenuKind.Profile, true);
			if (MenuProfile.m_DialogInstance.IsNULL())
			{
				if (MenuProfile.m_MenuInstance.IsNULL())
				{
					MenuProfile.m_MenuInstance = MenuUtils.CreateAndAttachView<MenuProfile>(MultiviewSlot.TopLeft, true);
					MenuProfile.m_MenuInstance.Create();
				}
				else
				{
					MenuUtils.AttachView(MultiviewSlot.TopLeft, MenuProfile.m_MenuInstance, true);
				}
				GoogleAnalitics.TrackScreen("MenuProfile");
			}
		}
		catch (NullReferenceException ex)
		{
			Print.LogException(ex);
		}
		if (!string.IsNullOrEmpty(_AvatarPath))
		{
			GameManager.instance.OpenAvatar(_AvatarPath);
		}
	}

	public static bool HasDialog()
	{
		return MenuProfile.m_DialogInstance.IsNotNULL();
	}

	public static void DestroyDialog()
	{
		if (MenuProfile.m_DialogInstance.IsNotNULL())
		{
			MenuProfile.m_DialogInstance.Remove(false);
		}
	}

	public static void DestroyInstance()
	{
		if (MenuProfile.m_MenuInstance.IsNotNULL())
		{
			MenuProfile.m_MenuInstance.Remove(-1f);
		}
	}

	public override string Title
	{
		get
		{
			return Language.Get("PROFILE_MENU_TITLE", false, null);
		}
	}

	public override UIMenuBar.MenuKind MenuKind
	{
		get
		{
			return UIMenuBar.MenuKind.Profile;
		}
	}

	private void Create()
	{
		base.OnCreateMenu();
		// On the full page, closing returns to the main menu.
		this.m_Profile = UIProfile.Create(this.m_BeforeAdNode, "profile", MenuUtils.STANDART_PAGES_VIEW, new Action(MenuMain.Instantiate), true);
	}

	private static UIDialogModal m_DialogInstance;

	private static MenuProfile m_MenuInstance;

	private UIProfile m_Profile;
}
