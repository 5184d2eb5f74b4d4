/*
 * Builds a title and, when the player has friends, a search field above a friends list. Committing
 * the search text searches the list again, and picking an entry goes to OnSelect, which calls the
 * close callback and then the action with the chosen player. With no FriendManager or no friends,
 * only a message is shown and nothing can be picked.
 */
using System;
using System.Collections;
using UnityEngine;

// Picks the friend to start a conversation with: the friend list with a search field; choosing a
// friend closes the dialog and hands him over.
public class UICreateThread : UINode
{
	public static string ID
	{
		get { return "UICreateThread"; }
	}

	private Action<PlayerInfo> m_Action;
	private Action m_Close;

	public static UICreateThread Create(UINode _Group, string _ID, Rect _Rect, Action<PlayerInfo> _Action, Action _Close)
	{
		UICreateThread view = UITools.CreateObject<UICreateThread>(_Group, _ID);
		view.Create(_Rect, _Action, _Close);
		return view;
	}

	private void Create(Rect _Rect, Action<PlayerInfo> _Action, Action _Close)
	{
		base.Create(_Rect);
		m_Action = _Action;
		m_Close = _Close;

		float width = RectInLCS.width;
		UIText.Create(this, "title", new Rect(0f, 0f, width, 50f), Language.Get("MESSAGES_EMPTY_TOOLTIP_TITLE"), UIRender.GetStyle("dialog_title"));

		if (FriendManager.instance == null || FriendManager.instance.Friends == null || FriendManager.instance.Friends.Count == 0)
		{
			UIText.Create(this, "message", new Rect(0f, 60f, width, RectInLCS.height - 60f), Language.Get("FRIENDS_LIST_EMPTY_MESSAGE"), UIRender.GetStyle("dialog_message_centered"));
			return;
		}

		UIPlayersList list = null;
		UITextField search = UITextField.Create(this, "search", new Rect(0f, 55f, width, 50f), string.Empty, Language.Get("GENERAL_SEARCH_HELP"), UIRender.GetStyle("menu_search"), 100);
		list = UIPlayersList.Create(this, "friends", new Rect(0f, 115f, width, RectInLCS.height - 115f), UIPlayersList.FindFriends, UIPlayersList.CreateView,
			new UIObjectsList.SingleSelector(false, OnSelect));
		list.EnableAttribute(UIAttributeClipping.ID);
		// The handler reads list when it runs, and list is assigned before any commit can happen.
		search.OnCommitChanges += (string _Query) => list.SearchManual(_Query, true);
		// Fills the list at once instead of waiting for a first search.
		list.SearchAgainUsingLastQuery(true);
	}

	private void OnSelect(object _Item)
	{
		PlayerInfo player = _Item as PlayerInfo;
		// Items that are not PlayerInfo are ignored and the dialog stays open.
		if (player == null)
			return;
		// Close runs before the action, so the dialog is already closed when the action gets the
		// player.
		if (m_Close != null)
			m_Close();
		if (m_Action != null)
			m_Action(player);
	}
}
