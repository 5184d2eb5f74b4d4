/*
 * A page item with no player, drawn with the plus invite style; its null Player keeps it out of
 * GetFriendsList and HasAnyFriend in the list.
 */
using UnityEngine;

public class UIMenuFriendListInvite : UIMenuFriendListItem
{
	public static UIMenuFriendListInvite Create(UINode _Group, string _ID,
		System.Func<int, Rect> _PlaceToRect, int _Place, System.Action _Action)
	{
		UIMenuFriendListInvite _Object = UITools.CreateObject<UIMenuFriendListInvite>(_Group, _ID);
		_Object.Create(_PlaceToRect, _Place, _Group, _Action);
		return _Object;
	}

	protected override UIStyle ButtonStyle
	{
		get {
			return UIRender.GetStyle("invite_friends_plus");
		}
	}

	public override PlayerInfo Player {
		get { return null; }
	}

}
