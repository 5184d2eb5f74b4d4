/*
 * Shows a spinner while the provider fetches friends who do not use the app, then opens a modal
 * with one toggle per friend. The toggle callbacks and the send button share one selection list,
 * and the send button is enabled only while that list is not empty. Send invites a copy of the
 * selection. On success it caches each friend as invited, closes the dialog and shows a success
 * message. On failure the dialog stays open behind an error.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

// Picks social-network friends who do not play yet and sends them an invitation with the code;
// the provider's invite limit caps how many go at once.
public class UIDialogFriendListInvite
{
	public static string ID
	{
		get { return "UIDialogFriendListInvite"; }
	}

	private const float ROW_HEIGHT = 70f;
	private const float LIST_HEIGHT = 350f;

	public static void Instantiate(string _Redeem, FriendListProviderSocialManager _Provider)
	{
		// With no provider nothing is shown and no request is made.
		if (_Provider == null)
			return;

		UIProcessing.Instantiate();
		// Success, failure and cancel each remove the spinner.
		_Provider.GetFriendsWithoutApp()
			.OnSuccess((List<SocialFriend> _Friends) =>
			{
				UIProcessing.DestroyInstance();
				Show(_Redeem, _Provider, _Friends);
			})
			.OnFail((string _Error) =>
			{
				UIProcessing.DestroyInstance();
				// An empty error from the provider is replaced by a localised message naming the
				// social network.
				UIDialogText.Instantiate(UIDialogModal.DEFAULT_ID, Language.Get("ERROR"), string.IsNullOrEmpty(_Error) ? Utility.StringFormat(Language.Get("ERROR_GET_SOCIAL_FRIENDS"), _Provider.SocialName) : _Error, true, UIDialog.BehaviourType.HideIfHidden, false);
				StatisticManager.LogErrorMessage("ERROR_GET_SOCIAL_FRIENDS");
			})
			.OnCancel((string _Error) => UIProcessing.DestroyInstance());
	}

	private static void Show(string _Redeem, FriendListProviderSocialManager _Provider, List<SocialFriend> _Friends)
	{
		// The dialog is declared before it exists so that close can refer to it; a close before
		// assignment does nothing because of the IsNotNULL test.
		UIDialogModal dialog = null;
		Action close = () =>
		{
			if (dialog.IsNotNULL())
				dialog.Remove();
		};
		List<SocialFriend> selected = new List<SocialFriend>();

		dialog = UIDialogModal.Instantiate(ID, new UISize(700f, 560f), _DialogRect =>
		{
			return UIWindowFrame.Create(null, "window", _DialogRect, (_Frame, _FrameRect) =>
			{
				float width = _FrameRect.width;
				UIText.Create(_Frame, "title", new Rect(_FrameRect.x, _FrameRect.y, width, 50f), Language.Get("FRIENDS_DIALOG_GAME_INVITE_TITLE"), UIRender.GetStyle("dialog_title"));

				UIDraggable list = UIDraggable.Create(_Frame, "friends", new Rect(_FrameRect.x, _FrameRect.y + 60f, width, LIST_HEIGHT), new Vector2(0f, 1f), false);
				list.EnableAttribute(UIAttributeClipping.ID);
				// send is still null while the toggles are created, so updateSend has no effect
				// until the button exists.
				UIButton send = null;
				Action updateSend = () =>
				{
					if (send.IsNotNULL())
						send.Condition = selected.Count > 0;
				};
				for (int i = 0; i < _Friends.Count; i++)
				{
					SocialFriend friend = _Friends[i];
					bool invited = _Provider.FriendIsInvited(friend);
					// Friends already invited get a status suffix after their name.
					string text = invited ? friend.Name + " (" + Language.Get("FRIENDS_DIALOG_GAME_INVITE_STATUS") + ")" : friend.Name;
					// Declared first so the callback can refer to its own toggle to undo a tap.
					UIToggle toggle = null;
					toggle = UIToggle.Create(list.Movable, "friend_" + i, new Rect(0f, ROW_HEIGHT * i, width, ROW_HEIGHT), false, text, !invited, UIRender.GetStyle("support_checkbox"), (bool _On) =>
					{
						if (_On)
						{
							// Past the limit the tap is undone.
							if (_Provider.InviteLimit.HasValue && selected.Count >= _Provider.InviteLimit.Value)
							{
								// With a limit of 5 and five friends selected, a sixth tap turns
								// its toggle back off and the selection stays at 5.
								toggle.Toggled = false;
								return;
							}
							// The Contains test keeps a friend from being added twice.
							if (!selected.Contains(friend))
								selected.Add(friend);
						}
						else
						{
							selected.Remove(friend);
						}
						updateSend();
					});
				}
				// Fits the scrolling content to the toggles so dragging stops at the last row.
				list.Movable.ApplyBoundChildRectToSelf();

				float y = _FrameRect.y + 60f + LIST_HEIGHT + 10f;
				send = UIButton.Create(_Frame, "invite", UIContentButton.GetButtonRect(new Rect(_FrameRect.x + (width - 280f) * 0.5f, y, 280f, 80f)), Language.Get("FRIENDS_LIST_DIALOG_INVITE"), false, UIRender.GetStyle("dialog_button_positive"), () =>
				{
					if (selected.Count == 0)
						return;
					// A copy is sent, so toggles changed while the request runs alter neither the
					// invite nor the cached friends.
					Send(_Redeem, _Provider, new List<SocialFriend>(selected), close);
				});
				// The frame's height runs from its top to the bottom of the button: 60 + 350 + 10
				// + 80 = 500.
				return new Rect(_FrameRect.x, _FrameRect.y, width, y + 80f - _FrameRect.y);
			}, close);
		}, true, null, UIPriority.Dialog, UIDialog.BehaviourType.HideIfHidden);
	}

	private static void Send(string _Redeem, FriendListProviderSocialManager _Provider, List<SocialFriend> _Friends, Action _Close)
	{
		UIProcessing.Instantiate();
		_Provider.InviteFriends(_Redeem, _Friends)
			.OnSuccess(() =>
			{
				// Friends are cached as invited only after the provider reports success.
				foreach (SocialFriend friend in _Friends)
					_Provider.AddInvitedFriendToCache(friend);
				if (_Close != null)
					_Close();
				UIDialogText.Instantiate(UIDialogModal.DEFAULT_ID, _Provider.SocialName, Language.Get("FRIENDS_DIALOG_GAME_INVITE_SUCCESS"), true, UIDialog.BehaviourType.HideIfHidden, true);
			})
			.OnFail(() =>
			{
				UIDialogText.Instantiate(UIDialogModal.DEFAULT_ID, Language.Get("ERROR"), Language.Get("ERROR_INVITE_FACEBOOK"), true, UIDialog.BehaviourType.HideIfHidden, false);
				StatisticManager.LogErrorMessage("ERROR_INVITE_FACEBOOK");
			})
			.OnResolved(() => UIProcessing.DestroyInstance());
	}
}
