using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Row packer: rows of a fixed height, filled left to right; a rectangle goes to the first gap wide
/// enough in the first row that has one. Rows are not bounded here: the atlas checks the result
/// against its texture height.
/// </summary>
public class StraightPacker : RectanglePacker
{
	private readonly int m_RowHeight;
	private readonly Dictionary<int, Rect> m_Placed = new Dictionary<int, Rect>();
	private readonly List<List<int>> m_Rows = new List<List<int>>();
	private int m_NextID;

	public StraightPacker(int _Width, int _RowHeight) : base(_Width, int.MaxValue)
	{
		m_RowHeight = _RowHeight;
	}

	public override int Insert(int _Width, int _Height)
	{
		if (_Width <= 0 || _Height <= 0 || _Width > Width || _Height > m_RowHeight)
			return -1;
		for (int row = 0; ; row++)
		{
			if (row == m_Rows.Count)
				m_Rows.Add(new List<int>());
			int x = FindGap(m_Rows[row], _Width);
			if (x < 0)
				continue;
			int id = m_NextID++;
			m_Placed.Add(id, new Rect(x, row * m_RowHeight, _Width, _Height));
			m_Rows[row].Add(id);
			m_Rows[row].Sort((_A, _B) => m_Placed[_A].x.CompareTo(m_Placed[_B].x));
			return id;
		}
	}

	public override Rect GetRect(int _ID)
	{
		Rect rect;
		return m_Placed.TryGetValue(_ID, out rect) ? rect : new Rect();
	}

	public override void RemoveRect(int _ID)
	{
		if (!m_Placed.Remove(_ID))
			return;
		foreach (List<int> row in m_Rows)
			row.Remove(_ID);
	}

	// Left edge of the first gap of _Width in a row (ids sorted by x), or -1.
	private int FindGap(List<int> _Row, int _Width)
	{
		int x = 0;
		foreach (int id in _Row)
		{
			Rect rect = m_Placed[id];
			if (rect.x - x >= _Width)
				return x;
			x = (int)rect.xMax;
		}
		return Width - x >= _Width ? x : -1;
	}
}
