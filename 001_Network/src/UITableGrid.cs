/*
 * Shows lobby tables in a grid with a header of column titles, an optional footer and a clipped
 * scrolling body of 30-unit rows over striped background rows. CreateTables first reuses rows from
 * the previous request by exact table ID, then by VIP flag and game ID, and creates rows only for
 * what is left. It then hides rows not stamped with the current RequestID, lays the current ones
 * out in list order and may append a new-table button row. The stripes are a separate layer that
 * OnTableMove keeps in step with the scroll offset. Column layout comes from the subclass's
 * Columns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

using P31;

public abstract class UITableGrid : UITableCollection {
  protected float HEADER_SPLIT = 20;
  protected float HEADER_HEIGHT = 66;
  protected float FOOTER_HEIGHT = 47;
  
  private UINode m_TablesBackground;
  private UINode m_TablesHolder;
  private UINode m_NewTableButton;
  private int m_BackgroundRows;
  private bool m_CreateFooter;
  private int m_Rows;
  private List<UINode> m_RowNodes = new List<UINode>();

  public static UITableGrid Create ( UINode _Group, string _ID, Rect _Rect, UILobbyController _Controller ) {
    // Only POKER yields a grid; other game IDs return null.
    switch ( AppConfig.GAME_ID ) {
      case GameID.BLACKJACK:
        return null;
      case GameID.ROULETTE:
        return null;
      case GameID.POKER:
        UIPokerTableGrid grid = _Group.CreateObject<UIPokerTableGrid>(_ID);
        grid.Create(_Rect, _Controller);
        return grid;
    }
    return null;
  }

  /// <summary>
  /// At least enough stripes to fill the view are kept; e.g. MinimumRows 14 and value 3 shows 14.
  /// Missing stripes are created on demand, and extras are hidden, never destroyed.
  /// </summary>
  private int BackgroundRows {
    get {
      return this.m_BackgroundRows;
    }
    set {
      value = Mathf.Max(value, this.MinimumRows());
      for ( int i = this.m_RowNodes.Count; i < value; i++ ) {
        this.m_RowNodes.Add(UIImage.Create(this.m_TablesBackground, "background_row_" + i, this.RowRect(i), i % 2 == 0 ? UIRender.GetStyle("table_grid_rows_odd") : UIRender.GetStyle("table_grid_rows_even")));
      }
      int j = 0;
      for ( ; j < value; j++ ) {
        this.m_RowNodes[j].gameObject.SetActive(true);
      }
      for ( ; j < this.m_RowNodes.Count; j++ ) {
        this.m_RowNodes[j].gameObject.SetActive(false);
      }
      this.m_BackgroundRows = value;
    }
  }

  private int Rows {
    get {
      return this.m_Rows;
    }
    set {
      // Setting Rows also resets the stripes, so it must come before CreateNewTableButton adds its
      // extra stripe.
      this.m_Rows = value;
      this.BackgroundRows = value;
    }
  }

  protected UINode Header { get; private set; }
  protected UINode Footer { get; private set; }
  protected virtual UIBuyInWheelLobby BetsWheel { get; set; }
  protected Dictionary<Enum, UIButton> Buttons { get; set; }
  
  private UIStyle LineStyle { get { return UIRender.GetStyle("table_grid_header_bg_line_hd"); } }
  /// <summary>
  /// The body between header and footer depends on m_CreateFooter, which is why that flag is set
  /// before the holder is created.
  /// </summary>
  private Rect TablesViewRect {
    get {
      return Rect.MinMaxRect(
        this.RectInLCS.xMin, 
        this.HEADER_HEIGHT, 
        this.RectInLCS.xMax, 
        (this.RectInLCS.yMax - (this.m_CreateFooter ? this.FOOTER_HEIGHT : 0))
        );
    }
  }
  
  public override void Create ( Rect _Rect, UILobbyController _Controller ) {
    this.Create(_Rect, _Controller, true);
  }
  public void Create ( Rect _Rect, UILobbyController _Controller, bool _CreateFooter ) {
    base.Create(_Rect, _Controller);
    this.m_CreateFooter = _CreateFooter;
    this.Buttons = new Dictionary<Enum, UIButton>();
    UIStyle frameStyle = null;
    if ( AppConfig.IS_HD ) {
      frameStyle = UIRender.GetStyle("button_frame_shadow_hd");
    } else {
      frameStyle = UIRender.GetStyle("button_frame_shadow");
    }

    UIImage.Create(this, "background", this.RectInLCS, UIRender.GetStyle("table_grid_rows_even"));
    this.m_TablesHolder = UINode.Create(this, "background_holder", TablesViewRect);
    // Clipping cuts off rows scrolled outside the body.
    this.m_TablesHolder.EnableAttribute(UIAttributeClipping.ID, true);
    this.m_TablesBackground = UINode.Create(this.m_TablesHolder, "background", this.m_TablesHolder.RectInLCS);
    Rect rect = this.RectInLCS;
    rect.height = this.HEADER_HEIGHT;
    this.Header = UINode.Create(this, "header", rect);
    this.CreateBackground(this.Header);
    UIImage.Create(this.Header, "column_above_line", new Rect(0, this.Header.RectInLCS.height - this.HEADER_SPLIT, this.Header.RectInLCS.width, this.LineStyle.SpriteSize.height), this.LineStyle);
    UIImage.Create(this.Header, "column_below_line", new Rect(0, this.Header.RectInLCS.height, this.Header.RectInLCS.width, this.LineStyle.SpriteSize.height), this.LineStyle);
    // Separators start at column 1, so they fall between columns and none sits at the left edge.
    for ( int i = 1; i < this.Columns.Length; i++ ) {
      UIImage.Create(this.Header, "column_separator_" + i, new Rect(ColumnOffset(i), this.Header.RectInLCS.height, 0, 0), UIRender.GetStyle("table_grid_column_separator"));
    }
    for ( int i = 0; i < this.Columns.Length; i++ ) {
      UIText.Create(this.Header, "column_name_" + i, ColumnRect(i), Language.Get(this.Columns[i]), UIRender.GetStyle("table_grid_column_title"), false);
    }

    if ( _CreateFooter ) {
      Rect footerRect = Rect.MinMaxRect(RectInLCS.xMin, RectInLCS.yMax - FOOTER_HEIGHT, RectInLCS.xMax, RectInLCS.yMax);
      this.Footer = UINode.Create(this, "footer", footerRect);
      this.CreateBackground(this.Footer);
      UIImage.Create(this.Footer, "footer_line", new Rect(0, 0, this.Footer.RectInLCS.width, this.LineStyle.SpriteSize.height), this.LineStyle);
    }

    UIResizableNode.Create(this, "ResizableNode", this.RectInLCS, (_Node) => {
      UIFrame.Create(_Node, "frame", frameStyle.AddPaddingToRect(_Node.RectInLCS, UIStyleStateType.Normal), frameStyle);
    });

    // Fills the view with stripes; this needs m_TablesBackground to exist already.
    this.BackgroundRows = 0;
    if ( this.TablesView.IsNotNULL() ) {
      this.TablesView.Remove();
    }
    this.TablesView = UIDraggable.Create(this.m_TablesHolder, "table_view", this.m_TablesHolder.RectInLCS, new Vector2(0, 1));
    UIScrollView.Create(this.m_TablesHolder, "ScrollViewController", this.m_TablesHolder.RectInLCS, this.TablesView, UIScrollView.Oreintation.Vertical);
    // Called once right away so the stripes start aligned with the rows.
    this.TablesView.OnUpdate += this.OnTableMove;
    this.OnTableMove(true);
  }

  public override void SelectTable ( TableInfo _Table ) {
    if ( this.BetsWheel.IsNotNULL() ) {
      this.BetsWheel.SelectTable(_Table);
    }
    if ( this.TablesView.IsNotNULL() && this.TablesView.Movable.IsNotNULL() ) {
      foreach ( UIBaseTableGridRow row in this.TablesView.Movable.GetChilds().OfType<UIBaseTableGridRow>() ) {
        // Tables are compared by reference, so only the row holding this same TableInfo object is
        // selected and the rest are cleared.
        row.Selected = row.TableInfo == _Table;
        if ( row.Selected ) {
          this.TablesView.MoveTo(row, false);
        }
      }
    }
  }

  public override void CreateLoader () {

  }

  protected override void RemoveLoader () {

  }

  public override bool ShowFriends {
    get {
      return false;
    }
    set {
      
    }
  }
  protected override void CreateTables ( List<TableInfo> _Tables ) {
    bool hasTables = _Tables != null && _Tables.Count > 0;
    if ( this.TablesView.IsNotNULL() ) {
      this.TablesView.gameObject.SetActive(true);
    } else {
      Print.LogError("TablesView is null!");
      return;
    }

    // Stripe count is set before rows are placed so the background matches the new list length.
    this.Rows = hasTables ? _Tables.Count : 0;
    List<TableInfo> nextTables = new List<TableInfo>();
    if ( hasTables ) {
      foreach ( TableInfo table in _Tables ) {
        // First pass: keep rows that showed the same table ID in an earlier request.
        UIBaseTableGridRow item = this.GetTableRow(this.RequestID, table, true);
        if ( item.IsNotNULL() ) {
          item.RequestID = this.RequestID;
          item.TableInfo = table;
        } else {
          nextTables.Add(table);
        }
      }
    }
    // Second pass: leftover tables take any older row of the same VIP flag and game ID, or a new
    // row; the index here only seeds the rect and name, because positions are set again below.
    for ( int i = 0; i < nextTables.Count; i++ ) {
      UIBaseTableGridRow row = this.GetTableRow(this.RequestID, nextTables[i], false);
      if ( row.IsNULL() ) {
        row = this.CreateRow(nextTables[i], this.RowRect(i), i.ToString());
      } else {
        row.TableInfo = nextTables[i];
      }
      row.RequestID = this.RequestID;
    }

    List<UIBaseTableGridRow> rows = this.TablesView.Movable.GetChilds().OfType<UIBaseTableGridRow>().ToList();
    foreach ( UIBaseTableGridRow row in rows ) {
      // Unclaimed rows are hidden rather than removed, so a later update can reuse them.
      row.gameObject.SetActive(row.RequestID == this.RequestID);
    }
    // Final position is the table's index in the incoming list, e.g. the third table lands at y =
    // 60.
    for ( int i = 0; i < _Tables.Count; i++ ) {
      UIBaseTableGridRow row = rows.Find(_Row => {
        if ( _Row.TableInfo == null ) {
          Print.LogError("TableInfo is null!");
          return false;
        }
        return _Row.TableInfo.ID == _Tables[i].ID;
      });
      if ( row.IsNotNULL() ) {
        row.Rect = this.RowRect(i);
      } else {
        Print.LogError("Can't find row for table ID: " + _Tables[i].ID);
      }
    }

    this.CreateNewTableButton();

    this.TablesView.Movable.ApplyBoundChildRectToSelf();
    // Scrolling is locked when everything fits: with MinimumRows 14, 12 tables plus the button row
    // (13) locks, while 13 tables (14) can scroll.
    this.TablesView.Lock = (this.Rows + 1) < this.MinimumRows();
  }

  private void OnTableMove ( bool _Instant ) {
    if ( this.m_TablesBackground.IsNotNULL() ) {
      // The stripes follow the moving content's top edge so they scroll with the rows.
      this.m_TablesBackground.Offset = new Vector2(this.m_TablesBackground.Offset.x, this.TablesView.Movable.Rect.yMin);
    }
  }
  public float ColumnOffset ( int _Column ) {
    // Out-of-range columns only log a warning; the proportional offset is still returned.
    if ( _Column > this.Columns.Length || _Column < 0 ) {
      Print.LogWarning("Incorrect column: " + _Column);
    }
    // e.g. width 900 with 4 columns puts column 1 at 225.
    return this.RectInLCS.width * ((float)_Column / (float)this.Columns.Length);
  }
  public Rect ColumnRect ( int _Column ) {
    // The title occupies the space from just below the upper split line down to the header bottom.
    return Rect.MinMaxRect(this.ColumnOffset(_Column), this.Header.RectInLCS.height - this.HEADER_SPLIT + this.LineStyle.SpriteSize.height - 1, this.ColumnOffset(_Column + 1), this.Header.RectInLCS.height);
  }
  private Rect RowRect ( int _Row ) {
    return new Rect(0, 30 * _Row, this.TablesViewRect.width, 30);
  }

  protected void SelectRow ( UIBaseTableGridRow _Row ) {
    if ( _Row.IsNULL() ) {
      Print.LogError("_Row shouldn't be null");
      return;
    }
    this.Controller.SelectTable(_Row.TableInfo);
  }
  
  private int MinimumRows () {
    // Rounded up so a partly visible row is still striped: height 400 gives 13.33, so 14.
    return Mathf.CeilToInt(this.TablesViewRect.height / 30f);
  }
  /// <summary>
  /// The button is rebuilt on each update in the row slot after the last table, and is omitted when
  /// the controller disallows private tables.
  /// </summary>
  private void CreateNewTableButton () { 
    if ( this.m_NewTableButton.IsNotNULL() ) {
      this.m_NewTableButton.Remove();
    }
    if ( !this.Controller.ShowCreatePrivateTables ) {
      return;
    }
    this.m_NewTableButton = UINode.Create(this.TablesView.Movable, "new_table_button_holder", this.RowRect(this.Rows));
    String text = Language.Get("TABLE_GRID_NEW_TABLE");
    UIStyle textStyle = UIRender.GetStyle("table_grid_new_table_label_hd");
    const int TEXT_OFFSET = 42;
    const int ICON_WIDTH = 31;
    float textWidth = textStyle.CalcWidth(text);
    float rectWidth = textWidth + ICON_WIDTH + TEXT_OFFSET;
    Rect rect = this.m_NewTableButton.RectInLCS;
    // Width fits the text plus icon and offset, centred in the row with 2 units trimmed from the
    // top and bottom.
    rect.x += (rect.width - rectWidth) / 2;
    rect.width = rectWidth;
    rect.y += 2;
    rect.height -= 4;
    UIButton button = UIButton.Create(this.m_NewTableButton, "new_table_button", rect, String.Empty, UIRender.GetStyle("table_grid_new_table_button_hd"), this.Controller.CreatePrivateTable, null);
    UIText.Create(button, "new_table_label", new Rect(TEXT_OFFSET, 0, textWidth, button.RectInLCS.height), text, textStyle, false);
    UIImage.Create(button, "new_table_icon", new Rect(0, 0, TEXT_OFFSET, button.RectInLCS.height), UIRender.GetStyle("table_grid_new_table_icon_hd"));
    // Adds one stripe under the button row.
    this.BackgroundRows++;
    this.TablesView.Movable.ApplyBoundChildRectToSelf();
  }
  
  private void CreateBackground ( UINode _Group ) {
    UIImage.Create(_Group, "background_main", _Group.RectInLCS, UIRender.GetStyle("table_grid_header_bg_main_hd"));
    UIImage.Create(_Group, "background_gradient", _Group.RectInLCS, UIRender.GetStyle("table_grid_header_bg_gradient_hd"));
    UIImage.Create(_Group, "background_pattern", _Group.RectInLCS, UIRender.GetStyle("table_grid_header_bg_pattern_hd"));
  }

  private UIBaseTableGridRow GetTableRow ( long _RequestID, TableInfo _Table, bool _CheckID ) {
    // Null when no reusable item exists or the item is not a grid row.
    return this.GetTableItem(_RequestID, _Table, _CheckID) as UIBaseTableGridRow;
  }

  protected abstract UIBaseTableGridRow CreateRow( TableInfo _Table, Rect _Rect, String _Name );
  public abstract String[] Columns { get; }
}
