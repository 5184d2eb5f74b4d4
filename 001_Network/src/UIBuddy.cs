using System;
using UnityEngine;

// Content of the add / remove friend dialogs: the player, a question and the action button beside
// a cancel button. As tall as what it holds.
public class UIBuddy : UINode
{
	private const float PLAYER_HEIGHT = 120f;
	private const float BUTTON_SLOT_HEIGHT = 80f;

	public static UIBuddy Create(UINode _Group, string _ID, Rect _Rect, PlayerInfo _Player, string _Text, string _ButtonText, Action _Ok, Action _Close, UIContentButton.ButtonType _ButtonType)
	{
		UIBuddy buddy = UITools.CreateObject<UIBuddy>(_Group, _ID);
		buddy.Create(_Rect, _Player, _Text, _ButtonText, _Ok, _Close, _ButtonType);
		return buddy;
	}

	private void Create(Rect _Rect, PlayerInfo _Player, string _Text, string _ButtonText, Action _Ok, Action _Close, UIContentButton.ButtonType _ButtonType)
	{
		base.Create(_Rect);
		float width = _Rect.width;
		float y = 0f;

		UIPlayerProfileLite.Create(this, "player", new Rect(0f, y, width, PLAYER_HEIGHT), _Player, PlayerInfo.PropertyFlag.Nick | PlayerInfo.PropertyFlag.Amount, 0f);
		y += PLAYER_HEIGHT + 10f;

		UIStyle textStyle = UIRender.GetStyle("dialog_message_centered");
		float textHeight = textStyle.CalcHeight(_Text, width - textStyle.Padding.horizontal) + textStyle.Padding.vertical + 10f;
		UIText.Create(this, "text", new Rect(0f, y, width, textHeight), _Text, textStyle);
		y += textHeight + 10f;

		// The action runs and leaves the dialog open (its result shows in a dialog of its own);
		// cancel closes.
		float slot = Mathf.Min(280f, width * 0.5f);
		float x = (width - slot * 2f) * 0.5f;
		UIButton.Create(this, "cancel", UIContentButton.GetButtonRect(new Rect(x, y, slot, BUTTON_SLOT_HEIGHT)), true, false, false, Language.Get("GENERAL_CANCEL"), UIContentButton.ButtonType.Neutral.ToStyle(), () =>
		{
			if (_Close != null)
				_Close();
		});
		UIButton.Create(this, "ok", UIContentButton.GetButtonRect(new Rect(x + slot, y, slot, BUTTON_SLOT_HEIGHT)), true, false, false, _ButtonText, _ButtonType.ToStyle(), () =>
		{
			if (_Ok != null)
				_Ok();
		});
		y += BUTTON_SLOT_HEIGHT;

		RectInLCS = new Rect(0f, 0f, width, y);
	}
}
