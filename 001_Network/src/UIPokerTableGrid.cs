using System;
using UnityEngine;

/// <summary>
/// Grid of poker tables (the HD lobby's game tab): buy-in, blinds, players and speed columns, and
/// the bets wheel of the desk categories in the footer. Tapping a row selects it, tapping the
/// selected row opens the table to watch.
/// </summary>
public class UIPokerTableGrid : UITableGrid
{
	private UIBuyInWheelLobbyPoker m_Wheel;

	public override string[] Columns
	{
		get
		{
			return new string[]
			{
				"TABLE_GRID_COLUMN_BUY_IN",
				"TABLE_GRID_COLUMN_BLINDS",
				"TABLE_GRID_COLUMN_PLAYERS",
				"TABLE_GRID_COLUMN_SPEED"
			};
		}
	}

	protected override UIBuyInWheelLobby BetsWheel
	{
		get { return m_Wheel; }
		set { m_Wheel = value as UIBuyInWheelLobbyPoker; }
	}

	public override void Create(Rect _Rect, UILobbyController _Controller)
	{
		base.Create(_Rect, _Controller);

		if (Footer.IsNotNULL())
			BetsWheel = UIBuyInWheelLobbyPoker.Create(Footer, "bets_wheel", Footer.RectInLCS, _Controller);
	}

	protected override UIBaseTableGridRow CreateRow(TableInfo _Table, Rect _Rect, String _Name)
	{
		return UIPokerTableGridRow.Create(TablesView.Movable, "table_" + _Name, _Rect, _Table, this, (_Row) =>
		{
			if (_Row.Selected)
				TableManager.instance.Observe(_Row.TableInfo, Controller.Return);
			else
				SelectRow(_Row);
		});
	}
}
