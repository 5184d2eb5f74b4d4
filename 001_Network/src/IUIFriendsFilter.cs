/*
 * Friends filter view: shows a friend array with one selected friend, and switches friend display.
 */
using UnityEngine;

public interface IUIFriendsFilter
{
	void DisplayFriends(PlayerInfo[] _Friends, PlayerInfo _SelectedFriend);

	void SwitchDisplayFriend(bool _Value, bool _UpdateCategory);
}
