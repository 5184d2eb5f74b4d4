/*
 * One selectable row of a table grid that lists a game table. Create makes one label slot per grid
 * column and adds a hidden selection background. When a select callback is given, it also adds a
 * full-row button with empty text that passes this row to the callback. Subclasses fill the
 * columns through SetLabel, which places each label between the grid's column offsets, and can use
 * the player-count and friends text helpers.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections.Generic;

public class UIBaseTableGridRow : UITableItem 
{
    public const float STANDARD_HEIGHT = 30f;

    private UIImage m_SelectionBackground;
    private bool m_Selected = false;
    public bool Selected 
    { 
        get { return m_Selected; }
        // Setting the flag also shows or hides the selection background, so it must not be set
        // before Create has made that image.
        set
        {
            m_Selected = value;
            m_SelectionBackground.gameObject.SetActive(value);
        }
    }

    private UITableGrid m_TableGrid;
    private UIText[] m_Labels;

    protected string PlayerAmount { get { return Utility.StringFormat("{0}/{1}", TableInfo.Players.Length, TableInfo.Places); } }
    /// <summary>
    /// Joins the nicks of table players who also appear in the friend list, compared with
    /// PlayerInfoEqualityComparer. For example, players A, B and C with friends B and C give "B,
    /// C". Intersect also drops duplicates.
    /// </summary>
    protected string FriendsPlaying { get { List<PlayerInfo> commonPlayers = new List<PlayerInfo>(TableInfo.Players);
                                            commonPlayers = commonPlayers.Intersect(FriendManager.instance.Friends, new PlayerInfoEqualityComparer()).ToList();
                                            return string.Join(", ", commonPlayers.Select(_Player => _Player.Nick).ToList().ToArray()); } }

    public virtual void Create(Rect _Rect, TableInfo _Table, Action<UIBaseTableGridRow> _SelectAction, UITableGrid _TableGrid)
    {
        base.Create(_Rect);

        m_TableGrid = _TableGrid;
        m_Labels = new UIText[m_TableGrid.Columns.Length];

        m_SelectionBackground = UIImage.Create(this, "selection_background", 
                                              RectInLCS,
                                              UIRender.GetStyle("table_grid_rows_selected"));

        TableInfo = _Table;
        Selected = false;

        if (_SelectAction != null)
            UIButton.Create(this, "select_button", RectInLCS,
                            string.Empty, null,
                            delegate()
                            {
                                _SelectAction(this);
                            },
                            null);
    }

    protected Rect ColumnRect(int _Column)
    {
        // Column i runs from the grid offset of i to the offset of i+1 over the full row height,
        // so the grid must provide an offset for i+1.
        return Rect.MinMaxRect(m_TableGrid.ColumnOffset(_Column), 0.0f, m_TableGrid.ColumnOffset(_Column + 1), RectInLCS.height);
    }

    protected void SetLabel(int _Index, string _Text)
    {
        // Rejects indices outside the column range with a logged error instead of throwing.
        if(_Index >= m_Labels.Length || _Index < 0)
        {
            Print.LogError("Invalid index: " + _Index);
            return;
        }

        // Each call replaces the earlier label in that column with a new text node rather than
        // editing its text.
        if(m_Labels[_Index].IsNotNULL())
            m_Labels[_Index].Remove();

        m_Labels[_Index] = UIText.Create(this, "column_" + _Index, ColumnRect(_Index),
                                         _Text,
                                         UIRender.GetStyle("table_grid_column_content"));
    }

    protected void ResetLabels()
    {
        for(int i = 0; i < m_Labels.Length; i++)
        {
            SetLabel(i, string.Empty);
        }
    }
}
