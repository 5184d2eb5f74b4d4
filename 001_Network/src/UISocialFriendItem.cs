/*
 * Shows one social-network friend as a row of a friend list. The picture is prefetched through
 * AtlasManager only when the friend has a PictureUrl. The name fills the upper half of the area
 * right of the picture and the status text the lower half. The status is worked out on creation
 * and again on each OnUpdateItem, by asking the provider whether the friend was invited, and the
 * text is written only when it changes.
 */
using UnityEngine;

// A social-network friend as a row of the friend list: picture, name, and "invited" once the
// provider remembers an invitation sent to him.
public class UISocialFriendItem : UIObjectsListItemSelective
{
	private const float PICTURE_SIZE = 80f;

	private SocialFriend m_Friend;
	private FriendListProviderSocialManager m_Provider;
	private UIText m_Status;

	public static UISocialFriendItem Create(UINode _Group, string _ID, Rect _Rect, SocialFriend _Friend, FriendListProviderSocialManager _Provider, string _Background)
	{
		UISocialFriendItem item = UITools.CreateObject<UISocialFriendItem>(_Group, _ID);
		item.Create(_Rect, _Friend, _Provider, _Background);
		return item;
	}

	public SocialFriend Friend { get { return m_Friend; } }

	private void Create(Rect _Rect, SocialFriend _Friend, FriendListProviderSocialManager _Provider, string _Background)
	{
		base.Create(_Rect, _Background);
		m_Friend = _Friend;
		m_Provider = _Provider;

		// Centres the picture vertically; a row 100 high puts it at y 10.
		float top = (RectInLCS.height - PICTURE_SIZE) * 0.5f;
		if (!string.IsNullOrEmpty(_Friend.PictureUrl))
		{
			UIWebImage.Create(this, "picture", new Rect(10f, top, PICTURE_SIZE, PICTURE_SIZE), AtlasManager.Instance.PrefetchGenericImage(_Friend.PictureUrl, WebImageScale.HALF), false, false, UIScaleMode.ScaleToFill);
		}
		// The text column starts 100 points in, whether or not a picture was made.
		float x = PICTURE_SIZE + 20f;
		UIText.Create(this, "name", new Rect(x, 0f, RectInLCS.width - x - 10f, RectInLCS.height * 0.5f), _Friend.Name, UIRender.GetStyle("social_friend_name"));
		m_Status = UIText.Create(this, "status", new Rect(x, RectInLCS.height * 0.5f, RectInLCS.width - x - 10f, RectInLCS.height * 0.5f), string.Empty, UIRender.GetStyle("social_friend_status"));
		UpdateStatus();
	}

	protected override void OnUpdateItem()
	{
		base.OnUpdateItem();
		UpdateStatus();
	}

	private void UpdateStatus()
	{
		if (m_Status.IsNULL() || m_Friend == null)
			return;
		// Without a provider the status stays empty.
		string text = (m_Provider != null && m_Provider.FriendIsInvited(m_Friend)) ? Language.Get("FRIENDS_DIALOG_GAME_INVITE_STATUS") : string.Empty;
		if (m_Status.Text != text)
			m_Status.Text = text;
	}
}
