/*
 * Shows a user search panel: a search field on top and a framed content area below. The area shows
 * either an empty screen with the user's own ID and an optional invite button, a loader, a result
 * list with the selected user's profile, or a not-found message. Committed text drives it: empty
 * text shows the empty screen, and other text rebuilds the list and starts a manual search. The
 * list's OnStartRequest callback then switches between the loader and the list or not-found
 * message. The empty and not-found screens and the loader are kept and switched on or off, while
 * the list and profile view are removed and recreated.
 */
using UnityEngine;
using System;
using TarjetasV2;

public class UIFriendsSearch : UINode
{

    #region Inner nodes

    /// <summary>
    /// The loader.
    /// </summary>
    private UILoader m_Loader;

    /// <summary>
    /// The not found.
    /// </summary>
    private UINode m_NotFound;

    /// <summary>
    /// The users list.
    /// </summary>
    private UIPlayersList m_UsersList;

    /// <summary>
    /// The profile view.
    /// </summary>
    private UIDraggable m_ProfileView;

    /// <summary>
    /// The empty screen.
    /// </summary>
    private UINode m_EmptyScreen;

    /// <summary>
    /// The search field.
    /// </summary>
    private UITextField m_SearchField;

    /// <summary>
    /// The content.
    /// </summary>
    private UINode m_Content;

    /// <summary>
    /// The invite button action.
    /// </summary>
    private Action m_InviteCallback;

    /// <summary>
    /// The last text handled by OnCommitChanges. A repeat of it is skipped only while a list
    /// exists.
    /// </summary>
    private string m_LastQuery;

    /// <summary>
    /// The profile info.
    /// </summary>
    private UIPlayerProfileFull m_ProfileInfo;

    #endregion

    #region Statics

    /// <summary>
    /// Create the specified _Group, _ID, _Rect and _TargetPlayerInfo.
    /// </summary>
    /// <param name="_Group">_Group.</param>
    /// <param name="_ID">_ID.</param>
    /// <param name="_Rect">_Rect.</param>
    /// <param name="_TargetPlayerInfo">_Target player info.</param>
    /// <param name="_InviteButtonCallback">_Invite button action.</param>
    public static UIFriendsSearch Create(UINode _Group, string _ID, Rect _Rect, PlayerInfo _TargetPlayerInfo, Action _InviteButtonCallback)
    {
        // Creates the node first, then the instance Create builds the field, frame and first
        // screen.
        UIFriendsSearch newFriendsSearch = CreateObject<UIFriendsSearch>(_Group, _ID);
        newFriendsSearch.Create(_Rect, _TargetPlayerInfo, _InviteButtonCallback);
        return newFriendsSearch;
    }

    #endregion


    #region Overrides

    /// <summary>
    /// Raises the enable event.
    /// </summary>
    protected override void DoEnable()
    {
        base.DoEnable();
        // Each time the panel is shown, the field starts empty.
        if (IsNotNULL(m_SearchField)) {
            m_SearchField.Text = string.Empty;
        }
    }

    /// <summary>
    /// Raises the disable event.
    /// </summary>
    protected override void DoDisable()
    {
        base.DoDisable();

        // The list is dropped on disable; since the repeat check also needs a list, the same query
        // searches again later.
        if (IsNotNULL(m_UsersList))
        {
            m_UsersList.Remove();
        }
    }

    #endregion


    #region Methods

    /// <summary>
    /// Create the specified _Rect, _TargetPlayerInfo and _InviteButtonCallback.
    /// </summary>
    /// <param name="_Rect">_Rect.</param>
    /// <param name="_TargetPlayerInfo">_Target player info.</param>
    /// <param name="_InviteButtonCallback">_Invite button action.</param>
    public void Create(Rect _Rect, PlayerInfo _TargetPlayerInfo, Action _InviteButtonCallback)
    {
        Create(_Rect);

        m_InviteCallback = _InviteButtonCallback;

        m_SearchField = UITextField.Create(this, "search", new Rect(RectInLCS.x, RectInLCS.y, RectInLCS.width, 50),
                                           string.Empty,
                                           Language.Get("GENERAL_SEARCH_HELP"),
                                           UIRender.GetStyle("menu_friends_search_field"), 100);
        

        // Empty text shows the help screen; any other new text starts a server search.
        m_SearchField.OnCommitChanges = (_Text) =>
        {
            // The field commits while typing and again on Return: a query whose list is up is not asked again.
            if (_Text == m_LastQuery && IsNotNULL(m_UsersList))
            {
                return;
            }
            // Stored before dispatch, so the check above compares against the latest commit.
            m_LastQuery = _Text;
            if (string.IsNullOrEmpty(_Text))
            {
                CreateEmptyScreen();
            }

            else
            {
                CreateRequestResult(_Text);
            }

        };

        // The content frame starts 62 px below the top, leaving room for the 50 px field, and ends
        // 53 px above the bottom. Clipping cuts the list and profile at its edges.
        UIUtils.CreateInnerFrame(this, new Rect(RectInLCS.x,
                                                RectInLCS.y + 62,
                                                RectInLCS.width,
                                                RectInLCS.height - 62 - 53),
                                 _Area =>
            {
                m_Content = Create(this, "area", _Area);
                m_Content.EnableAttribute(UIAttributeClipping.ID);
            });

        if (_TargetPlayerInfo != null)
        {
            // Prefills the field with the target player's ID in its converted display form.
            m_SearchField.Text = Utility.GetConvertedUserID(_TargetPlayerInfo.ID.ToString()); 
        }

        else
        {
            // With no target, the help screen is shown at once.
            CreateEmptyScreen();
        }
    }

    /// <summary>
    /// Return result for request from server.
    /// </summary>
    /// <param name="_Request">Request user search</param>
    private void CreateRequestResult(string _Request)
    {
        // Hides every other screen and removes the old list and profile before a new list is built
        // for this request.
        if (IsNotNULL(m_Loader))
        {
            m_Loader.gameObject.SetActive(false);
        }

        if (IsNotNULL(m_EmptyScreen))
        {
            m_EmptyScreen.gameObject.SetActive(false);
        }

        if (IsNotNULL(m_NotFound))
        {
            m_NotFound.gameObject.SetActive(false);
        }

        if (IsNotNULL(m_UsersList))
        {
            m_UsersList.Remove();
        }

        if (IsNotNULL(m_ProfileView))
        {
            m_ProfileView.Remove();
        }

        m_UsersList = UIPlayersList.Create(m_Content, "list", new Rect(m_Content.RectInLCS.x, m_Content.RectInLCS.y,
                                                                        UIPlayersList.DEFAULT_WIDTH,
                                                                        m_Content.RectInLCS.height),
                                           UIPlayersList.FindUsers, UIPlayersList.CreateView,
                                           new UIObjectsList.SingleSelector(true, OnSelectUser));

        // Set before SearchManual so the start of the request can already show the loader.
        m_UsersList.OnStartRequest = OnStartRequest;
        m_UsersList.SearchManual(_Request);
    }


    /// <summary>
    /// Called when Friend is select
    /// </summary>
    /// <param name="_Player">Select player.</param>
    private void OnSelectUser(object _Player)
    {
        if (_Player is PlayerInfo)
        {
            PlayerInfo player = _Player as PlayerInfo;
            // The user's own row is replaced with the local account info, so their own profile
            // comes from account data.
            if (player.ID == Account.instance.Info.ID)
            {
                player = Account.instance.Info;
            }

            // The view is rebuilt only when a different user ID is selected.
            if (IsNULL(m_ProfileInfo) || m_ProfileInfo.Player.ID != player.ID)
            {
                if (IsNotNULL(m_ProfileView))
                {
                    m_ProfileView.Remove();
                }

                // Same layout as the friends list profile: 309 px from the content's left, width
                // minus 339 px.
                m_ProfileView = UIDraggable.Create(m_Content, "profile", new Rect(m_Content.RectInLCS.x + 284F + 25,   // small offset 
                                                                                   m_Content.RectInLCS.y,
                                                                                   m_Content.RectInLCS.width - 294F - 45,    // big offset for scroll. To not see scroll behind of short info about friend.
                                                                                   m_Content.RectInLCS.height),
                                                   new Vector2(0F, 1F), false);

				m_ProfileInfo = UIPlayerProfileFull.Create(m_ProfileView, "view", m_ProfileView.RectInLCS, player);
                m_ProfileView.Movable = m_ProfileInfo;

                UIScrollView.Create(m_Content, "scroll_view", m_ProfileView.Rect, m_ProfileView, new Vector2(30, 0), UIScrollView.Oreintation.Vertical);
            }
        }
    }


    /// <summary>
    /// Raises the request event.
    /// </summary>
    /// <param name="_Start">If set to <c>true</c> start.</param>
    private void OnStartRequest(bool _Start)
    {
        // The request callback can arrive after the list was removed by another screen change.
        if (IsNULL(m_UsersList))
        {
            return;
        }

        if (_Start)
        {
            // The list is hidden while loading; the loader is created once at full content size
            // and reused.
            m_UsersList.gameObject.SetActive(false);

            if (IsNULL(m_Loader))
            {
                m_Loader = UILoader.Create(m_Content, "loader", m_Content.RectInLCS, string.Empty);
            }

            else
            {
                m_Loader.gameObject.SetActive(true);
            }
        }
        else
        {

            if (IsNotNULL(m_Loader))
            {
                m_Loader.gameObject.SetActive(false);
            }
            // An empty result shows the not-found screen, which removes this list.
            if (m_UsersList.Items == null || m_UsersList.Items.Count == 0)
            {
                CreateNotFoundScreen();
            }

            else
            {
                m_UsersList.gameObject.SetActive(true);
            }

        }
    }

    /// <summary>
    /// Creates the not found screen.
    /// </summary>
    private void CreateNotFoundScreen()
    {
        // Switches to the not-found message, removing the list and profile. The message is created
        // once at full content size, then only re-shown.
        if (IsNotNULL(m_Loader))
        {
            m_Loader.gameObject.SetActive(false);
        }

        if (IsNotNULL(m_UsersList))
        {
            m_UsersList.Remove();
        }

        if (IsNotNULL(m_ProfileView))
        {
            m_ProfileView.Remove();
        }

        if (IsNotNULL(m_EmptyScreen))
        {
            m_EmptyScreen.gameObject.SetActive(false);
        }

        if (IsNULL(m_NotFound))
        {
            m_NotFound = UIText.Create(m_Content, "message", m_Content.RectInLCS,
                                       Language.Get("FRIENDS_DIALOG_SEARCH_NOBODY_FOUND"),
                                       UIRender.GetStyle("dialog_message_centered"));
        }

        else
        {
            m_NotFound.gameObject.SetActive(true);
        }

    }

    /// <summary>
    /// Creates the empty screen.
    /// </summary>
    private void CreateEmptyScreen()
    {
        if (IsNotNULL(m_Loader))
        {
            m_Loader.gameObject.SetActive(false);
        }

        if (IsNotNULL(m_UsersList))
        {
            m_UsersList.Remove();
        }

        if (IsNotNULL(m_ProfileView))
        {
            m_ProfileView.Remove();
        }

        if (IsNotNULL(m_NotFound))
        {
            m_NotFound.gameObject.SetActive(false);
        }

        if (IsNULL(m_EmptyScreen))
        {
            // Built once and later only re-shown. The help text fills the top 70% of the height,
            // centered in the middle 70% of the width.
            m_EmptyScreen = Create(m_Content, "emprt_screen", m_Content.RectInLCS);


            float msgHeight = 0.7f * m_EmptyScreen.RectInLCS.height;

            UIText.Create(m_EmptyScreen, "message", new Rect(0.15f * m_EmptyScreen.RectInLCS.width, 0,
                                                             0.7f * m_EmptyScreen.RectInLCS.width,
                                                             msgHeight),
                          Language.Get("FRIENDS_DIALOG_SEARCH_HELP"),
                          UIRender.GetStyle("dialog_message_centered"));
            Rect rect;

            // With invite support the 80 px ID row takes 40% of the width, right-aligned next to
            // the button; otherwise it takes 80% centered.
            if (InviteManager.IsSupport)
            {
                rect = new Rect(0.1f * m_EmptyScreen.RectInLCS.width, msgHeight,
                                                             0.4f * m_EmptyScreen.RectInLCS.width, 80);
            }
            else
            {
                rect = new Rect(0.1f * m_EmptyScreen.RectInLCS.width, msgHeight,
                                                             0.8f * m_EmptyScreen.RectInLCS.width, 80);
            }
            UIStyle style = new UIStyle(UIRender.GetStyle("dialog_title"));
            style.Alignment = InviteManager.IsSupport ? TextAnchor.MiddleRight : TextAnchor.MiddleCenter;
            UIText.Create(m_EmptyScreen, "id", rect,
                          Utility.StringFormat(Language.Get("FRIENDS_DIALOG_SEARCH_ID"),new object[]{Utility.GetConvertedUserID(Account.instance.ID.ToString())}),
                          style);

            if (InviteManager.IsSupport)
            {
                // Button sits right of the ID row: x = rect.x + 0.4w + 22, y = rect.y + 20, width
                // 0.3w − 24, height 35. Example: w = 1000 gives x 522, width 276.
                UIButton.Create(m_EmptyScreen, "invite", new Rect(rect.x + 0.4f * m_EmptyScreen.RectInLCS.width + 7f + 15, rect.y + 7f + 13,
                                                                  0.3f * m_EmptyScreen.RectInLCS.width + 30f - 24f - 30f,
                                                                  rect.height - 24f + 10f - 31f),
                                true, false, false,
                                Language.Get("SEND_ID_BUTTON"),
                                UIRender.GetStyle("dialog_button_neutral"),
                                () =>
                                {
                                    // The invite callback is optional; without one the button does
                                    // nothing.
                                    if (m_InviteCallback != null)
                                    {
                                        m_InviteCallback();
                                    }

                                }, UIButtonHoverModificator.AppearingEffect);
            }
        }

        else
        {
            m_EmptyScreen.gameObject.SetActive(true);
        }
    }

    #endregion
}
