using System;
using UnityEngine;

/// <summary>
/// One notification, as a toast or as an entry of the events list: an icon (or the player's
/// avatar), a title and text lines, the date for list entries, the buttons on the right and an
/// optional close button.
/// </summary>
public class UINotificationView : UINode
{
	private const float MARGIN = 15f;
	private const float BUTTON_WIDTH = 180f;
	private const float BUTTON_HEIGHT = 60f;
	private const float PLAYER_VIEW_WIDTH = 115f;

	public class UIButtonConfig
	{
		public UIContentButton ButtonContent { get; set; }
		public UIStyle Style { get; set; }
		public UIStyle Icon { get; set; }
		// Null: the button is enabled.
		public Func<bool> Enabled { get; set; }
	}

	/// <summary>
	/// _Glow puts the notification glow behind the icon (tinted with _GlowColor when given);
	/// _IconSize is the icon's side.
	/// </summary>
	public static UINotificationView Create(UINode _Group, string _ID, Rect _Rect, UIContentStyle _Style, UIStyle _Icon, string _Title, string[] _Text, UIStyle _TitleStyle, UIStyle _TextStyle, PlayerInfo _Player = null, UIButtonConfig[] _Buttons = null, bool _Glow = false, Action _Close = null, Color? _GlowColor = null, DateTime? _Date = null, float _IconSize = 90f)
	{
		UINotificationView view = UITools.CreateObject<UINotificationView>(_Group, _ID);
		view.Create(_Rect, _Style, _Icon, _Title, _Text, _TitleStyle, _TextStyle, _Player, _Buttons, _Glow, _Close, _GlowColor, _Date, _IconSize);
		return view;
	}

	private void Create(Rect _Rect, UIContentStyle _Style, UIStyle _Icon, string _Title, string[] _Text, UIStyle _TitleStyle, UIStyle _TextStyle, PlayerInfo _Player, UIButtonConfig[] _Buttons, bool _Glow, Action _Close, Color? _GlowColor, DateTime? _Date, float _IconSize)
	{
		base.Create(_Rect);
		float width = RectInLCS.width;
		float height = RectInLCS.height;

		// Left: the player's avatar or the icon, centred vertically.
		float textX = MARGIN;
		if (_Player != null)
		{
			UINotificationPlayerView.Create(this, "player", new Rect(0f, 0f, PLAYER_VIEW_WIDTH, height), _Player, false, _TitleStyle, _TextStyle);
			textX = PLAYER_VIEW_WIDTH + 10f;
		}
		else if (_Icon != null)
		{
			Rect iconRect = new Rect(MARGIN, (height - _IconSize) * 0.5f, _IconSize, _IconSize);
			if (_Glow || _GlowColor.HasValue)
			{
				UIImage glow = UIImage.Create(this, "glow", new RectOffset(20, 20, 20, 20).Add(iconRect), UIRender.GetStyle("notification_glow"));
				glow.Color = _GlowColor ?? Color.white;
			}
			UIImage.Create(this, "icon", iconRect, _Icon);
			textX = iconRect.xMax + 10f;
		}

		// Right: the close button, then the buttons from right to left.
		float right = width - MARGIN;
		if (_Close != null)
		{
			UIButton close = UIUtils.CreateDialogFrameButtonClose(this, RectInLCS, UIRender.GetStyle("dialog_button_close"), _Close, false);
			right = Mathf.Min(right, close.Rect.xMin);
		}
		bool list = _Style == UIContentStyle.List;
		if (_Buttons != null)
		{
			// Toasts centre the buttons vertically; list entries keep them at the bottom under the date.
			float buttonY = list ? height - BUTTON_HEIGHT - 10f : (height - BUTTON_HEIGHT) * 0.5f;
			for (int i = _Buttons.Length - 1; i >= 0; i--)
			{
				UIButtonConfig config = _Buttons[i];
				if (config == null)
					continue;
				UIContentButton content = config.ButtonContent ?? new UIContentButton();
				float buttonWidth = string.IsNullOrEmpty(content.Text) ? BUTTON_HEIGHT : BUTTON_WIDTH;
				Rect rect = new Rect(right - buttonWidth, buttonY, buttonWidth, BUTTON_HEIGHT);
				UIButton button = UIButton.Create(this, "button_" + i, rect, content.Text, config.Style ?? content.Type.ToStyle(), () =>
				{
					if (content.Delegate != null)
						content.Delegate();
					if (_Close != null)
						_Close();
				});
				if (config.Icon != null)
				{
					UISize size = config.Icon.SpriteSize;
					UIImage icon = UIImage.Create(button, "icon", new Rect((rect.width - size.width) * 0.5f, (rect.height - size.height) * 0.5f, size.width, size.height), config.Icon);
					icon.IgnoreEvents = true;
				}
				if (config.Enabled != null)
					button.SetState(config.Enabled());
				right = rect.xMin - 10f;
			}
		}

		// Middle: the title and the text lines, top down.
		float textWidth = Mathf.Max(0f, right - textX);
		float y = 10f;
		if (_Date.HasValue && list)
		{
			string date = _Date.Value.ToShortDateString() + " " + _Date.Value.ToShortTimeString();
			UIText.Create(this, "date", new Rect(width - MARGIN - BUTTON_WIDTH, y, BUTTON_WIDTH, _TextStyle.GetLineHeight()), date, _TextStyle);
		}
		if (!string.IsNullOrEmpty(_Title))
		{
			float titleHeight = _TitleStyle.CalcHeight(_Title, textWidth);
			UIText.Create(this, "title", new Rect(textX, y, textWidth, titleHeight), _Title, _TitleStyle);
			y += titleHeight;
		}
		if (_Text != null)
		{
			for (int i = 0; i < _Text.Length; i++)
			{
				if (string.IsNullOrEmpty(_Text[i]))
					continue;
				float lineHeight = _TextStyle.CalcHeight(_Text[i], textWidth);
				UIText.Create(this, "text_" + i, new Rect(textX, y, textWidth, lineHeight), _Text[i], _TextStyle);
				y += lineHeight;
			}
		}
	}
}
