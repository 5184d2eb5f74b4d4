/*
 * Builds player lists backed by UIObjectsList, supplying a row factory and two search functions
 * that hand results to the list's response delegate. FindFriends filters the local friend list and
 * answers at once, while FindUsers answers empty input at once and otherwise sends a network query
 * whose success or error callback answers later. Both pass the caller's query ID and reset flag
 * back unchanged with the results.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIPlayersList : UIObjectsList
{
	// Width of the list column beside a profile pane (UIFriendsList puts the pane at 284 + 25).
	public const float DEFAULT_WIDTH = 284f;

	/// <summary>
	/// Creates the node under the group first, then fills it in with the rect, delegates and
	/// styles.
	/// </summary>
	public static UIPlayersList Create(UINode _Group, string _ID, Rect _Rect, UIObjectsList.FindItemsDelegate _FindItems, UIObjectsList.CreateViewDelegate _CreateView, UIObjectsList.ISelector _Selector = null, string _ObjectStyle = "table_cell_toggle", string _BorderStyle = "table_cell_empty")
	{
		UIPlayersList uiplayersList = UITools.CreateObject<UIPlayersList>(_Group, _ID);
		uiplayersList.Create(_Rect, _FindItems, _CreateView, _Selector, _ObjectStyle, _BorderStyle);
		return uiplayersList;
	}

	public static UIObjectsListItem CreateView(UINode _Group, string _ObjectStyle, object _Item, int _Index)
	{
		// Rows are 96 units tall and span the group's width; any item that is not a PlayerInfo
		// gets no view.
		if (_Item is PlayerInfo)
		{
			return UIPlayersListItem.Create(_Group, "player", new Rect(0f, 0f, _Group.RectInLCS.width, 96f), _Item as PlayerInfo, _ObjectStyle, PlayerInfo.PropertyFlag.Nick | PlayerInfo.PropertyFlag.Amount | PlayerInfo.PropertyFlag.Status);
		}
		return null;
	}

	public static void FindFriends(string _Query, int _QueryID, bool _Reset, UIObjectsList.ResponseDelegate _Response)
	{
		List<PlayerInfo> list = new List<PlayerInfo>();
		// A blank or whitespace-only query lists every friend instead of filtering.
		if (string.IsNullOrEmpty(_Query) || string.IsNullOrEmpty(_Query.Trim()))
		{
			list = new List<PlayerInfo>(FriendManager.instance.Friends);
			// Puts online friends first, then lobby, then the rest, with offline friends ordered
			// by most recent LastLogin first.
			list.Sort(delegate(PlayerInfo p1, PlayerInfo p2)
			{
				if (p1.GetState() == PlayerInfo.State.Online)
				{
					if (p2.GetState() == PlayerInfo.State.Online)
					{
						return 0;
					}
					return -1;
				}
				else
				{
					if (p1.GetState() != PlayerInfo.State.Lobby)
					{
						return (p2.GetState() == PlayerInfo.State.Offline) ? p2.LastLogin.CompareTo(p1.LastLogin) : 1;
					}
					if (p2.GetState() == PlayerInfo.State.Online)
					{
						return 1;
					}
					return (p2.GetState() == PlayerInfo.State.Lobby) ? 0 : -1;
				}
			});
		}
		else
		{
			_Query = _Query.ToLower();
			ulong playerId = 0uL;
			// Matching priority is player ID, then e-mail prefix, then nick prefix, all
			// case-insensitive. An ID that converts to 0 falls through to e-mail or nick matching.
			if (Utility.StringIsPlayerID(_Query))
			{
				playerId = Utility.GenerateIDFromQuery(Utility.ConvertPlayerIdToSerachFormat(_Query));
			}
			_Query = _Query.ToLower();
			bool isEmail = Utility.IsEmailAddressValid(_Query);
			using (List<PlayerInfo>.Enumerator enumerator = FriendManager.instance.Friends.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					PlayerInfo current = enumerator.Current;
					if (playerId != 0uL)
					{
						if (current.ID == playerId)
						{
							list.Add(current);
						}
					}
					else if (isEmail)
					{
						if (!string.IsNullOrEmpty(current.EMail) && current.EMail.ToLower().StartsWith(_Query))
						{
							list.Add(current);
						}
					}
					else if (!string.IsNullOrEmpty(current.Nick) && current.Nick.ToLower().StartsWith(_Query))
					{
						list.Add(current);
					}
				}
			}
		}
		if (_Response != null)
		{
			_Response(new System.Collections.ArrayList(list), _QueryID, _Reset);
		}
	}

	public static void FindUsers(string _Query, int _QueryID, bool _Reset, UIObjectsList.ResponseDelegate _Response)
	{
		// Always hands the response a non-null ArrayList, empty when no players came back.
		Action<PlayerInfo[]> DoResponse = delegate(PlayerInfo[] _Players)
		{
			if (_Response != null)
			{
				_Response((_Players != null) ? new System.Collections.ArrayList(_Players) : new System.Collections.ArrayList(), _QueryID, _Reset);
			}
		};
		if (string.IsNullOrEmpty(_Query) || string.IsNullOrEmpty(_Query.Trim()))
		{
			DoResponse(null);
			return;
		}
		bool isPlayerId = Utility.StringIsPlayerID(_Query);
		// Network errors are reported as an empty result, so the list is not left waiting, and are
		// also logged.
		Action<string> onError = delegate(string _Error)
		{
			DoResponse(null);
			global::Print.LogWarning(_Error);
		};
		// A player-ID query is sent as a numeric ID; anything else is sent as raw text.
		if (isPlayerId)
		{
			string searchId = Utility.ConvertPlayerIdToSerachFormat(_Query);
			GameClient.instance.Send(new global::Network.Packets.FindUsers(Utility.GenerateIDFromQuery(searchId), DoResponse, onError));
			return;
		}
		GameClient.instance.Send(new global::Network.Packets.FindUsers(_Query, DoResponse, onError));
	}
}
