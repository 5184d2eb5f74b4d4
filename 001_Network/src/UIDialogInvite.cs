/*
 * Loads the invite programmes behind a spinner, picks the one whose Name matches, and shows it in
 * a modal whose content is the block CreateProgram builds. CreateProgram stacks text blocks, each
 * measured by AddText, then adds one row of buttons, one for each invite channel InviteManager
 * reports available. Last, it sets the node's height to the total. A programme that is not found
 * and a failed load both end in the same error dialog and error log entry.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

// One invite programme (chips, gold, vip, voice) in a dialog: what it gives, the progress, the code
// and the ways to send the invitation.
public class UIDialogInvite
{
	public static string ID
	{
		get { return "UIDialogInvite"; }
	}

	private const float BUTTON_HEIGHT = 70f;

	public static void Instantiate(string _ProgramName)
	{
		UIProcessing.Instantiate();
		InviteManager.LoadInviteInfo((List<InviteInfo> _Programs) =>
		{
			UIProcessing.DestroyInstance();
			// Find returns the first programme with that name, or null when none matches.
			InviteInfo info = _Programs.Find(p => p.Name == _ProgramName);
			if (info == null)
			{
				UIDialogText.Instantiate(ID, Language.Get("ERROR"), Language.Get("ERROR_CANT_LOAD_DATA"), true, UIDialog.BehaviourType.HideIfHidden, false);
				StatisticManager.LogErrorMessage("ERROR_CANT_LOAD_DATA");
				return;
			}
			Show(info);
		}, () =>
		{
			UIProcessing.DestroyInstance();
			UIDialogText.Instantiate(ID, Language.Get("ERROR"), Language.Get("ERROR_CANT_LOAD_DATA"), true, UIDialog.BehaviourType.HideIfHidden, false);
			StatisticManager.LogErrorMessage("ERROR_CANT_LOAD_DATA");
		});
	}

	private static void Show(InviteInfo _Info)
	{
		UIDialogModal dialog = null;
		Action close = () =>
		{
			if (dialog.IsNotNULL())
				dialog.Remove();
		};
		dialog = UIDialogModal.Instantiate(ID, new UISize(700f, 100f), _DialogRect =>
		{
			return UIWindowFrame.Create(null, "window", _DialogRect, (_Frame, _FrameRect) =>
			{
				// The block starts at zero height; CreateProgram sets its real height, and that
				// rect is what the frame gets back.
				return CreateProgram(_Frame, "program", new Rect(_FrameRect.x, _FrameRect.y, _FrameRect.width, 0f), _Info, close).Rect;
			}, close);
		}, true, null, UIPriority.Dialog, UIDialog.BehaviourType.HideIfHidden);
	}

	// A block for one programme (null: no programme, the invitation carries no code); as tall as
	// what it holds. _Done runs after a way to invite was chosen.
	internal static UINode CreateProgram(UINode _Parent, string _ID, Rect _Rect, InviteInfo _Info, Action _Done = null)
	{
		UINode node = UINode.Create(_Parent, _ID, _Rect, false);
		float width = _Rect.width;
		float y = 0f;
		// Without a programme every channel is given an empty code.
		string redeem = _Info != null ? _Info.Redeem : string.Empty;

		if (_Info != null)
		{
			y += AddText(node, "descr", _Info.Descr, UIRender.GetStyle("dialog_title"), y, width);
			y += AddText(node, "progress", Utility.StringFormat(Language.Get("INVITE_PROGRAM_PROGRESS"), _Info.Progress, _Info.Max), UIRender.GetStyle("dialog_message_centered"), y, width);
			// Optional texts that are empty are skipped and take no height.
			if (!string.IsNullOrEmpty(_Info.DefText))
				y += AddText(node, "text", _Info.DefText, UIRender.GetStyle("dialog_message_centered"), y, width);
			if (!string.IsNullOrEmpty(redeem))
				y += AddText(node, "code", Utility.StringFormat(Language.Get("INVITE_PROGRAM_CODE"), redeem), UIRender.GetStyle("dialog_message_centered"), y, width);
		}
		else
		{
			y += AddText(node, "descr", Language.Get("NO_FRIENDS_DIALOG_MESSAGE"), UIRender.GetStyle("dialog_message_centered"), y, width);
		}

		List<UIContentButton> buttons = new List<UIContentButton>();
		if (InviteManager.IsSMSAvailable)
			buttons.Add(new UIContentButton { Text = Language.Get("INVITE_BY_SMS"), Delegate = () => InviteManager.InviteBySMS(redeem) });
		if (InviteManager.IsEmailAvailable)
			buttons.Add(new UIContentButton { Text = Language.Get("INVITE_BY_EMAIL"), Delegate = () => InviteManager.InviteByEMail(redeem) });
		if (InviteManager.IsSocialAbailable)
			buttons.Add(new UIContentButton { Text = SocialManager.Instance.SocialName, Type = UIContentButton.ButtonType.Positive, Delegate = () => InviteManager.InviteBySocial(redeem) });

		if (buttons.Count > 0)
		{
			// The channels share the width equally: three channels in 700 give slots about 233
			// wide, each button fitted inside its slot by GetButtonRect.
			float slot = width / buttons.Count;
			for (int i = 0; i < buttons.Count; i++)
			{
				// button is a fresh local on each pass, so each click runs its own channel's
				// delegate.
				UIContentButton button = buttons[i];
				UIButton.Create(node, "invite_" + i, UIContentButton.GetButtonRect(new Rect(slot * i, y, slot, BUTTON_HEIGHT)), true, false, false, button.Text, button.Type.ToStyle(), () =>
				{
					// The channel runs first, then _Done, which in Show closes the dialog.
					button.Delegate();
					if (_Done != null)
						_Done();
				});
			}
			// With no channel available no button row is added and the block ends after the texts.
			y += BUTTON_HEIGHT;
		}

		// y is now the full height: for example texts of 60, 40 and 40 plus the button row give
		// 210.
		node.RectInLCS = new Rect(0f, 0f, width, y);
		return node;
	}

	private static float AddText(UINode _Node, string _ID, string _Text, UIStyle _Style, float _Y, float _Width)
	{
		// The height of the wrapped text at the width left after horizontal padding, plus vertical
		// padding, plus a 10 gap; it is returned so the caller can advance y.
		float height = _Style.CalcHeight(_Text, _Width - _Style.Padding.horizontal) + _Style.Padding.vertical + 10f;
		UIText.Create(_Node, _ID, new Rect(0f, _Y, _Width, height), _Text, _Style);
		return height;
	}
}
