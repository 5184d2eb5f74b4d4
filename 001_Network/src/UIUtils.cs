using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shared building blocks of the screens: backgrounds, window frames and their close button,
/// inner frames, help lines, toggles, chip stacks, and pixel-perfect padding.
/// </summary>
public static class UIUtils
{
	public enum EBackroundType
	{
		Main,
		Lobby
	}

	// Chip values from the largest down; a stack shows at most MAX_CHIPS chips.
	private static readonly long[] CHIP_VALUES = { 1000000000, 100000000, 10000000, 1000000, 100000, 10000, 1000, 100, 10, 1 };
	private const int MAX_CHIPS = 10;

	/// <summary>
	/// The screen background across the node's rect.
	/// </summary>
	public static UINode CreateBackground(UINode _Parent, EBackroundType _Type)
	{
		string style = _Type == EBackroundType.Lobby ? "background_lobby" : "background_main";
		return UIImage.Create(_Parent, "background", _Parent.RectInLCS, UIRender.GetStyle(style));
	}

	public static UIStyle GetWindowFrameStyle(bool _Multiview)
	{
		if (_Multiview)
			return UIRender.GetStyle(AppConfig.IS_HD ? "dialog_window_multiview_hd" : "dialog_window_multiview");
		return UIRender.GetStyle(AppConfig.IS_HD ? "dialog_window_hd" : "dialog_window");
	}

	/// <summary>
	/// A window frame over _Rect (the default window style when none is given), with a title
	/// along its top and a close button when asked.
	/// </summary>
	public static UINode CreateDialogFrame(UINode _Parent, string _ID, Rect _Rect, UIStyle _Style = null, string _Title = null, UIStyle _TitleStyle = null, Action _Close = null)
	{
		UIStyle style = _Style ?? GetWindowFrameStyle(false);
		UIFrame frame = UIFrame.Create(_Parent, _ID, _Rect, style);
		if (!string.IsNullOrEmpty(_Title))
		{
			UIStyle titleStyle = _TitleStyle ?? UIRender.GetStyle("dialog_title");
			UIText.Create(frame, "title", new Rect(0f, 0f, _Rect.width, titleStyle.GetLineHeight() + titleStyle.Padding.vertical), _Title, titleStyle);
		}
		if (_Close != null)
			CreateDialogFrameButtonClose(frame, frame.RectInLCS, style, _Close);
		return frame;
	}

	/// <summary>
	/// Window background and frame over _Rect.
	/// </summary>
	public static UINode CreateDialogWindow(UINode _Parent, string _ID, Rect _Rect)
	{
		UINode window = UINode.Create(_Parent, _ID, _Rect, false);
		UIImage.Create(window, "background", window.RectInLCS, UIRender.GetStyle("dialog_background"));
		UIFrame.Create(window, "frame", window.RectInLCS, GetWindowFrameStyle(false));
		return window;
	}

	/// <summary>
	/// The close button on the top right corner of _Rect. With _FrameStyle, _Style is the window's
	/// style (the button sits inside its border) and the button takes the close style; otherwise
	/// _Style is the button's own style.
	/// </summary>
	public static UIButton CreateDialogFrameButtonClose(UINode _Parent, Rect _Rect, UIStyle _Style, Action _Close, bool _FrameStyle = true)
	{
		UIStyle style = _FrameStyle ? UIRender.GetStyle("dialog_button_close") : _Style;
		UISize size = style.SpriteSize;
		if (size.width <= 0f || size.height <= 0f)
			size = new UISize(60f, 60f);
		float inset = _FrameStyle && _Style != null && _Style.Border != null ? _Style.Border.right * 0.5f : 0f;
		Rect rect = new Rect(_Rect.xMax - size.width - inset, _Rect.yMin + inset, size.width, size.height);
		return UIButton.Create(_Parent, "button_close", rect, null, style, _Close);
	}

	/// <summary>
	/// The inner tile and frame over _Rect; _Content builds what goes inside, given the area
	/// inside the frame's padding, between the tile and the frame. _Multiview leaves the tile out.
	/// </summary>
	public static void CreateInnerFrame(UINode _Parent, Rect _Rect, Action<Rect> _Content = null, bool _Multiview = false)
	{
		UIStyle frameStyle = UIRender.GetStyle("menu_inner_frame");
		if (!_Multiview)
			UIImage.Create(_Parent, "inner_tile", _Rect, UIRender.GetStyle("menu_inner_tile"));
		if (_Content != null)
			_Content(frameStyle.Padding != null ? frameStyle.Padding.Remove(_Rect) : _Rect);
		UIFrame frame = UIFrame.Create(_Parent, "inner_frame", _Rect, frameStyle);
		frame.IgnoreEvents = true;
	}

	/// <summary>
	/// A help line: an info icon and the text; with _Click the line is a button.
	/// </summary>
	public static UINode CreateHelp(UINode _Parent, Rect _Rect, string _Text, Action _Click = null)
	{
		UIStyle iconStyle = UIRender.GetStyle("help_icon");
		UIStyle textStyle = UIRender.GetStyle("help_text");
		Rect iconRect = new Rect(0f, 0f, _Rect.height, _Rect.height);
		Rect textRect = new Rect(_Rect.height + 5f, 0f, Mathf.Max(0f, _Rect.width - _Rect.height - 5f), _Rect.height);
		UINode help;
		if (_Click != null)
			help = UIButton.Create(_Parent, "help", _Rect, null, UIStyle.none, _Click);
		else
			help = UINode.Create(_Parent, "help", _Rect, false);
		UIImage.Create(help, "icon", iconRect, iconStyle).IgnoreEvents = true;
		UIText.Create(help, "text", textRect, _Text, textStyle).IgnoreEvents = true;
		return help;
	}

	/// <summary>
	/// A two-state toggle; when _Changed answers false the toggle goes back to its previous state.
	/// </summary>
	public static UIToggle CreateToggle(UINode _Parent, Rect _Rect, bool _Value, Func<bool, bool> _Changed)
	{
		UIToggle toggle = null;
		toggle = UIToggle.Create(_Parent, "toggle", _Rect, _Value, null, UIRender.GetStyle("toggle"), _NewValue =>
		{
			if (_Changed != null && !_Changed(_NewValue) && toggle.IsNotNULL())
				toggle.Toggled = !_NewValue;
		});
		return toggle;
	}

	/// <summary>
	/// Adds to _Styles the chip styles ("chip_<value>") of a stack showing _Value, largest chips
	/// first, at most MAX_CHIPS of them.
	/// </summary>
	public static void GetChipStyleFromValue(double _Value, List<string> _Styles)
	{
		double rest = Math.Floor(Math.Abs(_Value));
		foreach (long chip in CHIP_VALUES)
		{
			while (rest >= chip && _Styles.Count < MAX_CHIPS)
			{
				_Styles.Add("chip_" + chip);
				rest -= chip;
			}
		}
	}

	/// <summary>
	/// _Rect grown by the offset scaled as the sprite is, rounded to whole points.
	/// </summary>
	public static Rect AddOffsetPixelPerfect(RectOffset _Offset, Rect _Rect, float _Scale)
	{
		float left = Mathf.Round(_Offset.left * _Scale);
		float right = Mathf.Round(_Offset.right * _Scale);
		float top = Mathf.Round(_Offset.top * _Scale);
		float bottom = Mathf.Round(_Offset.bottom * _Scale);
		return new Rect(_Rect.x - left, _Rect.y - top, _Rect.width + left + right, _Rect.height + top + bottom);
	}

	public static Rect RemoveOffsetPixelPerfect(RectOffset _Offset, Rect _Rect, float _Scale)
	{
		float left = Mathf.Round(_Offset.left * _Scale);
		float right = Mathf.Round(_Offset.right * _Scale);
		float top = Mathf.Round(_Offset.top * _Scale);
		float bottom = Mathf.Round(_Offset.bottom * _Scale);
		return new Rect(_Rect.x + left, _Rect.y + top, _Rect.width - left - right, _Rect.height - top - bottom);
	}
}
