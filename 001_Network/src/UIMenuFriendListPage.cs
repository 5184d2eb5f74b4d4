/*
 * Keeps the players of one friends page and builds their UI items only after Create is called on a
 * draggable container. A null entry stands for an invite button instead of a friend. Once the page
 * is loaded, m_Friends and m_Items are parallel lists indexed by slot. Items move between pages
 * through Add(page, i), GetAndRemove and SetMovedItem, and Arrange snaps every item back to its
 * slot.
 */
using System;
using System.Collections.Generic;
using AltLinq;
using UnityEngine;

public class UIMenuFriendListPage : IEnumerable<PlayerInfo>
{
    /// <summary>
    /// Slot rects indexed by place; every place handed to an item must be inside this array.
    /// </summary>
    private Rect[] m_FriendRects;

    /// <summary>
    /// A null entry is an invite slot (see AddFriend and GetAndRemove).
    /// </summary>
    private List<PlayerInfo> m_Friends;
    /// <summary>
    /// Null until Create runs; afterwards it is kept parallel to m_Friends.
    /// </summary>
    private List<UIMenuFriendListItem> m_Items;

    private Action<UIMenuFriendListItem> m_Action;
    private UIImage[] m_Blanks;

    private UIDraggable m_Draggable;
    private UINode m_Page;

    public UIMenuFriendListPage(Rect[] _FriendRects, Action<UIMenuFriendListItem> _Action)
    {
        m_FriendRects = _FriendRects;
        m_Action = _Action;

        m_Friends = new List<PlayerInfo>(); 
    }

    public IEnumerator<PlayerInfo> GetEnumerator() { return m_Friends.GetEnumerator(); }
    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() { return m_Friends.GetEnumerator(); }

    public UINode Page { get { return m_Page; } }
    public int Count { get { return m_Friends.Count; } }
    public bool IsLoaded { get { return m_Page.IsNotNULL(); } }

    public bool IsVisible
    {
        get
        {
            return m_Page.IsNotNULL() && m_Draggable.IsVisible(m_Page);
        }
    }

    public void Create(UIDraggable _Draggable, int _Page, 
                       float _FriendsPageWidth, 
                       float _FriendsPageHeight, 
                       float _FriendSize)
    {
        m_Draggable = _Draggable;
        // The draggable is stored on every call, but the page and its items are built only once.
        if (m_Items != null) { return; }

        // Pages sit side by side: page 2, 3 slots wide with slot size 100, gives x 600 and width
        // 300.
        m_Page = UINode.Create(
            m_Draggable.Movable,
            string.Format("page_{0}", _Page),
            new Rect(_Page * _FriendsPageWidth * _FriendSize, 0, _FriendsPageWidth * _FriendSize, _FriendsPageHeight * _FriendSize),
            false);

        m_Page.OptimizeStrategy = UIOptimizeStrategy.Parallel;

        m_Items = new List<UIMenuFriendListItem>();
        // Builds items for every entry added before the page was loaded.
        for (int a = 0; a < m_Friends.Count; a++)
        {
            AddFriend(m_Friends[a], a);
        }
    }

    public IEnumerable<PlayerInfo> GetFriends()
    {
        foreach (PlayerInfo pi in m_Friends)
        {
            yield return pi;
        }
    }

    public bool HasPlayer(PlayerInfo _Player)
    {
        return m_Friends.Any(x => x == _Player);
    }

    public void Remove()
    {
        if (m_Page.IsNotNULL())
        {
            m_Page.Remove();
        }
    }

    public bool Any()
    {
        return m_Friends.Any();
    }

    public void Remove(PlayerInfo _Player)
    {
        // Removes only the first match; the remaining items keep their old Place until Arrange
        // runs.
        int index = m_Friends.IndexOf(_Player);

        if (index >= 0)
        {
            m_Friends.RemoveAt(index);
            if (m_Items != null && index < m_Items.Count)
            {
                m_Items[index].Remove();
                m_Items.RemoveAt(index);
            }
        }
    }

    public UIMenuFriendListItem GetAndRemove(int _Place)
    {
        PlayerInfo result = m_Friends[_Place];
        m_Friends.RemoveAt(_Place);

        // On an unloaded page a new unparented item is built for the entry; on a loaded page the
        // existing item is handed over and dropped from this page.
        if (m_Page.IsNULL())
        {
            return result != null
                        ?(UIMenuFriendListItem)CreateFriend(_Place, result, null)
                        :(UIMenuFriendListItem)CreateInviteFriendButton(_Place, null);
        }
        else
        {
            UIMenuFriendListItem item = m_Items[_Place];
            m_Items.RemoveAt(_Place);

            return item;
        }
    }

    /// <summary>
    /// Overwrites the slot at MoveToPlace instead of inserting, so that index must already exist in
    /// both lists; this needs a loaded page.
    /// </summary>
    public void SetMovedItem(UIMenuFriendListItem _Item)
    {
        _Item.Group = m_Page;
        m_Friends[_Item.MoveToPlace] = _Item.Player;
        m_Items[_Item.MoveToPlace]   = _Item;
        _Item.Place = _Item.MoveToPlace;
    }

    public void Arrange()
    {
        if(m_Page.IsNotNULL())
        {
            // Reassigns places 0..n-1, which snaps each item to its rect.
            for (int a = 0; a < m_Friends.Count; a++)
            {
                m_Items[a].Place = a;
            }
        }
    }

    public void Add(PlayerInfo _Player)
    {
        m_Friends.Add(_Player);
        if (m_Page.IsNotNULL())
        {
            // On an unloaded page no item is built here; Create builds it later.
            AddFriend(_Player, m_Friends.Count - 1);
        }
    }

    public void Add(UIMenuFriendListPage _Page, int i = 0)
    {
        // GetAndRemove also removes the entry from the source page's m_Friends, so each path
        // removes it exactly once. A moved item keeps its previous Place value.
        m_Friends.Add(_Page.m_Friends[i]);
        if(m_Page.IsNotNULL())
        {
            UIMenuFriendListItem item = _Page.GetAndRemove(i);
            item.Group = m_Page;
            m_Items.Add(item);
        }
        else
        {
            _Page.m_Friends.RemoveAt(i);
        }
    }

    public void SetBlanks(UINode _BlankNode, UIImage[] _Blanks)
    {
        if(m_Page.IsNotNULL())
        {
            if (_BlankNode.Parent.IsNotNULL())
            {
                _BlankNode.Parent.UnlinkChild(_BlankNode);
            }

            m_Page.LinkChild(_BlankNode);

            // Shows blanks only past the last friend: with 2 friends and 5 blanks, blanks 2, 3 and
            // 4 are active.
            for (int a = 0; a < _Blanks.Length; a++)
            {
                _Blanks[a].gameObject.SetActive(a >= m_Friends.Count);
            }
        }
    }

    /// <summary>
    /// Appends an item, so _Place must equal m_Items.Count for the two lists to stay parallel.
    /// </summary>
    private void AddFriend(PlayerInfo _Player, int _Place)
    {
        if(m_Friends[_Place] != null)
        {
            m_Items.Add(CreateFriend(_Place, m_Friends[_Place], m_Page));
        }
        else
        {
            m_Items.Add(CreateInviteFriendButton(_Place, m_Page));
        }
    }

    public UIMenuFriendListFriend CreateFriend(int _Place, PlayerInfo _Friend, UINode _PageGroup)
    {
        UIMenuFriendListFriend friend = null;

        // The click closure captures the local variable, which is assigned before any click can
        // happen, so m_Action gets the created item; _Friend must be non-null because its ID is
        // read.
        friend = UIMenuFriendListFriend.Create(_PageGroup, 
                                               "user_profile_"+_Friend.ID, 
                                               (int i) => m_FriendRects[i],
                                               _Place, 
                                               () => m_Action(friend),
                                               _Friend);
        return friend;
    }

    public UIMenuFriendListInvite CreateInviteFriendButton(int _Place, UINode _PageGroup)
    {
        UIMenuFriendListInvite inviteNode = null;

        inviteNode = UIMenuFriendListInvite.Create(_PageGroup,
                                                   "invite_friends_plus",
                                                   (int i) => m_FriendRects[i],
                                                   _Place,
                                                   ()=> m_Action(inviteNode));

        return inviteNode;
    }
}
