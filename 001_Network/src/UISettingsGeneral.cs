using System;
using UnityEngine;

/// <summary>
/// General settings page: switches kept in Account (multiview, voice input, friends' statuses,
/// chat block, vibration, gifts), the three volumes of the SoundManager, the language list and
/// the links to rate the app, the site and more apps, one row each in a vertical scroller.
/// </summary>
public class UISettingsGeneral : UINode
{
	private const float ROW_HEIGHT = 64f;
	private const float LEFT = 20f;

	/// <summary>
	/// The multiview switch of the page built last (the multiview tutorial points at it); it reads
	/// as null once that page is gone.
	/// </summary>
	public static UIToggle MultiviewToggle
	{
		get;
		private set;
	}

	private UIDraggable m_Draggable;
	private UINode m_List;

	public static UISettingsGeneral Create(UINode _Parent, string _ID, Rect _Rect)
	{
		UISettingsGeneral obj = UITools.CreateObject<UISettingsGeneral>(_Parent, _ID);
		obj.Create(_Rect);
		return obj;
	}

	public override void Create(Rect _Rect)
	{
		base.Create(_Rect);

		m_Draggable = UIDraggable.Create(this, "drag", RectInLCS, new Vector2(0, 1), false);
		m_Draggable.EnableAttribute(UIAttributeClipping.ID, true);
		// Rows are stacked one under another in the order they are created.
		m_List = UILinkedList.Create(m_Draggable, "movable", new Rect(0, 0, 0, 0), UILinkedList.Direction.Vertical);
		m_Draggable.Movable = m_List;
		UIScrollView.Create(this, "scroll_view", RectInLCS, m_Draggable, UIScrollView.Oreintation.Vertical);

		Account account = Account.instance;
		if (AppConfig.SUPPORT_MULTIVIEW)
		{
			MultiviewToggle = CreateToggleRow("multiview", Language.Get("SETTINGS_GENERAL_MULTIVIEW"), account.EnableMultiview, SwitchMultiview);
		}
		CreateToggleRow("speech", Language.Get("SETTINGS_GENERAL_SPEECH"), account.EnableSpeechKit, _Value => { account.EnableSpeechKit = _Value; return true; });
		CreateToggleRow("friends_statuses", Language.Get("SETTINGS_GENERAL_FRIENDS_STATUSES"), account.EnableFriendsOnlineStatuses, _Value => { account.EnableFriendsOnlineStatuses = _Value; return true; });
		CreateToggleRow("block_chat", Language.Get("SETTINGS_GENERAL_BLOCK_CHAT"), account.EnableBlockChat, _Value => { account.EnableBlockChat = _Value; return true; });
		if (SystemInfo.supportsVibration)
		{
			CreateToggleRow("vibration", Language.Get("SETTINGS_GENERAL_VIBRATION"), account.EnableVibration, _Value => { account.EnableVibration = _Value; return true; });
		}
		CreateToggleRow("gifts", Language.Get("SETTINGS_GENERAL_GIFTS"), account.EnableGifts, _Value => { account.EnableGifts = _Value; return true; });

		SoundManager sound = SoundManager.instance;
		if (sound.IsNotNULL())
		{
			CreateVolumeRow("effects_volume", Language.Get("SETTINGS_GENERAL_SOUND"), sound.EffectVol, _Value => sound.EffectVol = _Value);
			CreateVolumeRow("voice_volume", Language.Get("SETTINGS_GENERAL_VOICE"), sound.VoiceVol, _Value => sound.VoiceVol = _Value);
			CreateVolumeRow("music_volume", Language.Get("SETTINGS_GENERAL_MUSIC"), sound.MusicVol, _Value => sound.MusicVol = _Value);
		}

		CreateButtonRow("language", Language.Get("SETTINGS_GENERAL_LANGUAGE"), Language.GetLocalizedName(Language.Current), OpenLanguageList);
		CreateButtonRow("rate", Language.Get("SETTINGS_GENERAL_RATE"), Language.Get("SETTINGS_GENERAL_OPEN"), () => GameManager.instance.OpenURL("pil://cmd/rateme"));
		CreateButtonRow("site", Language.Get("SETTINGS_GENERAL_SITE"), Language.Get("SETTINGS_GENERAL_OPEN"), () => Application.OpenURL(AppConfig.SITE_URL));
		CreateButtonRow("more_apps", Language.Get("SETTINGS_GENERAL_MORE_APPS"), Language.Get("SETTINGS_GENERAL_OPEN"), () => GameManager.instance.OpenURL("pil://cmd/moreapps"));
	}

	/// <summary>
	/// Goes back to the top each time the page is shown.
	/// </summary>
	protected override void DoEnable()
	{
		base.DoEnable();
		if (m_Draggable.IsNotNULL())
			m_Draggable.ResetMoves();
	}

	private UINode CreateRow(string _ID, string _Text)
	{
		UINode row = UINode.Create(m_List, _ID, new Rect(0, 0, RectInLCS.width, ROW_HEIGHT), false);
		UIText.Create(row, "label", new Rect(LEFT, 0, RectInLCS.width * 0.5f - LEFT, ROW_HEIGHT), _Text, UIRender.GetStyle("profile_param_key"), false);
		return row;
	}

	/// <summary>
	/// A row with a switch; when _Changed answers false the switch goes back.
	/// </summary>
	private UIToggle CreateToggleRow(string _ID, string _Text, bool _Value, Func<bool, bool> _Changed)
	{
		UINode row = CreateRow(_ID, _Text);
		Rect rect = new Rect(row.RectInLCS.width - UIToggle.DEFAULT_TOGGLE_WIDTH - LEFT, (ROW_HEIGHT - UIToggle.DEFAULT_TOGGLE_HEIGHT) * 0.5f,
			UIToggle.DEFAULT_TOGGLE_WIDTH, UIToggle.DEFAULT_TOGGLE_HEIGHT);
		return UIUtils.CreateToggle(row, rect, _Value, _Changed);
	}

	private void CreateVolumeRow(string _ID, string _Text, float _Value, Action<float> _Changed)
	{
		UINode row = CreateRow(_ID, _Text);
		Rect rect = new Rect(row.RectInLCS.width * 0.5f, 0, row.RectInLCS.width * 0.5f - LEFT, ROW_HEIGHT);
		UISlider.Create(row, "slider", rect, _Value, 0, 1, UIRender.GetStyle("settings_slider"), UIRender.GetStyle("settings_slider_thumb"),
			_NewValue => _Changed((float)_NewValue), SliderLayout.Horizontal);
	}

	private void CreateButtonRow(string _ID, string _Text, string _ButtonText, Action _Action)
	{
		UINode row = CreateRow(_ID, _Text);
		UIButton.Create(row, "button", new Rect(row.RectInLCS.width - 240 - LEFT, (ROW_HEIGHT - 52) * 0.5f, 240, 52), _ButtonText,
			UIRender.GetStyle("menu_page_button"), _Action, UIButtonHoverModificator.DarkeningEffect);
	}

	/// <summary>
	/// Multiview opens at the remote level limit; below it the switch is refused with a message.
	/// </summary>
	private bool SwitchMultiview(bool _Value)
	{
		PlayerInfo player = Account.instance.Info;
		if (_Value && (player == null || player.Level < RemoteConfig.MultiscreenLevelRestriction))
		{
			UIDialogText.Instantiate(UIDialogModal.DEFAULT_ID, Language.Get("ERROR"),
				Language.Get("SETTINGS_GENERAL_MULTIVIEW_LEVEL").StringFormat(RemoteConfig.MultiscreenLevelRestriction));
			StatisticManager.LogErrorMessage("SETTINGS_GENERAL_MULTIVIEW_LEVEL");
			return false;
		}
		Account.instance.EnableMultiview = _Value;
		// The lobby takes its slot beside the menus, as it does at a login with multiview on (before any table).
		if (_Value && !TableManager.instance.HasTableView())
			MenuLobby.Instantiate(null, false);
		return true;
	}

	private void OpenLanguageList()
	{
		UIDialogModal dialog = null;
		Action close = () =>
		{
			if (dialog.IsNotNULL())
				dialog.Remove();
		};
		dialog = UIDialogModal.Instantiate(UILanguageList.ID, new UISize(900, 580), _DialogRect =>
		{
			return UIWindowFrame.Create(null, "window", _DialogRect, (_Frame, _FrameRect) =>
			{
				return UILanguageList.Create(_Frame, "languages", _FrameRect, close).Rect;
			}, close);
		}, true, null, UIPriority.Dialog, UIDialog.BehaviourType.HideIfHidden);
	}
}
