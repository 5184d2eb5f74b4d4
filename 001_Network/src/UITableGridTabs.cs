/*
 * Draws a two-tab header above a table grid and rebuilds all of its content whenever the selected
 * tab changes: game tables on the left, friends on the right. Create registers the node as a
 * friends filter on the lobby controller, builds the Game tab with a forced switch and subscribes
 * to friend list updates, and DoDestroy removes that subscription. Tab clicks do not switch tabs
 * here; they call the controller's UpdateShowFriend instead. SwitchDisplayFriend is the entry
 * point the filter interface uses to change the tab. The friends tab is drawn at half opacity
 * while the friend list is empty.
 */
using System;
using System.Linq;
using UnityEngine;

public class UITableGridTabs : UINode, IUIFriendsFilter
{
    enum Tab
    {
        Game,
        Friends
    }

    UIButton m_GameTab;
    UIButton m_FriendTab;
    /// <summary>
    /// Starts as Game, the enum default, which is why Create has to force its first SwitchTab.
    /// </summary>
    Tab      m_CurrentTab;

    UILobbyController m_Controller;

    public static UITableGridTabs Create(UINode _Group, string _ID, Rect _Rect, UILobbyController _Controller)
    {
        UITableGridTabs result = UITools.CreateObject<UITableGridTabs>(_Group, _ID);
        result.Create(_Rect, _Controller);
        return result;
    }

    /// <summary>
    /// Height of the tab strip; the grid starts this far below the top.
    /// </summary>
    float GridOffsetY
    {
        get { return 32f; }
    }

    /// <summary>
    /// Each tab stops this far short of the horizontal middle, leaving an 8-unit gap between them.
    /// </summary>
    float TabOffset
    {
        get { return 4f; }
    }

    /// <summary>
    /// Height of the invisible extra hit area placed directly above each tab; both tab builders
    /// skip that button when this is not positive.
    /// </summary>
    float ButtonVerticalOffset
    {
        get { return 12.0f; }
    }

    Rect TableGridRect
    {
        get { return Rect.MinMaxRect(RectInLCS.xMin, RectInLCS.yMin + GridOffsetY, RectInLCS.xMax, RectInLCS.yMax); }
    }

    /// <summary>
    /// Left half minus the gap: a width of 400 gives x 0..196 and y 0..32. It starts at 0 rather
    /// than RectInLCS.xMin.
    /// </summary>
    Rect LeftTabFrame
    {
        get { return Rect.MinMaxRect(0f, 0f, RectInLCS.width / 2f - TabOffset, GridOffsetY); }
    }

    /// <summary>
    /// Right half: a width of 400 gives x 204..400, ending at RectInLCS.xMax.
    /// </summary>
    Rect RightTabFrame
    {
        get { return Rect.MinMaxRect(RectInLCS.width / 2f + TabOffset, 0f, RectInLCS.xMax, GridOffsetY); }
    }

    /// <summary>
    /// A 12-unit strip lying just above the left tab, at y -12..0, outside the node's own rect.
    /// </summary>
    Rect LeftTabExtraButtonFrame
    {
        get { return Rect.MinMaxRect(LeftTabFrame.xMin, LeftTabFrame.yMin - ButtonVerticalOffset, LeftTabFrame.xMax, LeftTabFrame.yMin); }
    }

    Rect RightTabExtraButtonFrame
    {
        get { return Rect.MinMaxRect(RightTabFrame.xMin, RightTabFrame.yMin - ButtonVerticalOffset, RightTabFrame.xMax, RightTabFrame.yMin); }
    }

    /// <summary>
    /// Full opacity when the friend list has at least one entry and half opacity otherwise; it is
    /// reapplied on every friend list update.
    /// </summary>
    Color FriendTabColor
    {
        get { return FriendManager.instance.Friends.Any() ? new Color(1f, 1f, 1f, 1f) : new Color(1f, 1f, 1f, 0.5f); }
    }

    public void Create(Rect _Rect, UILobbyController _Controller)
    {
        Create(_Rect);

        m_Controller = _Controller;
        m_Controller.TableFilters.Add(this);

        // Forced because m_CurrentTab already equals Game, so an unforced call would return early
        // and build nothing.
        SwitchTab(Tab.Game, true);
        FriendManager.OnUpdateList += UpdateFriendList;
    }

    protected override void DoDestroy()
    {
        base.DoDestroy();

        // The event is static, so without this it would keep calling into a destroyed node.
        FriendManager.OnUpdateList -= UpdateFriendList;
    }

    public void DisplayFriends(PlayerInfo[] _Friends, PlayerInfo _SelectedFriend)
    {
    }

    /// <summary>
    /// Maps true to the Friends tab and false to the Game tab; nothing happens when that tab is
    /// already shown.
    /// </summary>
    public void SwitchDisplayFriend(bool _Value, bool _UpdateCategory)
    {
        SwitchTab(_Value ? Tab.Friends : Tab.Game);
    }

    void UpdateFriendList()
    {
        // The tab button is recreated on each switch, so the reference is checked before
        // recolouring.
        if (this.IsNotNULL(m_FriendTab))
            m_FriendTab.Color = FriendTabColor;
    }

    /// <summary>
    /// Every child is removed and rebuilt, so the tab buttons, backgrounds and grid are all new
    /// objects after each switch.
    /// </summary>
    void SwitchTab(Tab _Tab, bool _Forced = false)
    {
        if (_Tab == m_CurrentTab && !_Forced) return;
        m_CurrentTab = _Tab;

        RemoveAllNodes();

        // The selected tab's nodes are created after the grid and the other tab's nodes before it,
        // so the selected tab is always added last.
        if (m_CurrentTab == Tab.Game)
        {
            CreateFriendTab();
            UITableGrid.Create(this, "table_grid_game", TableGridRect, m_Controller);
            CreateGameTab();
        }
        else
        {
            CreateGameTab();
            UICommonTableGrid.Create(this, "table_grid_friends", TableGridRect, m_Controller);
            CreateFriendTab();
        }

        // Set only after both tabs exist, because each builder replaces m_GameTab or m_FriendTab.
        m_GameTab.State   = _Tab == Tab.Game ? UIStyleStateType.Active : UIStyleStateType.Normal;
        m_FriendTab.State = _Tab != Tab.Game ? UIStyleStateType.Active : UIStyleStateType.Normal;
    }

    void CreateGameTab()
    {
        // Extends the backgrounds 2 units downward: a tab at y 0..32 gets a background at y 0..34,
        // overlapping the top of the grid.
        RectOffset padding = new RectOffset(0, 0, 0, 2);
        UIImage.Create(this,   "tab_common_background", padding.Add(LeftTabFrame), m_CurrentTab == Tab.Game ? UIRender.GetStyle("table_grid_header_bg_main_hd") : UIRender.GetStyle("table_grid_header_bg_dark_hd"));
        UIImage.Create(this,   "tab_common_pattern", padding.Add(LeftTabFrame), UIRender.GetStyle("table_grid_header_bg_pattern_hd"));

        // Both the tab and its extra hit area ask the controller to leave friend mode rather than
        // calling SwitchTab directly.
        Action onAction = () => {
            m_Controller.UpdateShowFriend(false, true, true);
        };

        if (ButtonVerticalOffset > 0)
            UIButton.Create(this,  "tab_game_extra_button", LeftTabExtraButtonFrame, string.Empty, null, onAction);

        UIStyle leftFrameStyle = UIRender.GetStyle("table_grid_tab_left");
        // The frame is built inside the resizable node's callback, so it is sized from that node's
        // rect plus the style's padding.
        UIResizableNode.Create(this, "ResizableNode", LeftTabFrame, node => { UIFrame.Create(node, "tab_game_frame",   leftFrameStyle.AddPaddingToRect(node.RectInLCS, UIStyleStateType.Normal),  leftFrameStyle); });
    
        // The label style follows the current tab; SwitchTab later gives this button its Active or
        // Normal state.
        m_GameTab   = UIButton.Create(this,   "tab_game",   LeftTabFrame,     Language.Get("TABLE_GRID_TAB_MAIN"),    m_CurrentTab == Tab.Game ? UIRender.GetStyle("table_grid_tab_label_selected") : UIRender.GetStyle("table_grid_tab_label_unselected"), onAction, UIButtonHoverModificator.DarkeningEffect);
    }

    void CreateFriendTab()
    {
        RectOffset padding = new RectOffset(0, 0, 0, 2);
        // This mirrors the game tab's choice: the dark background while the game tab is selected,
        // the main one otherwise.
        UIImage.Create(this,   "tab_common_background", padding.Add(RightTabFrame), m_CurrentTab == Tab.Game ? UIRender.GetStyle("table_grid_header_bg_dark_hd") : UIRender.GetStyle("table_grid_header_bg_main_hd"));
        UIImage.Create(this,   "tab_common_pattern", padding.Add(RightTabFrame), UIRender.GetStyle("table_grid_header_bg_pattern_hd"));
    
        Action onAction = () => {
            // Same as the game tab's action but passes true, asking the controller to show
            // friends.
            m_Controller.UpdateShowFriend(true, true, true);   
        };

        if (ButtonVerticalOffset > 0)
            UIButton.Create(this,  "tab_game_extra_button", RightTabExtraButtonFrame, string.Empty, null, onAction);

        UIStyle rightFrameStyle = UIRender.GetStyle("table_grid_tab_right");
        UIResizableNode.Create(this, "ResizableNode", RightTabFrame, node => { UIFrame.Create(node, "tab_common_frame", rightFrameStyle.AddPaddingToRect(node.RectInLCS, UIStyleStateType.Normal), rightFrameStyle); });
        
        m_FriendTab = UIButton.Create(this,   "tab_common", RightTabFrame,    Language.Get("TABLE_GRID_TAB_FRIENDS"), m_CurrentTab == Tab.Game ? UIRender.GetStyle("table_grid_tab_label_unselected") : UIRender.GetStyle("table_grid_tab_label_selected"), onAction, UIButtonHoverModificator.DarkeningEffect);
        // Applied at creation as well, since UpdateFriendList only runs on later list changes.
        m_FriendTab.Color = FriendTabColor;
    }
}
