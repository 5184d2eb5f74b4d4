/*
 * Creates a grid row through UITools and refills its four labels each time TableInfo is set, in
 * the grid's column order; speed shows only for a PokerTableInfo, and the player column takes the
 * base class's PlayerAmount.
 */
using System;
using UnityEngine;

/// <summary>
/// Row of the poker table grid; the labels follow the column order of UIPokerTableGrid.
/// </summary>
public class UIPokerTableGridRow : UIBaseTableGridRow
{
	private TableInfo m_TableInfo;

	public static UIPokerTableGridRow Create(UINode _Group, string _ID, Rect _Rect, TableInfo _Table, UITableGrid _TableGrid, Action<UIBaseTableGridRow> _SelectAction = null)
	{
		UIPokerTableGridRow row = UITools.CreateObject<UIPokerTableGridRow>(_Group, _ID);
		row.Create(_Rect, _Table, _SelectAction, _TableGrid);
		return row;
	}

	public override TableInfo TableInfo
	{
		get { return m_TableInfo; }
		set
		{
			m_TableInfo = value;
			PokerTableInfo poker = value as PokerTableInfo;
			// Expects a non-null table; a missing buy-in, or a table that is not a PokerTableInfo,
			// leaves that column empty.
			SetLabel(0, value.Buyin != null ? value.Buyin.ToString() : string.Empty);
			SetLabel(1, value.BlindsToString());
			SetLabel(2, PlayerAmount);
			SetLabel(3, poker != null ? poker.SpeedToString() : string.Empty);
		}
	}
}
