/*
 * Lays out the body of a notification dialog as a UINode: a framed, tinted panel with glow and
 * icon, and a two-half coloured banner carrying the title and an optional subtitle. It also places
 * an optional flag, the value and body text below the panel, and one or two buttons at the bottom.
 * The static Create makes the node and hands every argument to the private Create, which stores
 * them in fields and then builds images, flag, text and buttons in that order. CreateText reads
 * m_Banner and m_BannerStyleLeft, so CreateImages must run before it. The return callback runs
 * when the node is destroyed, not when a button is pressed.
 */
using UnityEngine;
using System;

public class UIDialogNotificationContent : UINode
{
	/// <summary>
	/// Each value selects its own pair of left and right banner styles in GetLeftBannerStyle and
	/// GetRightBannerStyle.
	/// </summary>
	public enum BannerColor
	{
		Red,
		Yellow,
		Magenta,
		Cyan,
		Green,
	}

	/// <summary>
	/// Flag text, flag icon style and icon border have defaults, so callers can omit them; a null
	/// or empty _FlagText skips the flag entirely.
	/// </summary>
	public static UIDialogNotificationContent Create(UINode _Group, Rect _Rect, string _Title, string _Subtitle, string _Value, bool _YellowValue, string _Text,
	                                          BannerColor _BannerColor, UIStyle _IconStyle, string _ActionButtonText, Action _Action,
	                                          string _SecondButtonText = "", Action _SecondAction = null, Action _Return = null,
	                                          string _FlagText = null, UIStyle _FlagIconStyle = null, bool _IconBorder = false)
	{
		var node = UITools.CreateObject<UIDialogNotificationContent>(_Group, "UINotificationDialogContent");
		node.Create(_Rect, _Title, _Subtitle, _Value, _YellowValue, _Text, _BannerColor, _IconStyle, _ActionButtonText,
					_Action, _SecondButtonText, _SecondAction, _Return, _FlagText, _FlagIconStyle, _IconBorder);

		return node;
	}

	// Parameters
	private string m_Title;
	private string m_Subtitle;
	private string m_Value;
	private bool m_YellowValue;
	private string m_Text;
	private UIStyle m_IconStyle;
	private string m_ActionButtonText;
	private Action m_Action;
	private string m_SecondButtonText;
	private Action m_SecondAction;
	private Action m_Return;
	private string m_FlagText;
	private UIStyle m_FlagIconStyle;
	private bool m_IconBorder;

	// Attributes
	private UINode m_Banner;
	private UIStyle m_BannerStyleLeft;
	private UIStyle m_BannerStyleRight;

	private float ValueHeight
	{
		get
		{
			return 44;
		}
	}

	private float FrameWidth
	{
		get
		{
			return 680;
		}
	}

	/// <summary>
	/// Centres the 680-wide panel horizontally and is reused as its top margin too, e.g. a rect 740
	/// wide gives (740 − 680) / 2 = 30 for both x and y.
	/// </summary>
	private float FrameOffset
	{
		get
		{
			return (Rect.width - FrameWidth) / 2;
		}
	}

	private float FrameHeight
	{
		get
		{
			return 300;
		}
	}

	private void Create(Rect _Rect, string _Title, string _Subtitle, string _Value, bool _YellowValue, string _Text,
					    BannerColor _BannerColor, UIStyle _IconStyle, string _ActionButtonText, Action _Action,
					    string _SecondButtonText, Action _SecondAction, Action _Return,
						string _FlagText, UIStyle _FlagIconStyle, bool _IconBorder)
	{
		// Runs before the builders, which lay themselves out from Rect and RectInLCS.
		base.Create(_Rect);

		m_Value = _Value;
		m_Title = _Title;
		m_Subtitle = _Subtitle;
		m_YellowValue = _YellowValue;
		m_Text = _Text;
		m_IconStyle = _IconStyle;
		m_ActionButtonText = _ActionButtonText;
		m_Action = _Action;
		m_SecondButtonText = _SecondButtonText;
		m_SecondAction = _SecondAction;
		m_Return = _Return;
		// Both halves of the banner are resolved from the one colour; a value outside the enum
		// yields null styles.
		m_BannerStyleLeft = GetLeftBannerStyle(_BannerColor);
		m_BannerStyleRight = GetRightBannerStyle(_BannerColor);
		m_FlagText = _FlagText;
		m_FlagIconStyle = _FlagIconStyle;
		m_IconBorder = _IconBorder;

		CreateImages();
		CreatFlag();
		CreateText();
		CreateButtons();
	}

	/// <summary>
	/// _Return fires on destruction, so it runs whenever the node is destroyed, including after a
	/// button's action has already run.
	/// </summary>
	protected override void DoDestroy()
	{
		base.DoDestroy();

		if (m_Return != null) {
			m_Return();
		}
	}

	/// <summary>
	/// Unknown colours fall through to null.
	/// </summary>
	private UIStyle GetLeftBannerStyle(BannerColor _BannerColor)
	{
		switch (_BannerColor) {
		case BannerColor.Cyan:
			return UIRender.GetStyle("notification_banner_cyan_l");
		case BannerColor.Green:
			return UIRender.GetStyle("notification_banner_green_l");
		case BannerColor.Magenta:
			return UIRender.GetStyle("notification_banner_magenta_l");
		case BannerColor.Red:
			return UIRender.GetStyle("notification_banner_red_l");
		case BannerColor.Yellow:
			return UIRender.GetStyle("notification_banner_yellow_l");
		default:
			return null;
		}
	}

	private UIStyle GetRightBannerStyle(BannerColor _BannerColor)
	{
		switch (_BannerColor) {
		case BannerColor.Cyan:
			return UIRender.GetStyle("notification_banner_cyan_r");
		case BannerColor.Green:
			return UIRender.GetStyle("notification_banner_green_r");
		case BannerColor.Magenta:
			return UIRender.GetStyle("notification_banner_magenta_r");
		case BannerColor.Red:
			return UIRender.GetStyle("notification_banner_red_r");
		case BannerColor.Yellow:
			return UIRender.GetStyle("notification_banner_yellow_r");
		default:
			return null;
		}
	}

	private void CreateImages()
	{
		// The panel is 680 × 300, placed at (FrameOffset, FrameOffset).
		var frameRect = new Rect(FrameOffset, FrameOffset, FrameWidth, FrameHeight);
		// Frame
		UIImage.Create(this, "frame", frameRect, UIRender.GetStyle("menu_inner_frame"));

		// Background
		var bgRect = new RectOffset(-4, -4, -4, -4).Add(frameRect);
		// A negative RectOffset shrinks the rect, so the background sits 4 units inside the frame
		// on every side: 672 × 292.
		var bg = UIImage.Create(this, "background", bgRect, UIRender.GetStyle("white_pattern"));

		// The background tint depends on whether the VIP skin is on.
		bg.Color = Account.instance.EnableVipSkin ? new Color32(97, 23, 30, 255) : new Color32(14, 62, 98, 255);

		// Glow
		UIImage.Create(this, "glow", frameRect, UIRender.GetStyle("notification_glow"));

		// Icon
		var iconRect = new RectOffs(20f, -20f, 40f, 0f).Add(frameRect);

		// A style whose normal state has a sprite request is loaded as a web image, fixed at 120 ×
		// 120 and centred in the icon area. Any other style is drawn directly over the whole icon
		// area.
		if (m_IconStyle.StateNormal.SpriteRequest != null) {
			float icon_size = 120.0f;
			iconRect = new Rect(iconRect.x + (iconRect.width - icon_size) * 0.5f, iconRect.y + (iconRect.height - icon_size) * 0.5f, icon_size, icon_size);

			var webIcon = UIWebImage.Create(this, "icon", iconRect, m_IconStyle);

			if (m_IconBorder) {
				var frameStyle = UIRender.GetStyle("avatar_white_frame");

				// The optional border is a frame padded out from the icon's own rect, built inside
				// a resizable child of the web icon.
				UIResizableNode.Create(webIcon, "ResizableNode", webIcon.RectInLCS, (node) => {
					UIFrame.Create(node, "icon_boder", frameStyle.AddPaddingToRect(webIcon.RectInLCS), frameStyle);
				});
			}
		}
		else {
			UIImage.Create(this, "icon", iconRect, m_IconStyle);
		}

		// Banner
		m_Banner = UINode.Create(this, "banner", new Rect(frameRect.x, -13f, Rect.width - 2 * FrameOffset, 110));
		// Each half is 340 wide, left style on the left and right style on the right.
		UIImage.Create(m_Banner, "banner_l", new Rect(0, 0, m_Banner.Rect.width / 2, m_Banner.Rect.height), m_BannerStyleLeft);
		UIImage.Create(m_Banner, "banner_r", new Rect(m_Banner.Rect.width / 2, 0, m_Banner.Rect.width / 2, m_Banner.Rect.height), m_BannerStyleRight);
	}

	private void CreateText()
	{
		var titleStyle = UIRender.GetStyle("notification_large_title");
		// The title starts at the left banner style's top border and is inset 30 on each side, so
		// it is 620 wide.
		var titleRect = new Rect(30f, m_BannerStyleLeft.Border.top, m_Banner.Rect.width - 60f, 72);

		// Subtitle
		if (!string.IsNullOrEmpty(m_Subtitle)) {
			// A top offset of −40 moves the rect down 40 and shortens it to 32, so the subtitle
			// takes the last 32 of the title's 72 units.
			var subtitleRect = new RectOffset(0, 0, -40, 0).Add(titleRect);
			UIText.Create(m_Banner, "subtitle", subtitleRect, m_Subtitle, UIRender.GetStyle("notification_subtitle"));

			titleStyle = UIRender.GetStyle("notification_title");
			// The title then keeps the first 40 units, so title and subtitle tile the 72 exactly;
			// the title also switches to the smaller title style.
			titleRect = new RectOffset(0, 0, 0, -32).Add(titleRect);
		}

		// Title
		UIText.Create(m_Banner, "title", titleRect, m_Title, titleStyle);

		// Value
		var valueStyle = UIRender.GetStyle("notification_value");
		// The yellow style replaces the default only when m_YellowValue is set.
		if (m_YellowValue) {
			valueStyle = UIRender.GetStyle("notification_value_yellow");
		}

		float fTextOffset = 10.0f;
		// The value row sits 10 below the panel, 44 high; with a margin of 30 it starts at 30 +
		// 300 + 10 = 340, and the body text below it starts at 384.
		UIText.Create(this, "value", new Rect(FrameOffset, FrameOffset + FrameHeight + fTextOffset, FrameWidth, ValueHeight), m_Value, valueStyle);

		// Text
		UIText.Create(this, "text", new Rect(FrameOffset, FrameOffset + FrameHeight + fTextOffset + ValueHeight, FrameWidth, 80f),
					  m_Text, UIRender.GetStyle("notification_text"));

	}

	/// <summary>
	/// Draws a 200 × 60 flag near the panel's left edge, with an optional icon and its text. It
	/// returns with nothing drawn when m_FlagText is null or empty.
	/// </summary>
	private void CreatFlag()
	{
		if (string.IsNullOrEmpty(m_FlagText)) {
			return;
		}

		// Banner
		var timerStyle = UIRender.GetStyle("notification_flag");
		var timerBanner = UIImage.Create(this, "game_banner", new Rect(FrameOffset - timerStyle.Border.left + 4, FrameHeight - FrameOffset - 30, 200, 60), timerStyle);

		// Icon
		float iconOffsetX = 0.0f;
		if(m_FlagIconStyle != null) {
			float offsetValue = 10f;
			// The icon is a square of side 60 − 20 = 40, set 20 in from the flag's x and 10 down
			// from its top less the style's top padding.
			var timerIconRect = new Rect(timerBanner.Rect.x + offsetValue + 10f, timerBanner.Rect.y + offsetValue - timerStyle.Padding.top,timerBanner.Rect.height - offsetValue * 2, timerBanner.Rect.height-offsetValue * 2);

			// A style with a sprite request loads as a web image scaled to fit; any other style is
			// drawn directly.
			if(m_FlagIconStyle.StateNormal.SpriteRequest != null) {
				UIWebImage.Create(this, "flag_icon", timerIconRect, m_FlagIconStyle, false, true, UIScaleMode.ScaleToFit);
			}
			else {
				UIImage.Create(this, "flag_icon", timerIconRect, m_FlagIconStyle);
			}

			// With an icon, the text shifts right by 55 and narrows to 200 − 55 − 15 = 130.
			iconOffsetX = timerBanner.Rect.height - 5;
		}

		// Text
		var textStyle = UIRender.GetStyle("notification_flag_text");
		// Without an icon, a new UIStyle built from the shared one gets centred alignment, so the
		// change is made on that new object rather than on the style GetStyle returned.
		if (m_FlagIconStyle == null) {
			textStyle = new UIStyle(textStyle);
			textStyle.Alignment = TextAnchor.MiddleCenter;
		}
		UIText.Create(this, "game_banner_text", new Rect(FrameOffset - timerStyle.Border.left + 4f + iconOffsetX, FrameHeight - FrameOffset - 30f, 200 - iconOffsetX - 15f, 60), m_FlagText, textStyle);

	}

	private void CreateButtons()
	{
		float buttonWidth = 280f;
		float buttonHeight = 80f;
		float buttonSpacing = 15f;
		// The default button is 280 × 80, centred horizontally and 10 above the bottom edge.
		var buttonRect = new Rect(RectInLCS.center.x - buttonWidth / 2, RectInLCS.height - buttonHeight - 10, buttonWidth, buttonHeight);

		if(!string.IsNullOrEmpty(m_SecondButtonText)) {
			// (280 + 15) / 2 = 147.5, truncated to 147. The secondary button moves 147 left and
			// the primary 147 right, so their centres are 294 apart, leaving a 14 gap.
			int spacing = (int) ((buttonWidth + buttonSpacing) / 2);
			var buttonRect2 = new RectOffset(spacing, -1 * spacing, 0, 0).Add(buttonRect);

			UIButton.Create(this, "secondary_button", UIContentButton.GetButtonRect(buttonRect2), true, false, false, m_SecondButtonText,
			                UIRender.GetStyle("dialog_button_neutral"), m_SecondAction);

			buttonRect = new RectOffset(-1 * spacing, spacing, 0, 0).Add(buttonRect);
		}

		// Falls back to the localized OK label, upper-cased, when no text is given.
		string actionButtonText = string.IsNullOrEmpty(m_ActionButtonText) ?
									Language.Get("GENERAL_OK").ToUpperInvariant() :
									m_ActionButtonText;

		UIButton.Create(this, "primary_button", UIContentButton.GetButtonRect(buttonRect), true, false, false, actionButtonText, UIRender.GetStyle("dialog_button_positive"), m_Action);
	}
}
