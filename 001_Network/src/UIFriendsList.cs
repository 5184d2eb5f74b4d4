/*
 * Builds a friends panel that lists the game's friends and, when available, friends fetched from a
 * social network, with a profile view beside the list for the selected row. Creation and each
 * enable call AddSocialFriends. It either reuses a static social cache that is at most 30 minutes
 * old for the same account, or initializes the social manager, shows a loader, fetches the friends
 * and fills the cache. Every path then ends in RefreshAndSelect. RefreshFriendList builds either
 * the list with its finder and search toggle, or an empty message with an optional connect block.
 * List rows come from FindFriendsWithSocial and CreateView, and selections go to OnSelectFriend.
 * The string constants mark rows that are not players: a separator, a login button, a not-found
 * row and an empty row. While the panel is enabled it listens to FriendManager.OnUpdateList.
 */
using UnityEngine;
using TarjetasV2;
using System;
using System.Collections.Generic;
using System.Collections;
using AltLinq;

internal class UIFriendsList : UINode
{
    #region Public constants

    /// <summary>
    /// The social friends block.
    /// </summary>
    public const string SOCIAL_FRIENDS_BLOCK = "SOCIAL_FRIENDS_BLOCK";

    /// <summary>
    /// The login social button.
    /// </summary>
    public const string LOGIN_SOCIAL_BUTTON = "LOGIN_SOCIAL_BUTTON";

    /// <summary>
    /// The NOT found.
    /// </summary>
    public const string NOT_FOUND = "NOT_FOUND";

    /// <summary>
    /// The IS empty.
    /// </summary>
    public const string IS_EMPTY = "IS_EMPTY";

    #endregion

    #region Private constants

    /// <summary>
    /// The toggle offset.
    /// </summary>
    private const float TOGGLE_OFFSET = 60.0F;

    /// <summary>
    /// The social cache time.
    /// </summary>
    private const float SOCIAL_CACHE_TIME = 30 * 60f;

    #endregion

    #region Inner nodes

    /// <summary>
    /// The content.
    /// </summary>
    private UINode m_Content;

    /// <summary>
    /// The finder view.
    /// </summary>
    private UIDefaultFinderView m_FinderView;

    /// <summary>
    /// The friends list.
    /// </summary>
    private UIPlayersList m_FriendsList;

    /// <summary>
    /// The message.
    /// </summary>
    private UIText m_Message;

    /// <summary>
    /// The profile view.
    /// </summary>
    private UIDraggable m_ProfileView;

    /// <summary>
    /// The profile info.
    /// </summary>
    private UINode m_ProfileInfo;

    #endregion

    #region Public fields

    /// <summary>
    /// The target player profile.
    /// </summary>
    private PlayerInfo m_TargetPlayerProfile;

    /// <summary>
    /// The social friends received time.
    /// </summary>
    private float m_SocialFriendsReceivedTime = -1;

    /// <summary>
    /// The force social.
    /// </summary>
    private bool m_ForceSocial;

    #endregion

    #region Private fields

    /// <summary>
    /// The loader.
    /// </summary>
    private UINode m_Loader;

    /// <summary>
    /// The social cache account id.
    /// </summary>
    private static ulong m_AccountIdCache;

    /// <summary>
    /// The social cache.
    /// </summary>
    private static List<SocialFriend> m_SocialCache;

    #endregion

    #region Statics

    /// <summary>
    /// Create the specified _Group, _ID, _Rect and _TargetPlayerInfo.
    /// </summary>
    /// <param name="_Group">_Group.</param>
    /// <param name="_ID">_ID.</param>
    /// <param name="_Rect">_Rect.</param>
    /// <param name="_TargetPlayerInfo">_Target player info.</param>
    public static UIFriendsList Create(UINode _Group, string _ID, Rect _Rect, PlayerInfo _TargetPlayerInfo)
    {
        // The node is created under the group first, then the instance Create sizes it and builds
        // its children.
        UIFriendsList newFriendsList = CreateObject<UIFriendsList>(_Group, _ID);
        newFriendsList.Create(_Rect, _TargetPlayerInfo);
        return newFriendsList;
    }

    #endregion

    #region Properties

    /// <summary>
    /// This getter has a side effect. It drops the shared static cache when social friends can no
    /// longer be fetched (no valid login or no friends access) or when the current account differs
    /// from the one that filled it, so one account never sees another's social friends. It is true
    /// only when a non-empty cache remains.
    /// </summary>
    private bool HasSocial {
        get {
            if (!IncludeSocialFriends(false) || m_AccountIdCache != Account.instance.ID)
            {
                m_SocialCache = null;
            }

            return m_SocialCache != null && m_SocialCache.Count > 0;
        }
    }

    /// <summary>
    /// True when a social manager that provides friend lists exists but its login is not valid or
    /// it cannot get friends, so the user could still be offered to connect. False with no such
    /// manager or when friends can already be fetched.
    /// </summary>
    private bool HasInviter {
        get {
            FriendListProviderSocialManager socialManager = SocialManager.Instance as FriendListProviderSocialManager;
            return socialManager != null && !(socialManager.IsLoginValid && socialManager.CanGetFriends);
        }
    }

    /// <summary>
    /// Gets the view rect.
    /// </summary>
    /// <value>The view rect.</value>
    private Rect ViewRect {
        // Profile area to the right of the list and below the toggle strip. Left edge is content x
        // + 309 (284 + 25), and the width gives up 339 px (294 + 45). Example: content (0, 0,
        // 1000, 600) gives (309, 60, 661, 540).
        get {
            return new Rect(m_Content.RectInLCS.x + 284F + 25, // small offset 
                            m_Content.RectInLCS.y + TOGGLE_OFFSET,
                            m_Content.RectInLCS.width - 294F - 45, // big offset for scroll. To not see scroll behind of short info about friend.
                            m_Content.RectInLCS.height - TOGGLE_OFFSET);
        }
    }

    #endregion

    #region Methods

    #region Overrides

    /// <summary>
    /// Raises the enable event.
    /// </summary>
    protected override void DoEnable()
    {
        base.DoEnable();

        // Removed again in DoDisable, so friend updates only rebuild the list while the panel is
        // enabled.
        FriendManager.OnUpdateList += RefreshFriendList;

        if (IsNotNULL(m_FinderView))
        {
            // Each time the panel is shown, the search panel starts closed with an empty query.
            m_FinderView.ToggleSearchPanel(false);
            m_FinderView.ResetQuery();
        }

        // When the cache is fresh this refreshes at once; otherwise the list is filled later from
        // promise callbacks.
        AddSocialFriends();

        if (IsNotNULL(m_FriendsList))
        {
            // Passes a predicate that accepts every item.
            m_FriendsList.SelectItem((object _Item) => { return true; });
        }
    }

    /// <summary>
    /// Raises the disable event.
    /// </summary>
    protected override void DoDisable()
    {
        base.DoDisable();

        FriendManager.OnUpdateList -= RefreshFriendList;

        if (IsNotNULL(m_ProfileView))
        {
            m_ProfileView.ResetMoves();
        }
    }

    #endregion

    /// <summary>
    /// Create the specified _Rect and _TargetPlayerInfo.
    /// </summary>
    /// <param name="_Rect">_Rect.</param>
    /// <param name="_TargetPlayerInfo">_Target player info.</param>
    public void Create(Rect _Rect, PlayerInfo _TargetPlayerInfo)
    {
        // The node grows upward by TOGGLE_OFFSET so the 60 px toggle strip sits above the passed
        // rect. Example: y = 100, height 500 becomes y = 40, height 560.
        Create(new Rect(_Rect.x, _Rect.y - TOGGLE_OFFSET, _Rect.width, _Rect.height + TOGGLE_OFFSET));

        m_TargetPlayerProfile = _TargetPlayerInfo;

        // The frame covers the area below the toggle strip, ending 53 px above the bottom. The
        // content node created inside is stretched back up by 60 px, so children placed at content
        // y + TOGGLE_OFFSET line up with the frame.
        UIUtils.CreateInnerFrame(
        this, new Rect(RectInLCS.x,
                       RectInLCS.y + TOGGLE_OFFSET,
                       RectInLCS.width,
                       RectInLCS.height - 53 - TOGGLE_OFFSET),
        _Area =>
        {
            m_Content = Create(this, "area", new Rect(_Area.x, _Area.y - TOGGLE_OFFSET, _Area.width, _Area.height + TOGGLE_OFFSET));
        });

        // AddSocialFriends returns early if m_Content is still null at this point.
        AddSocialFriends();
    }

    /// <summary>
    /// Determines whether this instance include social friends the specified _Force.
    /// </summary>
    /// <returns><c>true</c> if this instance include social friends the specified _Force; otherwise, <c>false</c>.</returns>
    /// <param name="_Force">If set to <c>true</c> _Force.</param>
    private bool IncludeSocialFriends(bool _Force)
    {
        FriendListProviderSocialManager socialManager = SocialManager.Instance as FriendListProviderSocialManager;
        // _Force makes this true whatever the social state; ForceSocialSearch uses it so a user's
        // connect request still fetches.
        return (socialManager != null && socialManager.IsLoginValid && socialManager.CanGetFriends) || _Force;
    }

    /// <summary>
    /// Adds the social friends.
    /// </summary>
    private void AddSocialFriends()
    {
        // Nothing is built until the friend manager has a friend list and the content node exists.
        if (IsNULL(this) || FriendManager.instance == null || FriendManager.instance.Friends == null || IsNULL(m_Content))
        {
            return;
        }

        // The cache is reused when less than SOCIAL_CACHE_TIME (1800 s) has passed since this
        // instance's last fetch and HasSocial holds. Example: fetched at 100 s and reopened at
        // 1500 s gives 1400 < 1800, so no request is sent.
        float deltaTime = Time.time - m_SocialFriendsReceivedTime;

        if (deltaTime < SOCIAL_CACHE_TIME && HasSocial)
        {
            RefreshAndSelect();
            return;
        }

        FriendListProviderSocialManager socialManager = SocialManager.Instance as FriendListProviderSocialManager;

        if (socialManager != null)
        {
            Promises.Promise promise = socialManager.DoInit();

            // Failure or cancel of the init still refreshes, so the game friends show without
            // social ones.
            promise.OnFail(RefreshAndSelect);
            promise.OnCancel(RefreshAndSelect);
            promise.OnSuccess(() =>
                {
                    // The callback can arrive after this node is gone.
                    if (IsNULL(this))
                    {
                        return;
                    }
                    // The forced flag is read only here, after init has succeeded.
                    if (IncludeSocialFriends(m_ForceSocial))
                    {
                        if (IsNotNULL(m_Content))
                        {
                            // Clears the current list or message so the loader fills the content
                            // area below the toggle strip.
                            m_Content.RemoveAllNodes();
                        }

                        m_Loader = UILoader.Create(m_Content, "loader", new Rect(0, TOGGLE_OFFSET, m_Content.RectInLCS.width, m_Content.RectInLCS.height - TOGGLE_OFFSET),
                                                   Language.Get("FRIENDS_UPDATE_FRIENDS_PROCESS"), null, null, 0F);

                        Promises.Deferred<List<SocialFriend>> friendsPromise = socialManager.GetFriendsWithoutApp();

                        // The flag is consumed once the fetch starts; later automatic refreshes
                        // fall back to the normal social check.
                        m_ForceSocial = false;

                        friendsPromise.OnSuccess(
                            (List<SocialFriend> _FriendList) =>
                            {
                                // Time, account id and list are stored together. HasSocial later
                                // compares the stored id with the current account.
                                m_SocialFriendsReceivedTime = Time.time;
                                m_AccountIdCache = Account.instance.ID;

                                m_SocialCache = _FriendList;

                                RefreshAndSelect();
                            });

                        // On cancel or failure the list is refreshed with whatever cache HasSocial
                        // still accepts.
                        friendsPromise.OnCancel(() => { Print.LogError("Cancel getting friends"); RefreshAndSelect(); });
                        friendsPromise.OnFail(() => { Print.LogError("Fail to get friends"); RefreshAndSelect(); });
                    }
                    else
                    {
                        RefreshAndSelect();
                    }
                });
        }
        else
        {
            // Without a friend-list social manager, only game friends are shown.
            RefreshAndSelect();
        }
    }

    /// <summary>
    /// Refreshs the and select.
    /// </summary>
    private void RefreshAndSelect()
    {
        // Reached from promise callbacks that may fire after the node is destroyed.
        if (IsNULL(this))
        {
            return;
        }

        RefreshFriendList();

        // When a target player was given at creation, the row with the same ID is selected. Social
        // and marker rows never match.
        if (m_TargetPlayerProfile != null && IsNotNULL(m_FriendsList))
        {
            m_FriendsList.SelectItem((object _Item) =>
                {
                    if (_Item is PlayerInfo)
                    {
                        return (_Item as PlayerInfo).ID == m_TargetPlayerProfile.ID;
                    }

                    return false;
                });
        }
    }

    /// <summary>
    /// Called when Friend is select
    /// </summary>
    /// <param name="_Player">Select friend.</param>
    private void OnSelectFriend(object _Player)
    {
        // Dispatches on the kind of row selected. Each branch that shows something removes the old
        // profile view and builds a new draggable view at ViewRect with clipping and a vertical
        // scroll view created over it.
        if (_Player is PlayerInfo)
        {
            PlayerInfo player = _Player as PlayerInfo;
            UIPlayerProfileFull friend = m_ProfileInfo as UIPlayerProfileFull;

            // Rebuilding only for a different player ID keeps a repeated selection of the same
            // player from recreating the view.
            if (IsNULL(friend) || friend.Player.ID != player.ID)
            {
                if (IsNotNULL(m_ProfileView))
                {
                    m_ProfileView.Remove();
                }

                m_ProfileView = UIDraggable.Create(m_Content, "profile", ViewRect, new Vector2(0F, 1F), false);

                m_ProfileInfo = UIPlayerProfileFull.Create(m_ProfileView, "view", m_ProfileView.RectInLCS, player);
                // The inner view is made the moving part of the draggable, so scrolling moves the
                // profile.
                m_ProfileView.Movable = m_ProfileInfo;
                m_ProfileView.EnableAttribute(UIAttributeClipping.ID);

                UIScrollView.Create(m_Content, "scroll_view", m_ProfileView.Rect, m_ProfileView, new Vector2(30, 0), UIScrollView.Oreintation.Vertical);
            }
        }
        else if (_Player is SocialFriend)
        {
            SocialFriend player = _Player as SocialFriend;
            UISocialFriendProfile friend = m_ProfileInfo as UISocialFriendProfile;

            bool friendChanged = false;

            // The comparison is by reference, so after a refetch replaces the cache, selecting the
            // same person rebuilds the view.
            if (IsNotNULL(friend))
            {
                // A social profile is rebuilt only if none is shown or a different friend entry
                // is selected.
                friendChanged = !ReferenceEquals(friend.Friend, player);
            }

            if (IsNULL(friend) || friendChanged)
            {
                if (IsNotNULL(m_ProfileView))
                {
                    m_ProfileView.Remove();
                }

                m_ProfileView = UIDraggable.Create(m_Content, "profile", ViewRect, new Vector2(0F, 1F), false);

                m_ProfileInfo = UISocialFriendProfile.Create(m_ProfileView, "view", m_ProfileView.RectInLCS, player);
                m_ProfileView.Movable = m_ProfileInfo;
                m_ProfileView.EnableAttribute(UIAttributeClipping.ID);

                UIScrollView.Create(m_Content, "scroll_view", m_ProfileView.Rect, m_ProfileView, new Vector2(30, 0), UIScrollView.Oreintation.Vertical);
            }
        }
        else if (_Player.ToString() == LOGIN_SOCIAL_BUTTON)
        {
            // The login row always rebuilds its view, even if already shown. That view calls
            // ForceSocialSearch.
            if (IsNotNULL(m_ProfileView))
            {
                    m_ProfileView.Remove();
            }

            m_ProfileView = UIDraggable.Create(m_Content, "profile", ViewRect, new Vector2(0F, 1F), false);

            m_ProfileInfo = UIGetSocialFriendsView.Create(m_ProfileView, "view", m_ProfileView.RectInLCS, ForceSocialSearch);
            m_ProfileView.Movable = m_ProfileInfo;
            m_ProfileView.EnableAttribute(UIAttributeClipping.ID);

            UIScrollView.Create(m_Content, "scroll_view", m_ProfileView.Rect, m_ProfileView, new Vector2(30, 0), UIScrollView.Oreintation.Vertical);
        }
        else if (_Player.ToString() == SOCIAL_FRIENDS_BLOCK)
        {
            // The separator is not a real choice. When other rows exist, selection moves to a row
            // that is not the separator.
            if (m_FriendsList.Items.Count > 1)
            {
                m_FriendsList.SelectItem((object _Item) => { return _Item.ToString() != SOCIAL_FRIENDS_BLOCK; });
            }
        }
        else if (_Player.ToString() == NOT_FOUND)
        {
            if (IsNotNULL(m_ProfileView))
            {
                    m_ProfileView.Remove();
            }

            m_ProfileView = UIDraggable.Create(m_Content, "profile", ViewRect, new Vector2(0F, 1F), false);

            m_ProfileInfo = UIText.Create(m_ProfileView, "view", m_ProfileView.RectInLCS, Language.Get("FRIENDS_DIALOG_SEARCH_NOBODY_FOUND"), UIRender.GetStyle("dialog_message_centered"));
            m_ProfileView.Movable = m_ProfileInfo;
            m_ProfileView.EnableAttribute(UIAttributeClipping.ID);

            UIScrollView.Create(m_Content, "scroll_view", m_ProfileView.Rect, m_ProfileView, new Vector2(30, 0), UIScrollView.Oreintation.Vertical);
        }
        else if (_Player.ToString() == IS_EMPTY)
        {
            // The empty marker only clears the profile view.
            if (IsNotNULL(m_ProfileView))
            {
                m_ProfileView.Remove();
            }
        }
    }

    /// <summary>
    /// Refreshs the friend list.
    /// </summary>
    private void RefreshFriendList()
    {
        // Same guards as AddSocialFriends, because this also runs from FriendManager.OnUpdateList.
        if (IsNULL(this) || FriendManager.instance == null || FriendManager.instance.Friends == null || IsNULL(m_Content))
        {
            return;
        }

        // Any loader left by a social fetch is removed before the list or message is shown.
        if (IsNotNULL(m_Loader))
        {
            m_Loader.Remove();
        }

        // The list is shown when there are game friends or cached social friends; otherwise the
        // empty message is shown.
        if (FriendManager.instance.Friends.Count > 0 || HasSocial)
        {
            // List, finder and toggle are built once. Later calls only rerun the last query so the
            // rows reflect the updated friends and cache.
            if (IsNULL(m_FriendsList))
            {
                m_Content.RemoveAllNodes();

                // The list sits at the content's left, below the toggle strip, DEFAULT_WIDTH wide,
                // and its rows come from FindFriendsWithSocial and CreateView.
                m_FriendsList = UIPlayersList.Create(m_Content, "list", new Rect(m_Content.RectInLCS.x, m_Content.RectInLCS.y + TOGGLE_OFFSET,
                                                                                 UIPlayersList.DEFAULT_WIDTH,
                                                                                 m_Content.RectInLCS.height - TOGGLE_OFFSET),
                                                     FindFriendsWithSocial, CreateView,
                                                     new UIObjectsList.SingleSelector(true, OnSelectFriend));

                m_FriendsList.EnableAttribute(UIAttributeClipping.ID);

                m_FinderView = UIDefaultFinderView.Create(m_Content, "finder", new Rect(m_Content.RectInLCS.x, m_Content.RectInLCS.y + TOGGLE_OFFSET,
                                                                                         UIPlayersList.DEFAULT_WIDTH, 96F),
                                                          m_FriendsList);

                // The toggle fills the 60 x 60 strip above the list at x + 10, starting in the
                // finder's current active state.
                m_FinderView.FinderToggle = UIToggle.Create(m_Content, "finder_toggle", new Rect(m_Content.RectInLCS.x + 10,
                                                                                                 m_Content.RectInLCS.y,
                                                                                                 TOGGLE_OFFSET,
                                                                                                 TOGGLE_OFFSET),
                                                            m_FinderView.IsActiveSelf, string.Empty, UIRender.GetStyle("menu_search_toggle"));
            }

            m_FriendsList.SearchAgainUsingLastQuery();
        }
        else
        {
            // The message is built once; while m_Message is set, later calls with no friends
            // change nothing.
            if (IsNULL(m_Message))
            {
                m_Content.RemoveAllNodes();

                // With an inviter, the message moves down 70 (HD) or 40 px and shrinks by 350 or
                // 260 px to leave room for the "or" label and connect block. Example: content y 0,
                // height 600, HD with inviter gives offset 150 and height 125.
                float msgOffsetY = m_Content.RectInLCS.y + TOGGLE_OFFSET + 20f + (HasInviter ? (AppConfig.IS_HD ? 70f : 40f) : 0);
                float msgHeight = m_Content.RectInLCS.height - TOGGLE_OFFSET - 40f - (HasInviter ? (AppConfig.IS_HD ? 350 : 260) : 0) - 25f;

                UIStyle style = HasInviter ? UIRender.GetStyle("social_friends_title_message") : UIRender.GetStyle("social_friends_title_label");

                m_Message = UIText.Create(m_Content, "message", new Rect(m_Content.RectInLCS.x + 20F, msgOffsetY, m_Content.RectInLCS.width - 40F, msgHeight),
                                          Language.Get("FRIENDS_LIST_EMPTY_MESSAGE").ToUpperInvariant(),
                                          style);

                if (HasInviter)
                {
                    // The "or" label sits 25 px below the message, and the 200 px connect block 40
                    // px below the label, sized from this node's width.
                    msgOffsetY += msgHeight + 25f;

                    UIText.Create(m_Content, "or_label", new Rect(20F, msgOffsetY, m_Content.RectInLCS.width - 40F, 20F), Language.Get("OFFER_OR").ToUpper(), UIRender.GetStyle("social_friends_title_message"));
                    msgOffsetY += 40f;

                    UIGetSocialFriendsNode.Create(m_Content, "group", new Rect(20F, msgOffsetY, RectInLCS.width - 40F, 200F), ForceSocialSearch);
                }
            }
        }
    }

    /// <summary>
    /// Creates the view.
    /// </summary>
    /// <returns>The view.</returns>
    /// <param name="_Group">_Group.</param>
    /// <param name="_ObjectStyle">_Object style.</param>
    /// <param name="_Item">_Item.</param>
    /// <param name="_Index">_Index.</param>
    private UIObjectsListItem CreateView(UINode _Group, string _ObjectStyle, object _Item, int _Index)
    {
        // Maps each item kind to a row: 96 px for players, social friends and the login button,
        // and 40 px for the separator. Any other item, such as NOT_FOUND, gets null.
        if (_Item is PlayerInfo)
        {
            return UIPlayersListItem.Create(_Group, "player", new Rect(0F, 0F, _Group.RectInLCS.width, 96F),
                                            _Item as PlayerInfo, _ObjectStyle, PlayerInfo.PropertyFlag.Nick |
                                            PlayerInfo.PropertyFlag.Amount | PlayerInfo.PropertyFlag.Status);
        }
        else if (_Item is SocialFriend)
        {
            return UISocialFriendItem.Create(_Group, "friend", new Rect(0F, 0F, _Group.RectInLCS.width, 96F), 
                                             _Item as SocialFriend, SocialManager.Instance as FriendListProviderSocialManager, _ObjectStyle);
        }
        else if (_Item.ToString() == SOCIAL_FRIENDS_BLOCK)
        {
            // The separator title is formatted with the social network's name in upper case.
            return UIObjectsListItemSeparator.Create(_Group, "separator", new Rect(0F, 0F, _Group.RectInLCS.width, 40F), 
                                                     Utility.StringFormat(Language.Get("SOCIAL_FRIEND_LIST"), new object[]{SocialManager.Instance.SocialName.ToUpperInvariant()}));
        }
        else if (_Item.ToString() == LOGIN_SOCIAL_BUTTON)
        {
            return UIGetSocialFriendsItem.Create(_Group, "button", new Rect(0F, 0F, _Group.RectInLCS.width, 96F), _ObjectStyle);
        }

        return null;
    }

    /// <summary>
    /// Finds friends with social.
    /// </summary>
    /// <param name="_Query">_Query.</param>
    /// <param name="_QueryID">_Query I.</param>
    /// <param name="_Response">_Response.</param>
    private void FindFriendsWithSocial(string _Query, int _QueryID, bool _Reset, UIObjectsList.ResponseDelegate _Response)
    {
        // Wraps the game friend search. When it answers, social rows are appended, then a
        // not-found row if the list is still empty, and the result goes to _Response.
        if (IsNULL(this))
        {
            return;
        }

        UIPlayersList.FindFriends(_Query, _QueryID, _Reset, (ArrayList Items, int QueryID, bool Reset) => {
            // HasSocial may clear the cache here if the login or account changed since the fetch.
            if (HasSocial) {
                // The lowered query must start any space-separated word of the lowered name.
                // Example: "an" matches "John Anderson" through "anderson" but not "Joan". An
                // empty query matches every social friend.
                string query = (_Query ?? String.Empty).ToLower();
                IEnumerable<SocialFriend> matches = m_SocialCache.Where(x => x.Name.ToLowerInvariant().Split(' ').Where(y => y.TrimStart().StartsWith(query)).Any());
                // The separator is added only when at least one social friend matches, ahead of
                // the matches.
                if (matches != null && matches.Count() > 0) {
                    Items.Add(SOCIAL_FRIENDS_BLOCK);
                    foreach (SocialFriend item in matches) {
                        Items.Add(item);
                    }
                }
            }
            else if (HasInviter) {
                // The login row is offered only when there is no usable cache but connecting is
                // still possible.
                Items.Add(LOGIN_SOCIAL_BUTTON);
            }

            if (Items.Count == 0) {
                // NOT_FOUND is added only when there are no game friends, social rows or login
                // row.
                Items.Add(NOT_FOUND);
            }

            if (_Response != null) {
                _Response(Items, QueryID, Reset);
            }
        });
    }

    /// <summary>
    /// Forces the social search.
    /// </summary>
    private void ForceSocialSearch()
    {
        // Forces the next fetch even when IncludeSocialFriends would refuse, then runs the normal
        // add path.
        m_ForceSocial = true;
        AddSocialFriends();
    }

    #endregion
}
