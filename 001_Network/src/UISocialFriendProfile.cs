/*
 * Builds a friend's profile panel from the top down and then grows the node to fit it. The panel
 * holds an optional picture, the name and an invite button, and the button appears only when the
 * social manager is a friend-list provider. Pressing the button shows a processing overlay, loads
 * the invite programmes and sends the invite through the provider with the chosen redeem code. On
 * success the friend is cached as invited and a confirmation dialog is shown. Failures show an
 * error dialog, and the overlay is removed when the request resolves or loading fails.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

// Right pane of the friend list for a social-network friend who does not play yet: picture, name
// and a button that invites him with the first open invite programme's code.
public class UISocialFriendProfile : UINode
{
	private const float PICTURE_SIZE = 200f;

	private SocialFriend m_Friend;

	public static UISocialFriendProfile Create(UINode _Group, string _ID, Rect _Rect, SocialFriend _Friend)
	{
		UISocialFriendProfile profile = UITools.CreateObject<UISocialFriendProfile>(_Group, _ID);
		profile.Create(_Rect, _Friend);
		return profile;
	}

	public SocialFriend Friend { get { return m_Friend; } }

	private void Create(Rect _Rect, SocialFriend _Friend)
	{
		base.Create(_Rect);
		m_Friend = _Friend;

		// y is the top of the next block. For example, with a picture: picture at 20, name at 240,
		// button at 300, and the content ends at 370, so the height becomes at least 390.
		float y = 20f;
		if (!string.IsNullOrEmpty(_Friend.PictureUrl))
		{
			UIWebImage.Create(this, "picture", new Rect((RectInLCS.width - PICTURE_SIZE) * 0.5f, y, PICTURE_SIZE, PICTURE_SIZE), AtlasManager.Instance.PrefetchGenericImage(_Friend.PictureUrl, WebImageScale.DOUBLE), false, false, UIScaleMode.ScaleToFill);
			y += PICTURE_SIZE + 20f;
		}
		UIText.Create(this, "name", new Rect(0f, y, RectInLCS.width, 50f), _Friend.Name, UIRender.GetStyle("dialog_title"));
		y += 60f;

		FriendListProviderSocialManager provider = SocialManager.Instance as FriendListProviderSocialManager;
		if (provider != null)
		{
			// Whether the provider already lists the friend as invited changes only the label and
			// style. Pressing the button still calls Invite either way.
			bool invited = provider.FriendIsInvited(_Friend);
			UIButton.Create(this, "invite", new Rect((RectInLCS.width - 280f) * 0.5f, y, 280f, 70f), true, false, false,
				invited ? Language.Get("FRIENDS_DIALOG_GAME_INVITE_STATUS") : Language.Get("FRIENDS_LIST_DIALOG_INVITE"),
				UIRender.GetStyle(invited ? "dialog_button_neutral" : "dialog_button_positive"), () => Invite(provider));
			y += 70f;
		}
		// The node only grows: its height stays as it was when that is larger than the content
		// plus a 20-point bottom margin.
		RectInLCS = new Rect(0f, 0f, RectInLCS.width, Mathf.Max(RectInLCS.height, y + 20f));
	}

	private void Invite(FriendListProviderSocialManager _Provider)
	{
		UIProcessing.Instantiate();
		InviteManager.LoadInviteInfo((List<InviteInfo> _Programs) =>
		{
			// The first programme not yet full gives the code, as InviteManager.InviteBySocial does.
			InviteInfo info = _Programs.Find(p => p.Progress < p.Max);
			// When every programme is full, the first one is used anyway. With no programmes the
			// redeem code is empty and the invite is still sent.
			if (info == null && _Programs.Count > 0)
				info = _Programs[0];
			string redeem = info != null ? info.Redeem : string.Empty;
			// The success callback caches this captured friend, the one the invite was sent with.
			SocialFriend friend = m_Friend;
			_Provider.InviteFriends(redeem, new List<SocialFriend> { friend })
				.OnSuccess(() =>
				{
					_Provider.AddInvitedFriendToCache(friend);
					UIDialogText.Instantiate(UIDialogModal.DEFAULT_ID, _Provider.SocialName, Language.Get("FRIENDS_DIALOG_GAME_INVITE_SUCCESS"), true, UIDialog.BehaviourType.HideIfHidden, true);
				})
				.OnFail(() =>
				{
					UIDialogText.Instantiate(UIDialogModal.DEFAULT_ID, Language.Get("ERROR"), Utility.StringFormat(Language.Get("ERROR_CANT_LOGIN_TO_SOCIAL_NETWORK"), _Provider.SocialName), true, UIDialog.BehaviourType.HideIfHidden, false);
					StatisticManager.LogErrorMessage("ERROR_CANT_LOGIN_TO_SOCIAL_NETWORK");
				})
				.OnResolved(() => UIProcessing.DestroyInstance());
		}, () =>
		{
			// When loading fails, the overlay is removed before the error dialog opens.
			UIProcessing.DestroyInstance();
			UIDialogText.Instantiate(UIDialogModal.DEFAULT_ID, Language.Get("ERROR"), Language.Get("ERROR_CANT_LOAD_DATA"), true, UIDialog.BehaviourType.HideIfHidden, false);
		});
	}
}
