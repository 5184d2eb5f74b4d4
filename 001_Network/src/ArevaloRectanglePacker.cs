using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Anchor packer: a rectangle goes to the free anchor nearest the origin (smallest x + y) where it
/// fits without overlapping; its right and bottom corners become new anchors. Removing a rectangle
/// gives its corner back as an anchor.
/// </summary>
public class ArevaloRectanglePacker : RectanglePacker
{
	private struct Spot
	{
		public int X, Y;

		public Spot(int _X, int _Y)
		{
			X = _X;
			Y = _Y;
		}
	}

	private readonly Dictionary<int, RectInt32> m_Placed = new Dictionary<int, RectInt32>();
	private readonly List<Spot> m_Anchors = new List<Spot>();
	private int m_NextID;

	private struct RectInt32
	{
		public int X, Y, W, H;

		public bool Overlaps(int _X, int _Y, int _W, int _H)
		{
			return _X < X + W && X < _X + _W && _Y < Y + H && Y < _Y + _H;
		}
	}

	public ArevaloRectanglePacker(int _Width, int _Height) : base(_Width, _Height)
	{
		m_Anchors.Add(new Spot(0, 0));
	}

	/// <summary>
	/// A packer over a (larger) area that keeps the source's rectangles, ids and anchors where they
	/// are; the source must not be used afterwards.
	/// </summary>
	public ArevaloRectanglePacker(int _Width, int _Height, ArevaloRectanglePacker _Source) : base(_Width, _Height)
	{
		foreach (KeyValuePair<int, RectInt32> pair in _Source.m_Placed)
			m_Placed.Add(pair.Key, pair.Value);
		m_Anchors.AddRange(_Source.m_Anchors);
		m_NextID = _Source.m_NextID;
		// Corners that lay on the old border open up now that the area is larger.
		foreach (RectInt32 rect in _Source.m_Placed.Values)
		{
			AddAnchor(new Spot(rect.X + rect.W, rect.Y));
			AddAnchor(new Spot(rect.X, rect.Y + rect.H));
		}
	}

	public override int Insert(int _Width, int _Height)
	{
		if (_Width <= 0 || _Height <= 0)
			return -1;
		m_Anchors.Sort((_A, _B) => _A.X + _A.Y != _B.X + _B.Y ? (_A.X + _A.Y).CompareTo(_B.X + _B.Y) : _A.X.CompareTo(_B.X));
		for (int i = 0; i < m_Anchors.Count; i++)
		{
			Spot spot = m_Anchors[i];
			if (!Fits(spot.X, spot.Y, _Width, _Height))
				continue;
			int id = m_NextID++;
			m_Placed.Add(id, new RectInt32 { X = spot.X, Y = spot.Y, W = _Width, H = _Height });
			m_Anchors.RemoveAt(i);
			AddAnchor(new Spot(spot.X + _Width, spot.Y));
			AddAnchor(new Spot(spot.X, spot.Y + _Height));
			return id;
		}
		return -1;
	}

	public override Rect GetRect(int _ID)
	{
		RectInt32 rect;
		if (!m_Placed.TryGetValue(_ID, out rect))
			return new Rect();
		return new Rect(rect.X, rect.Y, rect.W, rect.H);
	}

	public override void RemoveRect(int _ID)
	{
		RectInt32 rect;
		if (!m_Placed.TryGetValue(_ID, out rect))
			return;
		m_Placed.Remove(_ID);
		AddAnchor(new Spot(rect.X, rect.Y));
	}

	private bool Fits(int _X, int _Y, int _W, int _H)
	{
		if (_X + _W > Width || _Y + _H > Height)
			return false;
		foreach (RectInt32 rect in m_Placed.Values)
			if (rect.Overlaps(_X, _Y, _W, _H))
				return false;
		return true;
	}

	private void AddAnchor(Spot _Spot)
	{
		if (_Spot.X >= Width || _Spot.Y >= Height)
			return;
		foreach (Spot spot in m_Anchors)
			if (spot.X == _Spot.X && spot.Y == _Spot.Y)
				return;
		m_Anchors.Add(_Spot);
	}
}
