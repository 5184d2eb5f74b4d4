using UnityEngine;

// The friend list row that stands for "friends from the social network" while it is not signed in;
// selecting it shows UIGetSocialFriendsView.
public class UIGetSocialFriendsItem : UIObjectsListItemSelective
{
	public static UIGetSocialFriendsItem Create(UINode _Group, string _ID, Rect _Rect, string _Background)
	{
		UIGetSocialFriendsItem item = UITools.CreateObject<UIGetSocialFriendsItem>(_Group, _ID);
		item.Create(_Rect, _Background);
		return item;
	}

	protected override void Create(Rect _Rect, string _Background)
	{
		base.Create(_Rect, _Background);
		FriendListProviderSocialManager provider = SocialManager.Instance as FriendListProviderSocialManager;
		float x = 10f;
		if (provider != null && provider.InviteFriendsIcon != null)
		{
			UIImage.Create(this, "icon", new Rect(x, (RectInLCS.height - 60f) * 0.5f, 60f, 60f), provider.InviteFriendsIcon);
			x += 70f;
		}
		string network = SocialManager.Instance != null ? SocialManager.Instance.SocialName : string.Empty;
		UIText.Create(this, "title", new Rect(x, 0f, RectInLCS.width - x - 10f, RectInLCS.height), Utility.StringFormat(Language.Get("SOCIAL_FRIEND_LIST"), network), UIRender.GetStyle("social_friend_name"));
	}
}
