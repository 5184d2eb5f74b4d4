using System;
using UnityEngine;

/// <summary>
/// The menu bar on small screens: each page builds its own at its top (MenuBase.OnCreateMenu).
/// The page title (or, on the main page, the game title that opens the site) on the left, the
/// menu buttons with their counters on the right; the current page's button leads back to the
/// main page.
/// </summary>
public class UIMenuBarSD : UIMenuBar
{
	public const float HEIGHT = 84f;
	private const float BUTTON_SIZE = 76f;

	public static UIMenuBarSD Create(UINode _Page, MenuKind _Kind, string _Title)
	{
		UIMenuBarSD bar = UITools.CreateObject<UIMenuBarSD>(_Page, ID);
		bar.Create(_Kind, _Title);
		return bar;
	}

	protected override Vector2 MessagePivot { get { return new Vector2(UICamera.width - 10f, HEIGHT + 10f); } }

	protected override UIMessage.Side MessageSide { get { return UIMessage.Side.Top; } }

	private void Create(MenuKind _Kind, string _Title)
	{
		base.Create(new Rect(0f, 0f, UICamera.width, HEIGHT));
		UIImage.Create(this, "background", RectInLCS, UIRender.GetStyle("menu_bar_background"));

		MenuKind[] kinds = { MenuKind.Profile, MenuKind.Store, MenuKind.Friends, MenuKind.Signals, MenuKind.Quests, MenuKind.Help, MenuKind.Settings };
		Action[] actions = { ProfileButtonDelegate, StoreButtonDelegate, FriendsButtonDelegate, SignalsButtonDelegate, QuestsButtonDelegate, HelpButtonDelegate, SettingsButtonDelegate };
		float x = RectInLCS.width - (kinds.Length + 2) * BUTTON_SIZE;
		float y = (HEIGHT - BUTTON_SIZE) * 0.5f;

		UIStyle titleStyle = UIRender.GetStyle("menu_bar_title");
		if (string.IsNullOrEmpty(_Title))
		{
			m_GameTitle = UIButton.Create(this, "button_title", new Rect(10f, 0f, x - 20f, HEIGHT), AppConfig.LOCALIZED_TITLE_NAME, titleStyle, OpenURLDelegate);
		}
		else
		{
			UIText.Create(this, "title", new Rect(10f, 0f, x - 20f, HEIGHT), _Title, titleStyle);
		}

		for (int i = 0; i < kinds.Length; i++, x += BUTTON_SIZE)
		{
			string name = kinds[i].ToString().ToLowerInvariant();
			UIButton button = UIButton.Create(this, "button_" + name, new Rect(x, y, BUTTON_SIZE, BUTTON_SIZE), string.Empty,
				UIRender.GetStyle("menu_bar_button_" + name), _Kind == kinds[i] ? UIStyleStateType.Checked : UIStyleStateType.Normal, actions[i]);
			m_Buttons[kinds[i]] = button;
			CreateCounter(button, kinds[i]);
		}

		UIButton.Create(this, "button_sign", new Rect(x, y, BUTTON_SIZE, BUTTON_SIZE), MenuUtils.SignText(), UIRender.GetStyle("menu_bar_button_sign"), SignButtonDelegate);
		x += BUTTON_SIZE;
		MultiviewButton = UIMultiviewButton.Create(this, "button_multiview", new Rect(x, y, BUTTON_SIZE, BUTTON_SIZE), UIRender.GetStyle("menu_bar_button_multiview"));
	}
}
