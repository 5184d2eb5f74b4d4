/*
 * Shows lobby tables as a horizontally dragged row of game-specific table views, with a
 * private-table view placed beyond each end of the row. Create scales the standard table size to
 * fit, preloads hidden views and wires up the drag events. CreateTables matches incoming TableInfo
 * entries to existing views, creates views for the rest, hides views from other requests, lays out
 * the row and recentres it. Dragging turns off every table's controls, each drag update keeps the
 * private views attached to the row's ends, and when a drag ends only the target table gets
 * controls and is selected on the controller.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UITableList : UITableCollection
{
    /// <summary>
    /// Number of hidden table views built in Create before any tables arrive.
    /// </summary>
    const int NUM_PRELOAD_TABLES = 20;

    UIText m_Message;
    UINode m_Loader;

    UIBasePrivateView m_LeftPrivateTable;
    UIBasePrivateView m_RightPrivateTable;

    public static UITableList Create(UINode _Group, string _ID, Rect _Rect, UILobbyController _Controller, float _TableWidth = 0, float _TableHeight = 0, float _TableMargin = 0)
    {
        // Non-positive sizes fall back to the standard table size.
        if (_TableWidth <= 0)
            _TableWidth = UIBaseTableView.STANDARD_WIDTH;

        if (_TableHeight <= 0)
            _TableHeight = UIBaseTableView.STANDARD_HEIGHT;

        if (_Controller == null)
        {
            Print.LogError("Can't create UITableList without controller!");
            return null;
        }

        UITableList result = UITools.CreateObject<UITableList>(_Group, _ID);
        // Registered with the controller before Create runs; nothing is registered when the
        // controller is missing.
        _Controller.TableCollections.Add(result);
        _Controller.TableDisplays.Add(result);
        result.Create(_Rect, _Controller, _TableWidth, _TableHeight, _TableMargin);
        return result;
    }

    internal UIBaseTableView CurrentTable
    {
        // Null while the row is hidden, for example while the no-tables message is showing, even
        // if a drag target exists.
        get { return this.IsNotNULL(TablesView) && TablesView.gameObject.activeSelf ? TablesView.Target as UIBaseTableView : null; }
    }

    public override bool ShowFriends
    {
        // Backed by Controller.Settings rather than by a field.
        get { return Controller.Settings.ShowFriends; }
        set { Controller.Settings.ShowFriends = value; }
    }

    float TableScale  { get; set; }
    Rect  TableRect   { get; set; }
    float TableMargin { get; set; }

    public override void CreateLoader()
    {
        // The loader replaces both the row and the message until CreateTables hides it.
        TablesView.gameObject.SetActive(false);
        m_Message .gameObject.SetActive(false);
        m_Loader  .gameObject.SetActive(true);
    }

    protected override void RemoveLoader()
    {
        m_Loader.gameObject.SetActive(false);
    }

    protected override void CreateTables(List<TableInfo> _Tables)
    {
        //  Deactivate loader
        m_Loader.gameObject.SetActive(false);

        //  Detect if target is visible
        bool was_active = TablesView.gameObject.activeSelf;

        //  Detect what to show
        bool show_tables  = _Tables != null && _Tables.Count > 0;
        // The message appears only in friend mode with no tables; otherwise the row stays visible
        // even when it is empty.
        bool show_message = !show_tables && ShowFriends;

        //  Arrange visibility of ui nodes
        TablesView.gameObject.SetActive(!show_message);
        m_Message .gameObject.SetActive( show_message);

        //  Select corrent message
        m_Message.Text = Language.Get(Controller.SelectedPlayer == null ? "LOBBY_NO_FRIEND_TABLES" : "LOBBY_FRIEND_NOT_PLAY");

        //  If tables available
        if (show_tables == true)
        {
            // Collects tables that have no exact-match view, so a second pass can handle them
            // after every exact match has claimed its view.
            List<TableInfo> tables = new List<TableInfo>();

            //  Iterate over tables and try to find acceptable tables (TableInfo not changed)
            foreach(TableInfo table in _Tables)
            {
                // First pass, with the ID check on; a matching view gets the current RequestID,
                // which keeps it visible below.
                UIBaseTableView table_view = GetTableView(RequestID, table, true);

                if (this.IsNotNULL(table_view))
                {
                    table_view.RequestID = RequestID;
                    table_view.TableInfo = table;
                }
                else
                    tables.Add(table);
            }

            //  Iterate over cooked tables and try to find anybody, who match by ID
            foreach (TableInfo table in tables)
            {
                // Second pass: a view is matched by ID, otherwise a fresh one is created. If the
                // game type is unknown, CreateTableView returns null and the table is skipped.
                UIBaseTableView table_view = GetTableView(RequestID, table, false);

                if (this.IsNULL(table_view))
                    table_view = CreateTableView(table);

                if (this.IsNULL(table_view))
                    continue;

                table_view.RequestID = RequestID;
                table_view.TableInfo = table;
            }
        }

        // Taken after both passes, so it includes views created just now as well as preloaded and
        // older ones.
        List<UIBaseTableView> views = TablesView.Movable.GetChilds().OfType<UIBaseTableView>().ToList();

        //  Deactivate all tables, which not match by RequestID
        foreach (UIBaseTableView view in views)
        {
            // Any view not claimed in this call keeps an older RequestID and is hidden, such as a
            // table missing from the latest result.
            if (this.IsNotNULL(view))
                view.gameObject.SetActive(view.RequestID == RequestID);
        }

        float offs_x = 0.0f;

        //  Arrange table list
        if (show_tables == true)
        {
            foreach (TableInfo info in _Tables)
            {
                if (info == null)
                    continue;

                // Positions follow the order of _Tables, not the order of the child nodes.
                UINode view = views.Find(t => this.IsNotNULL(t) && t.TableInfo != null && t.TableInfo.ID == info.ID);

                if (this.IsNotNULL(view))
                {
                    // Each view gets a margin on both sides: with a margin of 10 and a width of
                    // 200, the first view sits at x 10, the second at x 230, and offs_x ends at
                    // 440.
                    view.Rect = new Rect(offs_x + TableMargin, view.Rect.y, view.Rect.width, view.Rect.height);
                    offs_x += view.Rect.width + 2 * TableMargin;
                }
            }
        }

        foreach (UIBaseTableView view in views)
            view.UpdateScale(true);

        // The draggable content is exactly as wide as the laid-out row. It is zero when no table
        // is placed, and UpdatePrivateTableOffsets checks for that.
        TablesView.Movable.RectInLCS = new Rect(0, 0, offs_x, TableRect.height);
        // Dragging is locked when there are no tables or only one.
        TablesView.Lock = !show_tables || !(_Tables.Count > 1);

        // A row that was already visible is recentred only when the user is not pressing it. A row
        // that was hidden is centred on the view for the first table in the new result.
        if (was_active)
        {
            if (views.Count > 0 && !TablesView.Pressed)
            {
                TablesView.Recenter(false);
                UpdateTarget();    
            }
        }
        else
        {
            foreach (UIBaseTableView view in views)
            {
                if (this.IsNotNULL(view) && view.gameObject.activeSelf && view.TableInfo.ID == _Tables[0].ID)
                {
                    TablesView.Recenter(view);
                    UpdateTarget();
                    break;
                }
            }
        }

        // Visibility is reset here before UpdatePrivateTableOffsets, which may hide the left view
        // again.
        if (this.IsNotNULL(m_LeftPrivateTable))
            m_LeftPrivateTable.gameObject.SetActive(Controller.ShowCreatePrivateTables);

        if (this.IsNotNULL(m_RightPrivateTable))
            m_RightPrivateTable.gameObject.SetActive(Controller.ShowCreatePrivateTables);

        UpdatePrivateTableOffsets();
    }

    void OnTableMoveFinished(bool _Instant)
    {
        UpdateTarget();
    }

    void OnTableMoveUpdate(bool _Instant)
    {
        UpdatePrivateTableOffsets();
    }

    void OnTableMoveBegan(bool _Instant)
    {
        foreach (UIBaseTableView view in TablesView.Movable.GetChilds())
        {
            if(this.IsNotNULL(view))
                view.EnableCtrls(false);
        }
    }

    /// <summary>
    /// Sets the scale, rect and margin that CreateTableView and the layout read, so it has to run
    /// before any table view is built.
    /// </summary>
    void Create(Rect _Rect, UILobbyController _Controller, float _TableWidth, float _TableHeight, float _TableMargin)
    {
        Create(_Rect, _Controller);

        float scaleW   = _TableWidth / UIBaseTableView.STANDARD_WIDTH;
        float scaleH   = _TableHeight / UIBaseTableView.STANDARD_HEIGHT;

        // The smaller ratio keeps the standard aspect ratio: half the standard width with the full
        // standard height gives a scale of 0.5.
        TableScale     = Mathf.Min(scaleW, scaleH);
        // Centres the table vertically: at scale 0.5 with _TableHeight equal to the standard
        // height, the table is half the standard height tall and starts a quarter of that height
        // down.
        TableRect      = new Rect(0, (_TableHeight - UIBaseTableView.STANDARD_HEIGHT * TableScale) * 0.5f, UIBaseTableView.STANDARD_WIDTH * TableScale, UIBaseTableView.STANDARD_HEIGHT * TableScale);
        TableMargin    = _TableMargin;

        // Copies the controller's flag into the settings that back the ShowFriends property.
        ShowFriends    = Controller.ShowFriends;

        // The draggable moves horizontally only; the three handlers keep controls, private views
        // and the selection in step with the drag.
        TablesView = UIDraggable.Create(this, "table_view", RectInLCS, new Vector2(1, 0));
        TablesView.OnFinish += OnTableMoveFinished;
        TablesView.OnUpdate += OnTableMoveUpdate;
        TablesView.OnBegin += OnTableMoveBegan;

        float startTime = Time.realtimeSinceStartup;

        for (int i = 0; i < NUM_PRELOAD_TABLES; ++i)
        {
            // Uses the app's game ID and the account's VIP skin flag, so CreateTableView picks the
            // view type for that game.
            UIBaseTableView table = CreateTableView(new TableInfo
            {
                GameID = AppConfig.GAME_ID,
                IsVip  = Account.instance.EnableVipSkin
            });

            if (this.IsNotNULL(table))
                table.gameObject.SetActive(false);
        }

        Print.Log("Prepare lobby: " + (Time.realtimeSinceStartup - startTime) + " sec");

        // Two private views, one for each end of the row, both created on the draggable by the
        // controller.
        m_LeftPrivateTable  = Controller.CreatePrivateTableView(TablesView);
        m_RightPrivateTable = Controller.CreatePrivateTableView(TablesView);

        m_Loader  = UILoader.Create(this, "loader",   RectInLCS, Language.Get("LOBBY_SEARCH_TABLES"));
        m_Message = UIText.Create(this, "message", RectInLCS, Language.Get("LOBBY_NO_FRIEND_TABLES"), UIRender.GetStyle("menu_message_label"));
    }

    /// <summary>
    /// Only active views are changed: the view equal to the drag target gets controls and the rest
    /// lose them.
    /// </summary>
    void UpdateTarget()
    {
        if (this.IsNULL(TablesView.Target))
            return;

        UIBaseTableView target = TablesView.Target as UIBaseTableView;

        foreach (UIBaseTableView view in TablesView.Movable.GetChilds())
        {
            if (view.IsActiveSelf)
                view.EnableCtrls(view.IsEqual(target));
        }

        // The controller selects a table only when the target is a table view.
        if (this.IsNotNULL(target))
            Controller.SelectTable(target.TableInfo);
    }

    /// <summary>
    /// A linked view sits a fixed distance from the row edge: a margin of 10, a table width of 200
    /// and a view width of 100 give 160. Otherwise it goes halfway into the space beside a centred
    /// table: a width of 800 gives 290, or 240 in HD with a 100-wide view.
    /// </summary>
    float GetShiftForPrivateTable(UIBasePrivateView _View)
    {
        if (_View.LinkToList)
            return TableMargin + (TableRect.width + _View.RectInLCS.width) * 0.5f;

        float place = (RectInLCS.width - (TableRect.width + TableMargin * 2)) * 0.5f;

        if (AppConfig.IS_HD)
            place -= 0.5f * _View.RectInLCS.width;

        return place;
    }

    void UpdatePrivateTableOffsets()
    {
        // A non-zero row width means tables are laid out, so the private views sit off both ends
        // and move with the row.
        if (!Mathf.Approximately(TablesView.Movable.Rect.xMax, TablesView.Movable.Rect.xMin))
        {
            // The left view's left edge sits shift units before the row start, and the right
            // view's right edge sits shift units past the row end; both are centred vertically.
            if (this.IsNotNULL(m_LeftPrivateTable))
                m_LeftPrivateTable.Rect = new Rect(TablesView.Movable.Rect.xMin - GetShiftForPrivateTable(m_LeftPrivateTable) , (TablesView.RectInLCS.height - m_LeftPrivateTable .Rect.height) * 0.5f, m_LeftPrivateTable .Rect.width, m_LeftPrivateTable .Rect.height);
             
            if (this.IsNotNULL(m_RightPrivateTable))
                m_RightPrivateTable.Rect = new Rect(TablesView.Movable.Rect.xMax + GetShiftForPrivateTable(m_RightPrivateTable) - m_RightPrivateTable.RectInLCS.width, (TablesView.RectInLCS.height - m_RightPrivateTable .Rect.height) * 0.5f, m_RightPrivateTable.Rect.width, m_RightPrivateTable.Rect.height);
        }
        else
        {
            // With an empty row only one private view is shown: the left one is hidden when both
            // exist, and the right one, or the left one if it is alone, is centred in the
            // draggable.
            if(this.IsNotNULL(m_LeftPrivateTable) && this.IsNotNULL(m_RightPrivateTable))
                m_LeftPrivateTable.gameObject.SetActive(false);

            if (this.IsNotNULL(m_LeftPrivateTable) || this.IsNotNULL(m_RightPrivateTable))
            {
                Rect table_rect;
                if (this.IsNotNULL(m_RightPrivateTable))
                    table_rect = m_RightPrivateTable.Rect;
                else
                    table_rect = m_LeftPrivateTable.Rect;

                table_rect = new Rect(TablesView.RectInLCS.center.x - table_rect.width / 2f, (TablesView.RectInLCS.height - table_rect.height) / 2f, table_rect.width, table_rect.height);

                if (this.IsNotNULL(m_RightPrivateTable))
                    m_RightPrivateTable.Rect = table_rect;
                else
                    m_LeftPrivateTable.Rect = table_rect;
            }
        }
    }

    /// <summary>
    /// Views start with controls off, and UpdateTarget later turns them on for the target table. An
    /// unknown game ID logs an error and returns null, which callers skip.
    /// </summary>
    UIBaseTableView CreateTableView(TableInfo _Table)
    {
        if (_Table.GameID == GameID.ROULETTE)
        {
            UIBaseTableView table = UIRouletteTableView.Create(TablesView.Movable, "table", TableRect, TableScale, Controller.Settings, TablesView, Controller, _Table);
            table.EnableCtrls(false);
            return table;
        }
        else if (_Table.GameID == GameID.POKER)
        {
            UIBaseTableView table = UIPokerTableView.Create(TablesView.Movable, "table", TableRect, TableScale, Controller.Settings, TablesView, Controller, _Table);
            table.EnableCtrls(false);
            return table;
        }
        else if (_Table.GameID == GameID.BLACKJACK)
        {
            UIBaseTableView table = UIBlackjackTableView.Create(TablesView.Movable, "table", TableRect, TableScale, Controller.Settings, TablesView, Controller, _Table);
            table.EnableCtrls(false);
            return table;
        }
        else
        {
            Print.LogError("Unknown table type: " + _Table.GameID);
            return null;
        }
    }

    /// <summary>
    /// Returns null both when no item is found and when the item found is not a table view.
    /// </summary>
    UIBaseTableView GetTableView(long _RequestID, TableInfo _Table, bool _CheckID)
    {
        UINode node = GetTableItem(_RequestID, _Table, _CheckID);
        return node as UIBaseTableView;
    }
}
