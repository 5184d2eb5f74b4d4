/*
 * Opens a modal showing a player's profile in a window frame. The ID is formatted with the
 * player's ID, so player 42 gets UIDialogProfile_42 and each player has a separate dialog. A table
 * is passed to the modal only when IsNotNULL holds for it, and both content and frame get the
 * close delegate.
 */
using UnityEngine;
using System;
using Holdem.Sound;

public class UIDialogProfile
{
	public static string ID
	{
		get
		{
			return "UIDialogProfile_{0}";
		}
	}

	public static UIDialogModal Instantiate(Table _Table, PlayerInfo _Player)
	{
		UIDialogModal dialog = null;

		Action close = delegate() {
			if (dialog.IsNotNULL()) {
				dialog.Remove();
			}
		};

		dialog = UIDialogModal.Instantiate(string.Format(ID, _Player.ID), _Table.IsNotNULL() ? _Table : null,
		                                   (Rect _DialogRect) => {
			return UIWindowFrame.Create(null, "window", _DialogRect, (UINode _Frame, Rect _FrameRect) => {
				UINode node = UIPlayerProfile.Create(_Frame, "content", _FrameRect, _Table, _Player, close);

				return node.Rect;
			}, close);
		});

		return dialog;
	}
}
