/*
 * Builds the friend-search finder: a 50-unit header row holds a title on the left half and a
 * search field on the right half. Committing text in the field sends the query to the list given
 * at creation. When the friend list is null or empty, it also adds a message and one or two
 * buttons that run the invite and search actions from the caller, and it sets CantBeginEditing on
 * the search field.
 */
using UnityEngine;

public class UIFriendsSearchFinderView : UIFinderView
{
	private UITextField m_QueryField = null;

	public UIFriendsSearchFinderView() { }

	public static UIFriendsSearchFinderView Create(UINode _Group, string _ID, Rect _Rect, System.Action _InviteFriendsAction, System.Action _SearchFriendsAction, UIObjectsList _List)
	{
		UIFriendsSearchFinderView instance = UITools.CreateObject<UIFriendsSearchFinderView>(_Group, _ID);
		instance.Create(_Rect, _InviteFriendsAction, _SearchFriendsAction, _List);
		return instance;
	}

	protected void Create(Rect _Rect, System.Action _InviteFriendsAction, System.Action _SearchFriendsAction, UIObjectsList _List)
	{
		base.Create(_Rect, _List);

		UINode gui = UINode.Create(this, "finder_view", 
			new Rect(RectInLCS.x, RectInLCS.y, RectInLCS.width, 50), false);

		// creating title label
		UILabel.Create(gui, "title", new Rect(0, 5, gui.RectInLCS.width / 2 - 5, 42), 
			Language.Get("MESSAGES_EMPTY_TOOLTIP_TITLE"), 
			UIRender.GetStyle("support_item_label"));

		// creating search text field
		m_QueryField = UITextField.Create(gui, "searchfield", new Rect(gui.RectInLCS.width / 2, 5, gui.RectInLCS.width / 2, 42),
		                                string.Empty, Language.Get("GENERAL_SEARCH_HELP"), 
		                                UIRender.GetStyle("menu_search"), 100);

		// SearchManual gets the committed query together with a true flag.
		m_QueryField.OnCommitChanges += delegate(string _Query)
		{
			m_List.SearchManual(_Query, true);
		};

		// A null list and an empty list are handled the same way.
		if (FriendManager.instance.Friends == null || FriendManager.instance.Friends.Count == 0)
		{
			float sidePaddings = 20;
			// creating inner text message label
			UILabel.Create(this, "message_label", new Rect(sidePaddings, RectInLCS.height / 2 + 100, RectInLCS.width - 2 * sidePaddings, 100),
			               Language.Get("FRIENDS_SEARCH_LIST_EMPTY_MESSAGE"), 
			               UIRender.GetStyle("dialog_message_centered"));

			// creating buttons
			if (InviteManager.IsSupport)
			{
				// Two 250-wide buttons with a 40 gap are centred as a group. For width 940, the
				// invite button spans 200 to 450 and the search button spans 490 to 740.
				UIButton.Create(this, "button_invite", new Rect((RectInLCS.width - 500 - 40) / 2, RectInLCS.height / 2 + 250, 250, 53), 
				                Language.Get("INVITE_FRIENDS_BUTTON_TEXT"), 
				                UIRender.GetStyle("support_send_button"),
				                _InviteFriendsAction,
				                UIButtonHoverModificator.AppearingEffect);

				UIButton.Create(this, "button_search", new Rect((RectInLCS.width + 40) / 2, RectInLCS.height / 2 + 250, 250, 53),
				                Language.Get("SEARCH_FRIENDS_BUTTON_TEXT"), 
				                UIRender.GetStyle("support_send_button"),
				                _SearchFriendsAction,
				                UIButtonHoverModificator.AppearingEffect);
			}
			else
			{
				// Without invite support, only the search button is added, centred at (width -
				// 250) / 2.
				UIButton.Create(this, "button_search", new Rect((RectInLCS.width - 250) / 2, RectInLCS.height / 2 + 250, 250, 53),
				                Language.Get("SEARCH_FRIENDS_BUTTON_TEXT"), 
				                UIRender.GetStyle("support_send_button"),
				                _SearchFriendsAction,
				                UIButtonHoverModificator.AppearingEffect);
			}

			// Set only in the no-friends branch, so a field built while friends exist never gets
			// this flag here.
			m_QueryField.CantBeginEditing = true;
		}
	}

}
