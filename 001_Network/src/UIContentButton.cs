using System;
using UnityEngine;

/// <summary>
/// Describes one button of a dialog page: its text, its kind (which picks the style) and what it
/// does when pressed.
/// </summary>
public class UIContentButton
{
	// Neutral comes first: a button with no type set is a plain one.
	public enum ButtonType
	{
		Neutral,
		Positive,
		Negative
	}

	public string Text { get; set; }

	public ButtonType Type { get; set; }

	public Action Delegate { get; set; }

	/// <summary>
	/// The button inside a slot: 15 units in from each side, 8 down and 21 shorter, so slots laid
	/// side by side leave gaps between the buttons.
	/// </summary>
	public static Rect GetButtonRect(Rect _Slot)
	{
		return new Rect(_Slot.x + 15f, _Slot.y + 8f, _Slot.width - 30f, _Slot.height - 21f);
	}
}
