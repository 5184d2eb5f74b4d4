using System;
using UnityEngine;

// Right pane of the friend list when the social network is not signed in: why to sign in and the
// sign-in block.
public class UIGetSocialFriendsView : UINode
{
	public static UIGetSocialFriendsView Create(UINode _Group, string _ID, Rect _Rect, Action _GetFriends)
	{
		UIGetSocialFriendsView view = UITools.CreateObject<UIGetSocialFriendsView>(_Group, _ID);
		view.Create(_Rect, _GetFriends);
		return view;
	}

	private void Create(Rect _Rect, Action _GetFriends)
	{
		base.Create(_Rect);
		string network = SocialManager.Instance != null ? SocialManager.Instance.SocialName : string.Empty;

		UIText.Create(this, "title", new Rect(20f, 20f, RectInLCS.width - 40f, 60f), Utility.StringFormat(Language.Get("SOCIAL_FRIEND_LIST"), network).ToUpperInvariant(), UIRender.GetStyle("social_friends_title_label"));
		UIGetSocialFriendsNode.Create(this, "group", new Rect(20f, 100f, RectInLCS.width - 40f, 200f), _GetFriends);
	}
}
