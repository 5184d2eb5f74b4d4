/*
 * Every choice lives in a field, and each change rebuilds all rows from the fields: a property
 * setter stores the value and calls UpdateRows, which clears the rows node and recreates the
 * toggles and arrow buttons, whose callbacks go back through the same setters. Create seeds the
 * fields from the given table before any row exists, then builds the rows once. CreateTable reads
 * those fields and sends the request. Its success callback builds a PokerTableInfo from the
 * returned desk ID and the chosen desk, then joins it through TableManager. Its error callback
 * shows a dialog.
 */
using System;
using System.Collections.Generic;
using Network.Packets;
using UnityEngine;

/// <summary>
/// Private table form: the table is chosen either by stake (min bet) or by difficulty, plus the
/// number of seats and the speed; Create sends CreatePokerTable and then joins the new table.
/// </summary>
public class UICreatePrivateTable : UINode
{
    /// <summary>
    /// Seat counts offered. The seats row maps toggle index to an entry here (index 2 gives 6
    /// seats), and a table's Places becomes the start value only if it is listed here.
    /// </summary>
    public static readonly int[] PLACES = new int[] { 2, 4, 6, 9 };

    const float TITLE_HEIGHT = 40f;
    const float ROW_HEIGHT = 64f;
    const float LABEL_WIDTH = 200f;

    private PokerDeskSelectionType m_SelectionType = PokerDeskSelectionType.MinBet;
    private int m_DeskType;
    private PokerTableDifficulty m_Difficulty = PokerTableDifficulty.Normal;
    private int m_Places = 9;
    private PokerSpeedType m_Speed = PokerSpeedType.NORMAL;
    /// <summary>
    /// Called once the server has answered with the new desk ID, before the table is joined.
    /// </summary>
    private Action m_Success;

    private UINode m_Rows;

    public static UICreatePrivateTable Create(UINode _Group, string _ID, Rect _Rect, TableInfo _Table, Action _Success)
    {
        UICreatePrivateTable result = UITools.CreateObject<UICreatePrivateTable>(_Group, _ID);
        result.Create(_Rect, _Table, _Success);
        return result;
    }

    public PokerDeskSelectionType SelectionType { get { return m_SelectionType; } set { m_SelectionType = value; UpdateRows(); } }
    /// <summary>
    /// Clamped so the arrows stop at the ends instead of wrapping: with 5 desk types, "&lt;" on
    /// index 0 asks for -1 and stays at 0, and "&gt;" on index 4 asks for 5 and stays at 4. With no
    /// desk types the index stays 0.
    /// </summary>
    public int DeskType { get { return m_DeskType; } set { m_DeskType = Mathf.Clamp(value, 0, Mathf.Max(0, DeskTypes.Length - 1)); UpdateRows(); } }
    public PokerTableDifficulty Difficulty { get { return m_Difficulty; } set { m_Difficulty = value; UpdateRows(); } }
    public int Places { get { return m_Places; } set { m_Places = value; UpdateRows(); } }
    public PokerSpeedType Speed { get { return m_Speed; } set { m_Speed = value; UpdateRows(); } }

    private static DeskType[] DeskTypes
    {
        // A null desk list reads as empty, so the Length checks below need no null test.
        get { return Account.instance.PokerDeskTypes ?? new DeskType[0]; }
    }

    private void Create(Rect _Rect, TableInfo _Table, Action _Success)
    {
        Create(_Rect);
        m_Success = _Success;

        // The lobby's current table gives the starting values; else the player's stake category.
        m_DeskType = Mathf.Clamp(Account.instance.GetDeskCategoryID(GameID.POKER), 0, Mathf.Max(0, DeskTypes.Length - 1));
        // The loop keeps the last desk type whose big blind matches the table. If none matches,
        // the account's category from above stays.
        PokerTableInfo poker = _Table as PokerTableInfo;
        if (poker != null)
        {
            for (int i = 0; i < DeskTypes.Length; i++)
                if (DeskTypes[i].BigBlind == poker.BigBlind)
                    m_DeskType = i;
            m_Speed = poker.Speed;
        }
        // Tested on _Table rather than poker, so a table of another kind still gives its seat
        // count.
        if (_Table != null && Array.IndexOf(PLACES, _Table.Places) >= 0)
            m_Places = _Table.Places;
        // With no desk types, stake mode could show no stake, so difficulty is forced. The mode
        // row is then drawn disabled.
        if (DeskTypes.Length == 0)
            m_SelectionType = PokerDeskSelectionType.Difficulty;

        UIText.Create(this, "title", new Rect(RectInLCS.x, RectInLCS.y, RectInLCS.width, TITLE_HEIGHT), Language.Get("TABLE_GRID_NEW_TABLE"), UIRender.GetStyle("dialog_title"));
        m_Rows = UINode.Create(this, "rows", new Rect(RectInLCS.x, RectInLCS.y + TITLE_HEIGHT, RectInLCS.width, ROW_HEIGHT * 5), false);
        UIButton.Create(this, "button_create", new Rect(RectInLCS.center.x - 120f, RectInLCS.yMax - 60f, 240f, 56f), Language.Get("PRIVATE_TABLE_CREATE", true, "Create table"), UIRender.GetStyle("play_sitngo_button"), CreateTable);

        // Runs only after m_Rows exists; before that, UpdateRows returns at once, so setters used
        // early only store their values.
        UpdateRows();
    }

    private void UpdateRows()
    {
        if (m_Rows.IsNULL())
            return;
        // Dropping and recreating every row is what makes the selected toggles and the stake text
        // follow the fields.
        m_Rows.RemoveAllNodes();

        int row = 0;
        CreateRow(row++, "mode", Language.Get("PRIVATE_TABLE_MODE", true, "Choose by"), new string[] {
            Language.Get("PRIVATE_TABLE_BY_STAKE", true, "Stake"), Language.Get("PRIVATE_TABLE_BY_DIFFICULTY", true, "Difficulty") },
            m_SelectionType == PokerDeskSelectionType.Difficulty ? 1 : 0,
            _Index => SelectionType = _Index == 1 ? PokerDeskSelectionType.Difficulty : PokerDeskSelectionType.MinBet, DeskTypes.Length > 0);

        if (m_SelectionType == PokerDeskSelectionType.MinBet)
        {
            // The stakes are stepped through with arrows, since there are many of them.
            Rect rect = RowRect(row++);
            UIText.Create(m_Rows, "stake_label", new Rect(rect.x, rect.y, LABEL_WIDTH, rect.height), Language.Get("PRIVATE_TABLE_STAKE", true, "Blinds"), UIRender.GetStyle("menu_message_label"));
            Rect value = new Rect(rect.x + LABEL_WIDTH, rect.y, rect.width - LABEL_WIDTH, rect.height);
            UIButton.Create(m_Rows, "stake_prev", new Rect(value.x, value.y, 60f, value.height), "<", UIRender.GetStyle("menu_lite_button"), () => DeskType = m_DeskType - 1);
            // m_DeskType is kept in range by the clamps in Create and in the DeskType setter.
            UIText.Create(m_Rows, "stake_value", new Rect(value.x + 60f, value.y, value.width - 120f, value.height), DeskTypes.Length > 0 ? DeskTypes[m_DeskType].BetsString() : string.Empty, UIRender.GetStyle("buyin_value"));
            UIButton.Create(m_Rows, "stake_next", new Rect(value.xMax - 60f, value.y, 60f, value.height), ">", UIRender.GetStyle("menu_lite_button"), () => DeskType = m_DeskType + 1);
        }
        else
        {
            CreateRow(row++, "difficulty", Language.Get("PRIVATE_TABLE_DIFFICULTY", true, "Difficulty"), new string[] {
                Language.Get("PRIVATE_TABLE_DIFFICULTY_EASY", true, "Easy"), Language.Get("PRIVATE_TABLE_DIFFICULTY_NORMAL", true, "Normal"), Language.Get("PRIVATE_TABLE_DIFFICULTY_HARD", true, "Hard") },
                (int)m_Difficulty, _Index => Difficulty = (PokerTableDifficulty)_Index, true);
        }

        string[] places = new string[PLACES.Length];
        for (int i = 0; i < PLACES.Length; i++)
            places[i] = PLACES[i].ToString();
        // If m_Places is not in PLACES, IndexOf gives -1 and no seat toggle is drawn selected.
        CreateRow(row++, "places", Language.Get("PRIVATE_TABLE_PLACES", true, "Seats"), places, Array.IndexOf(PLACES, m_Places), _Index => Places = PLACES[_Index], true);

        CreateRow(row++, "speed", Language.Get("PRIVATE_TABLE_SPEED", true, "Speed"), new string[] {
            Language.Get("POKER_SPEED_NORMAL", true, "normal"), Language.Get("POKER_SPEED_FAST", true, "fast") },
            m_Speed == PokerSpeedType.FAST ? 1 : 0, _Index => Speed = _Index == 1 ? PokerSpeedType.FAST : PokerSpeedType.NORMAL, true);
    }

    private Rect RowRect(int _Row)
    {
        // Rows are inset 20 on each side and drawn 8 shorter than the row step, which leaves a gap
        // between rows.
        return new Rect(m_Rows.RectInLCS.x + 20f, m_Rows.RectInLCS.y + _Row * ROW_HEIGHT, m_Rows.RectInLCS.width - 40f, ROW_HEIGHT - 8f);
    }

    /// <summary>
    /// A labelled row of choice buttons; the chosen one is drawn selected.
    /// </summary>
    private void CreateRow(int _Row, string _ID, string _Label, string[] _Choices, int _Selected, Action<int> _Select, bool _Enabled)
    {
        Rect rect = RowRect(_Row);
        UIText.Create(m_Rows, _ID + "_label", new Rect(rect.x, rect.y, LABEL_WIDTH, rect.height), _Label, UIRender.GetStyle("menu_message_label"));
        // The space right of the label is split evenly between the choices; each toggle is 4
        // narrower, leaving a gap.
        float width = (rect.width - LABEL_WIDTH) / _Choices.Length;
        for (int i = 0; i < _Choices.Length; i++)
        {
            // A copy per iteration, so each handler captures its own index rather than the loop's
            // final value.
            int index = i;
            UIToggle toggle = UIToggle.Create(m_Rows, _ID + "_" + i, new Rect(rect.x + LABEL_WIDTH + i * width, rect.y, width - 4f, rect.height), i == _Selected, _Choices[i], UIRender.GetStyle("menu_lite_button"), _Value =>
            {
                // Pressing the already chosen toggle changes no field, so the rows are only
                // rebuilt, which redraws it selected from the fields.
                if (index != _Selected)
                    _Select(index);
                else
                    UpdateRows();
            });
            toggle.SetState(_Enabled);
        }
    }

    public void CreateTable()
    {
        // A desk is used only in stake mode. By difficulty it stays null and a min bet of 0 is
        // sent.
        DeskType desk = m_SelectionType == PokerDeskSelectionType.MinBet && DeskTypes.Length > 0 ? DeskTypes[m_DeskType] : null;
        double minBet = desk != null ? desk.BigBlind : 0;

        // The player must be able to sit down at the stake chosen.
        if (desk != null && desk.Buyin != null && !GameManager.instance.IsEnoughChips(desk.Buyin.MinBuyin, null))
            return;

        // The processing overlay stays until one of the two callbacks below destroys it.
        UIProcessing.Instantiate();
        GameClient.instance.Send(new CreatePokerTable(m_SelectionType, m_Difficulty, minBet, m_Places, m_Speed, _DeskID =>
        {
            UIProcessing.DestroyInstance();

            // The table to join is built locally from the form's values and the desk ID returned
            // by the server.
            PokerTableInfo table = new PokerTableInfo();
            table.GameID = AppConfig.GAME_ID;
            table.ID = _DeskID;
            table.Places = m_Places;
            table.Speed = m_Speed;
            if (desk != null)
            {
                table.SmallBlind = desk.SmallBlind;
                table.BigBlind = desk.BigBlind;
                table.Buyin = desk.Buyin;
            }

            if (m_Success != null)
                m_Success();
            // By difficulty the desk's buy-in range comes from the server's desk info.
            if (desk == null)
                TableManager.instance.RequestInfo(table, _Table => TableManager.instance.Create(_Table, null), null);
            else
                TableManager.instance.Create(table, null);
        }, _Message =>
        {
            UIProcessing.DestroyInstance();
            // An empty or missing server message falls back to a generic invalid-response text.
            UIDialogText.Instantiate("UICreatePrivateTable_Error", Language.Get("GENERAL_INFO"), string.IsNullOrEmpty(_Message) ? Language.Get("ERROR_INVALID_RESPONSE_FORMAT") : _Message);
        }));
    }
}
