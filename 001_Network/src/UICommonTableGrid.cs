/*
 * Lobby table grid with four columns, one each for buy-in, game, players and friends, plus a
 * friends caption in the header. Rows are created in the scrolling content and select themselves
 * in the grid when chosen. Setting a row's TableInfo fills its four labels.
 */
using UnityEngine;

public class UICommonTableGrid : UITableGrid
{
	public static UICommonTableGrid Create(UINode _Group, string _ID, Rect _Rect, UILobbyController _Controller)
	{
		UICommonTableGrid grid = UITools.CreateObject<UICommonTableGrid>(_Group, _ID);
		grid.Create(_Rect, _Controller);
		return grid;
	}
	
	public override string[] Columns
	{
		get
		{
			return new string[]
			{
				"TABLE_GRID_COLUMN_BUY_IN",
				"TABLE_GRID_COLUMN_GAME",
				"TABLE_GRID_COLUMN_PLAYERS",
				"TABLE_GRID_COLUMN_FRIENDS"
			};
		}
	}
	
	public override void Create(Rect _Rect, UILobbyController _Controller)
	{
		base.Create(_Rect, _Controller, false);
		
		// The caption fills the header height minus HEADER_SPLIT.
		UIText.Create(Header, "label_friends", new Rect(0.0f, 0.0f, Header.RectInLCS.width, Header.RectInLCS.height - HEADER_SPLIT), Language.Get("TABLE_GRID_FRIENDS_LABEL"), UIRender.GetStyle("table_grid_label"), false);
	}
	protected override UIBaseTableGridRow CreateRow(TableInfo _Table, Rect _Rect, string _Name)
	{
		return UICommonTableGridRow.Create(TablesView.Movable, "table_" + _Name, _Rect, _Table, this, (_Row)=>
			{
				SelectRow(_Row);
			});
	}
}

public class UICommonTableGridRow : UIBaseTableGridRow
{
	private TableInfo m_TableInfo;
	
	public static UICommonTableGridRow Create(UINode _Group, string _ID, Rect _Rect, TableInfo _Table, UITableGrid _TableGrid, System.Action<UIBaseTableGridRow> _SelectAction = null)
	{
		UICommonTableGridRow row = UITools.CreateObject<UICommonTableGridRow>(_Group, _ID);
		row.Create(_Rect, _Table, _SelectAction, _TableGrid);
		return row;
	}
	
	//GET/SET
	public override TableInfo TableInfo
	{
		get
		{
			return m_TableInfo;
		}
		
		set
		{
			m_TableInfo = value;
			
			// The game title comes from the account's game list; an unknown game ID gives an empty
			// title.
			GameInfo gameInfo = Account.instance.GetInfoByGameID(TableInfo.GameID);
			
			// Label indices follow the order of Columns.
			SetLabel(0, TableInfo.Buyin.ToString());
			SetLabel(1, gameInfo != null ? gameInfo.Title : string.Empty);
			SetLabel(2, PlayerAmount);
			SetLabel(3, FriendsPlaying);
		}
	}
}
