using System;
using UnityEngine;

/// <summary>
/// Message box: a dialog with a window holding a title, a text and buttons. Every button closes
/// the dialog, then runs its delegate; one dialog per id.
/// </summary>
public class UIDialogText
{
	private static readonly UISize DEFAULT_SIZE = new UISize(700f, 100f);

	/// <summary>
	/// With _ShowButton an OK button closes it; _Positive gives that button the positive look.
	/// </summary>
	public static UIDialogModal Instantiate(string _ID, string _Title, string _Text, bool _ShowButton = true, UIDialog.BehaviourType _Type = UIDialog.BehaviourType.HideIfHidden, bool _Positive = true)
	{
		UIContentButton[] buttons = null;
		if (_ShowButton)
		{
			buttons = new UIContentButton[]
			{
				new UIContentButton { Text = Language.Get("GENERAL_OK"), Type = _Positive ? UIContentButton.ButtonType.Positive : UIContentButton.ButtonType.Neutral }
			};
		}
		return Build(_ID, DEFAULT_SIZE, _Title, _Text, buttons, true, UIPriority.Dialog, _Type);
	}

	public static UIDialogModal Instantiate(string _ID, string _Title, string _Text, UIContentButton[] _Buttons, UIPriority _Priority)
	{
		return Build(_ID, DEFAULT_SIZE, _Title, _Text, _Buttons, true, _Priority, UIDialog.BehaviourType.HideIfHidden);
	}

	/// <summary>
	/// _Closable: Escape and the window's close button close it too. _Positive: buttons of no
	/// type set get the positive look.
	/// </summary>
	public static UIDialogModal Instantiate(string _ID, string _Title, string _Text, UIContentButton[] _Buttons, bool _Closable = true, UIPriority _Priority = UIPriority.Dialog, UIDialog.BehaviourType _Type = UIDialog.BehaviourType.HideIfHidden, bool _Positive = false)
	{
		return Instantiate(_ID, DEFAULT_SIZE, _Title, _Text, _Buttons, _Closable, _Priority, _Type, _Positive);
	}

	public static UIDialogModal Instantiate(string _ID, UISize _Size, string _Title, string _Text, UIContentButton[] _Buttons, bool _Closable = true, UIPriority _Priority = UIPriority.Dialog, UIDialog.BehaviourType _Type = UIDialog.BehaviourType.HideIfHidden, bool _Positive = false)
	{
		if (_Positive && _Buttons != null)
		{
			foreach (UIContentButton button in _Buttons)
			{
				if (button != null && button.Type == UIContentButton.ButtonType.Neutral)
					button.Type = UIContentButton.ButtonType.Positive;
			}
		}
		return Build(_ID, _Size, _Title, _Text, _Buttons, _Closable, _Priority, _Type);
	}

	private static UIDialogModal Build(string _ID, UISize _Size, string _Title, string _Text, UIContentButton[] _Buttons, bool _Closable, UIPriority _Priority, UIDialog.BehaviourType _Type)
	{
		UIDialogModal dialog = null;
		Action close = () =>
		{
			if (dialog.IsNotNULL())
				dialog.Remove();
		};
		dialog = UIDialogModal.Instantiate(_ID, _Size, _DialogRect =>
		{
			return UIWindowFrame.Create(null, "window", _DialogRect, (_Frame, _FrameRect) =>
			{
				return UITextPage.Create(_Frame, "text_page", _FrameRect, UIContentStyle.Dialog, _Title, _Text, _Buttons, close).Rect;
			}, _Closable ? close : null);
		}, _Closable, null, _Priority, _Type);
		return dialog;
	}
}
