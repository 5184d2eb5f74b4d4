using System;
using UnityEngine;

/// <summary>
/// The menu bar on large screens: one bar across the top of the screen, above every page, while
/// the player is logged in (the main page brings it up, MenuMain.DestroyInstance takes it away).
/// Its buttons open the pages as panels under them (MenuBase.TryInstantiatePanel).
/// </summary>
public class UIMenuBarHD : UIMenuBar
{
	private const float BUTTON_SIZE = 76f;

	public static UIMenuBarHD instance;

	public static float ViewHeight { get { return 84f; } }

	public static UIMenuBarHD Instantiate()
	{
		DestroyInstance();
		instance = UITools.CreateObject<UIMenuBarHD>(null, ID);
		instance.Create();
		return instance;
	}

	public static void DestroyInstance()
	{
		if (instance.IsNotNULL())
		{
			instance.Remove();
		}
		instance = null;
	}

	protected override Vector2 MessagePivot { get { return new Vector2(UICamera.width - 10f, ViewHeight + 10f); } }

	protected override UIMessage.Side MessageSide { get { return UIMessage.Side.Top; } }

	protected override void DoDestroy()
	{
		base.DoDestroy();
		UIRender.UnregisterGroup(this);
		if (instance == this)
			instance = null;
	}

	private void Create()
	{
		base.Create(new Rect(0f, 0f, UICamera.width, ViewHeight));
		UIRender.RegisterGroup(this, UICamera.viewPort, UIPriority.MenuBar);
		UIImage.Create(this, "background", RectInLCS, UIRender.GetStyle("menu_bar_background_hd"));

		MenuKind[] kinds = { MenuKind.Profile, MenuKind.Store, MenuKind.Friends, MenuKind.Signals, MenuKind.Quests, MenuKind.Help, MenuKind.Settings };
		Action[] actions = { ProfileButtonDelegate, StoreButtonDelegate, FriendsButtonDelegate, SignalsButtonDelegate, QuestsButtonDelegate, HelpButtonDelegate, SettingsButtonDelegate };
		float x = RectInLCS.width - (kinds.Length + 2) * BUTTON_SIZE;
		float y = (ViewHeight - BUTTON_SIZE) * 0.5f;

		// The game title opens the site; the main page is reached through the pages' own buttons.
		m_GameTitle = UIButton.Create(this, "button_title", new Rect(10f, 0f, x - 20f, ViewHeight), AppConfig.LOCALIZED_TITLE_NAME, UIRender.GetStyle("menu_bar_title_hd"), OpenURLDelegate);

		for (int i = 0; i < kinds.Length; i++, x += BUTTON_SIZE)
		{
			string name = kinds[i].ToString().ToLowerInvariant();
			UIButton button = UIButton.Create(this, "button_" + name, new Rect(x, y, BUTTON_SIZE, BUTTON_SIZE), string.Empty,
				UIRender.GetStyle("menu_bar_button_" + name + "_hd"), actions[i]);
			m_Buttons[kinds[i]] = button;
			CreateCounter(button, kinds[i]);
		}

		UIButton.Create(this, "button_sign", new Rect(x, y, BUTTON_SIZE, BUTTON_SIZE), MenuUtils.SignText(), UIRender.GetStyle("menu_bar_button_sign_hd"), SignButtonDelegate);
		x += BUTTON_SIZE;
		MultiviewButton = UIMultiviewButton.Create(this, "button_multiview", new Rect(x, y, BUTTON_SIZE, BUTTON_SIZE), UIRender.GetStyle("menu_bar_button_multiview_hd"));
	}
}
