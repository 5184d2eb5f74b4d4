/*
 * Pairs a popup button's caption string with an Action callback.
 */
using System;

public struct PopupButton
{
	public string Caption;

	public Action Action;
}
