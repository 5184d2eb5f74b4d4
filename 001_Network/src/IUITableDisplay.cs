/*
 * Single-method contract for a display that selects a given TableInfo.
 */
using UnityEngine;

public interface IUITableDisplay
{
	void SelectTable(TableInfo _Table);
}
