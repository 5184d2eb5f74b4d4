using System;
using UnityEngine;

/// <summary>
/// A title, a wrapped text and a row of buttons stacked top down; the page is as tall as what it
/// holds. A button runs the page's close action, then its own delegate.
/// </summary>
public class UITextPage : UINode
{
	private const float BUTTON_SLOT_WIDTH = 280f;
	private const float BUTTON_SLOT_HEIGHT = 80f;
	private const float SPACING = 10f;

	public static UITextPage Create(UINode _Group, string _ID, Rect _Rect, UIContentStyle _Style, string _Title, string _Text, UIContentButton[] _Buttons = null, Action _Close = null)
	{
		UITextPage page = UITools.CreateObject<UITextPage>(_Group, _ID);
		page.Create(_Rect, _Style, _Title, _Text, _Buttons, _Close);
		return page;
	}

	private void Create(Rect _Rect, UIContentStyle _Style, string _Title, string _Text, UIContentButton[] _Buttons, Action _Close)
	{
		base.Create(_Rect);
		bool list = _Style == UIContentStyle.List;
		float width = _Rect.width;
		float y = 0f;

		if (!string.IsNullOrEmpty(_Title))
			y += CreateText("title", _Title, UIRender.GetStyle(list ? "events_box_title" : "dialog_title"), y, width);
		if (!string.IsNullOrEmpty(_Text))
			y += CreateText("text", _Text, UIRender.GetStyle(list ? "events_box_text" : "dialog_message_centered"), y, width);

		if (_Buttons != null && _Buttons.Length > 0)
		{
			y += SPACING;
			float slotWidth = Mathf.Min(BUTTON_SLOT_WIDTH, width / _Buttons.Length);
			float x = (width - slotWidth * _Buttons.Length) * 0.5f;
			for (int i = 0; i < _Buttons.Length; i++)
			{
				UIContentButton button = _Buttons[i];
				Rect slot = new Rect(x + slotWidth * i, y, slotWidth, BUTTON_SLOT_HEIGHT);
				UIButton.Create(this, "button_" + i, UIContentButton.GetButtonRect(slot), true, false, false, button.Text, button.Type.ToStyle(), () =>
				{
					if (_Close != null)
						_Close();
					if (button.Delegate != null)
						button.Delegate();
				});
			}
			y += BUTTON_SLOT_HEIGHT;
		}

		RectInLCS = new Rect(0f, 0f, width, y);
	}

	// A text block across the page at _Y; returns its height.
	private float CreateText(string _ID, string _Text, UIStyle _Style, float _Y, float _Width)
	{
		float height = _Style.CalcHeight(_Text, _Width - _Style.Padding.horizontal) + _Style.Padding.vertical + SPACING;
		UIText.Create(this, _ID, new Rect(0f, _Y, _Width, height), _Text, _Style);
		return height;
	}
}
