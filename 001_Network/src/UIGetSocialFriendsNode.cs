using System;
using UnityEngine;

// The "find your friends from the social network" block: a line of text and the network's sign-in
// button. Where the network refuses, the friend list stays as it was.
public class UIGetSocialFriendsNode : UINode
{
	public static UIGetSocialFriendsNode Create(UINode _Group, string _ID, Rect _Rect, Action _GetFriends)
	{
		UIGetSocialFriendsNode node = UITools.CreateObject<UIGetSocialFriendsNode>(_Group, _ID);
		node.Create(_Rect, _GetFriends);
		return node;
	}

	private void Create(Rect _Rect, Action _GetFriends)
	{
		base.Create(_Rect);

		FriendListProviderSocialManager provider = SocialManager.Instance as FriendListProviderSocialManager;
		string network = SocialManager.Instance != null ? SocialManager.Instance.SocialName : string.Empty;

		UIText.Create(this, "text", new Rect(0f, 0f, RectInLCS.width, 60f), Utility.StringFormat(Language.Get("SOCIAL_FRIENDS_GET_TEXT"), network), UIRender.GetStyle("social_friends_title_message"));

		float buttonWidth = Mathf.Min(360f, RectInLCS.width);
		Rect buttonRect = new Rect((RectInLCS.width - buttonWidth) * 0.5f, 80f, buttonWidth, 70f);
		string label = provider != null ? provider.InviteFriendsLabel : Utility.StringFormat(Language.Get("SOCIAL_FRIENDS_GET_BUTTON"), network);
		UIStyle style = provider != null && provider.InviteFriendsStyle != null ? provider.InviteFriendsStyle : UIRender.GetStyle("dialog_button_positive");
		UIButton.Create(this, "get_friends", buttonRect, true, false, false, label, style, () =>
		{
			if (_GetFriends != null)
				_GetFriends();
		});
	}
}
