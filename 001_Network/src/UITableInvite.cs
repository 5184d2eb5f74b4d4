/*
 * Shows a game invitation dialog for one table, with two lists side by side: online friends on the
 * left, and offline friends who are still inviteable on the right. Friends already seated at the
 * table are left out of both lists. Each list is a UIObjectsList whose query callback rebuilds its
 * items from FriendManager on every search. Both lists are searched again whenever FriendManager
 * reports a list or status change. Selecting a friend sends one InviteBuddy packet for the table
 * and records the friend, so later selections and rebuilt rows show them as invited.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UITableInvite : UINode, UIObjectsList.ISelector
{
    private delegate bool PlayerComparer(PlayerInfo _Player);

    const float BUFFER_WIDTH = 20.0f;
    const float TITLE_HEIGHT = 40.0f;

    /// <summary>
    /// Only the keys matter: a key means an invite was already sent to that player, and it sets the
    /// row's Enabled flag when views are built.
    /// </summary>
    Dictionary<PlayerInfo, bool> m_InviteList = new Dictionary<PlayerInfo, bool>();

    UIObjectsList m_OnlineList;
    UIObjectsList m_OfflineList;

    Table m_Table;

    public static UITableInvite Create(UINode _Group, string _ID, Rect _Rect, Table _Table)
    {
        UITableInvite result = UITools.CreateObject<UITableInvite>(_Group, _ID);
        result.Create(_Rect, _Table);
        return result;
    }

    /// <summary>
    /// Read through the session on every access, so m_Table and its session must already be set.
    /// </summary>
    public ulong TableID { get { return m_Table.Session.Table.ID; } }

    public void Create(Rect _Rect, Table _Table)
    {
        Create(_Rect);

        m_Table = _Table;

        // Each list gets half the width minus the 20-unit buffer, and the height leaves room for
        // the 40-unit title and 53 units of help below. For example, 600x500 gives two 290x407
        // lists, with the right one starting at x + 310.
        UISize frame_size = new UISize((RectInLCS.width - BUFFER_WIDTH) / 2.0f, RectInLCS.height - TITLE_HEIGHT - 53f);

        UIText.Create(this, "title", new Rect(RectInLCS.x, RectInLCS.y, RectInLCS.width, TITLE_HEIGHT), Language.Get("FRIENDS_DIALOG_GAME_INVITE_TITLE"), UIRender.GetStyle("dialog_title"));
        UIUtils.CreateHelp(this, new Rect(RectInLCS.x + 10, RectInLCS.yMax - 47 + 6, RectInLCS.width - BUFFER_WIDTH, TITLE_HEIGHT), Language.Get("FRIENDS_DIALOG_GAME_INVITE_HELP"));
    
        UINode friends_online = UINode.Create(this, "friends_online", RectInLCS, false);
        m_OnlineList = CreateFriendList(friends_online, Language.Get("FRIENDS_DIALOG_GAME_INVITE_ONLINE"), new Rect(RectInLCS.x, RectInLCS.y + TITLE_HEIGHT, frame_size.width, frame_size.height), _Player => _Player.Online);
        m_OnlineList.EnableAttribute(UIAttributeClipping.ID);

        UINode friends_offline = UINode.Create(this, "friends_offline", RectInLCS, false);
        m_OfflineList = CreateFriendList(friends_offline, Language.Get("FRIENDS_DIALOG_GAME_INVITE_OFFLINE"), new Rect(RectInLCS.x + BUFFER_WIDTH + frame_size.width, RectInLCS.y + TITLE_HEIGHT, frame_size.width, frame_size.height), _Player => !_Player.Online && _Player.Inviteable);
        m_OfflineList.EnableAttribute(UIAttributeClipping.ID);

        UpdateFriendList();
    }

    protected override void DoAwake()
    {
        base.DoAwake();

        // Subscribed in DoAwake, which may run before Create has built the lists; both handlers
        // check for that.
        FriendManager.OnUpdateList += UpdateFriendList;
        FriendManager.OnUpdateStatus += UpdateFriendStatus;
    }

    protected override void DoDestroy()
    {
        base.DoDestroy();

        FriendManager.OnUpdateList -= UpdateFriendList;
        FriendManager.OnUpdateStatus -= UpdateFriendStatus;
    }

    public void SelectItem(UIObjectsListItem _View, object _Item)
    {
        // Without a table there is nothing to invite the friend to, so the selection is dropped.
        if (this.IsNULL(m_Table)) return;

        // Enabling the row makes it draw the invited sign the next time the item updates.
        if (this.IsNotNULL(_View))
            _View.Enabled = true;

        PlayerInfo selectedFriend = _Item as PlayerInfo;
        // A friend is invited at most once per dialog; repeated selections only re-enable the row.
        if (m_InviteList.ContainsKey(selectedFriend)) return;
        m_InviteList[selectedFriend] = true;
        // Sent with the friend's ID and the table's ID.
        GameClient.instance.Send(new Network.Packets.InviteBuddy(selectedFriend.ID, m_Table.Session.Table.ID, null, Print.LogError));
    }

    public void DisplayView(UIObjectsListItem _View, object _Item)
    {
    }

    public void UpdateItems(ArrayList _Items, bool _Reset)
    {
    }

    /// <summary>
    /// Builds one titled list: a 30-unit title followed by an inner frame that holds the list. The
    /// returned list stays null unless CreateInnerFrame runs its callback before returning.
    /// </summary>
    UIObjectsList CreateFriendList(UINode _Holder, string _Title, Rect _Rect, PlayerComparer _Comparer)
    {
        UIText.Create(_Holder, "title", new Rect(_Rect.x, _Rect.y, _Rect.width, 30), _Title, UIRender.GetStyle("friends_invite_group_title"));
     
        UIObjectsList result = null;
        UIUtils.CreateInnerFrame(_Holder, new Rect(_Rect.x, _Rect.y + 30, _Rect.width, _Rect.height - 30), _viewRect => {
            result = UIObjectsList.Create(_Holder, "list", _viewRect, (_Query, _QueryID, _Reset, _Response) => {

                ArrayList items = new ArrayList();
                // This is a deferred query, so each Contains below walks m_Table.Players again and
                // uses the seating at query time.
                var friendIDs = m_Table.Players.Select(x => x.Info.ID);
            
                foreach (PlayerInfo friend in FriendManager.instance.Friends)
                {
                    // Friends already at the table are never listed, whatever the comparer says.
                    if (friendIDs != null && friendIDs.Contains(friend.ID))
                        continue;

                    if (_Comparer != null && _Comparer(friend))
                        items.Add(friend);
                }

                // Every query rebuilds the whole list and reports it with the caller's query ID
                // and reset flag.
                if(_Response != null)
                    _Response(items, _QueryID, _Reset);

            }, (_Group, _Background, _Item, _Index) => UITableInviteFriendView.Create(_Group, "friend", new Rect(0, 0, _Group.RectInLCS.width, 96), _Index, _Item as PlayerInfo, m_InviteList.ContainsKey(_Item as PlayerInfo)), this, "table_cell_dark_lite");
        }, false);

        return result;
    }

    void UpdateFriendStatus(List<PlayerInfo> _Players)
    {
        // Either event can arrive before Create has built both lists. The changed players are not
        // inspected; both lists are queried again with a reset.
        if (this.IsNULL(m_OnlineList) || this.IsNULL(m_OfflineList))
            return;

        m_OnlineList.SearchAgainUsingLastQuery(true);
        m_OfflineList.SearchAgainUsingLastQuery(true);
    }

    void UpdateFriendList()
    {
        // Same refresh as for a status change, since both lists are filtered from the full friend
        // list.
        if (this.IsNULL(m_OnlineList) || this.IsNULL(m_OfflineList))
            return;

        m_OnlineList.SearchAgainUsingLastQuery(true);
        m_OfflineList.SearchAgainUsingLastQuery(true);
    }
}
