/*
 * A page item showing a friend's avatar with the invite_friend_avatar button style; the friend is
 * stored before the base Create runs, so CreateContent can read it through Player.
 */
using UnityEngine;

public class UIMenuFriendListFriend : UIMenuFriendListItem
{
	private PlayerInfo m_Player;

	public static UIMenuFriendListFriend Create(UINode _Group, string _ID,
		System.Func<int, Rect> _PlaceToRect, int _Place, System.Action _Action, PlayerInfo _Friend)
	{
		UIMenuFriendListFriend _Object = UITools.CreateObject<UIMenuFriendListFriend>(_Group, _ID);
		_Object.Create(_PlaceToRect, _Place, _Group, _Action, _Friend);
		return _Object;
	}

	protected override UIStyle ButtonStyle
	{
		get { return UIRender.GetStyle("invite_friend_avatar"); }
	}

	public override PlayerInfo Player
	{
		get { return m_Player; }
	}

	public void Create(System.Func<int, Rect> _PlaceToRect, int _Place, UINode _Group, System.Action _Action, PlayerInfo _Friend)
	{
		// Assigned first so Player already holds the friend during the base Create.
		m_Player = _Friend;
		Create(_PlaceToRect, _Place, _Group, _Action);
	}

	protected override void CreateContent()
	{
		UIPlayerAvatar.Create(this, "user_profile_face", RectInLCS, Player, true, new RectOffset(1, 1, 1, 1));
	}
}
