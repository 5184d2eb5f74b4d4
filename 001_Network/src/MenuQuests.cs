/*
 * Shows the daily quests either as a floating panel from MenuBase.TryInstantiatePanel or, when
 * that yields none, as a full TopLeft page. Both are kept in statics, so later calls reuse or
 * replace them and the Destroy methods can reach them.
 */
using System;
using UnityEngine;

[AddComponentMenu("Scripts/Menu/Quests")]
public class MenuQuests : MenuBase
{
	public static void Instantiate()
	{
		// Removes a dialog left from an earlier call before a new one takes its place in
		// m_DialogInstance.
		MenuQuests.DestroyDialog();
		Action close = delegate()
		{
			if (MenuQuests.m_DialogInstance.IsNotNULL())
			{
				MenuQuests.m_DialogInstance.Remove(false);
			}
		};
		UIDialogModal.CreateContentMethod createContent = (Rect _DialogRect) => UIDailyQuests.Create(null, "quests", _DialogRect, close);
		try
		{
			MenuQuests.m_DialogInstance = MenuBase.TryInstantiatePanel(createContent, UIMenuBar.MenuKind.Quests, true);
			// A null result means no panel was made, so the full page is used instead.
			if (MenuQuests.m_DialogInstance.IsNULL())
			{
				if (MenuQuests.m_MenuInstance.IsNULL())
				{
					MenuQuests.m_MenuInstance = MenuUtils.CreateAndAttachView<MenuQuests>(MultiviewSlot.TopLeft, true);
					MenuQuests.m_MenuInstance.Create();
				}
				else
				{
					// The list follows quest updates itself, so the page is only reattached.
					MenuUtils.AttachView(MultiviewSlot.TopLeft, MenuQuests.m_MenuInstance, true);
				}
				GoogleAnalitics.TrackScreen("MenuQuests");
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
		return MenuQuests.m_DialogInstance.IsNotNULL();
	}

	public static void DestroyDialog()
	{
		if (MenuQuests.m_DialogInstance.IsNotNULL())
		{
			MenuQuests.m_DialogInstance.Remove(false);
		}
	}

	public static void DestroyInstance()
	{
		if (MenuQuests.m_MenuInstance.IsNotNULL())
		{
			MenuQuests.m_MenuInstance.Remove(-1f);
		}
	}

	public override string Title
	{
		get
		{
			return Language.Get("DAILY_QUESTS_TITLE", false, null);
		}
	}

	public override UIMenuBar.MenuKind MenuKind
	{
		get
		{
			return UIMenuBar.MenuKind.Quests;
		}
	}

	private void Create()
	{
		base.OnCreateMenu();
		// The page is handed MenuMain.Instantiate as its action, where the panel gets close.
		UIDailyQuests.Create(this.m_BeforeAdNode, "quests", MenuUtils.STANDART_PAGES_VIEW, new Action(MenuMain.Instantiate));
	}

	private static UIDialogModal m_DialogInstance;

	private static MenuQuests m_MenuInstance;
}
