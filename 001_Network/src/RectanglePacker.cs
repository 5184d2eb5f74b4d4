using UnityEngine;

/// <summary>
/// Places rectangles in a packing area of Width x Height pixels; each placed rectangle gets an id
/// by which it is looked up and removed.
/// </summary>
public abstract class RectanglePacker
{
	private readonly int m_Width;
	private readonly int m_Height;

	protected RectanglePacker(int _Width, int _Height)
	{
		m_Width = _Width;
		m_Height = _Height;
	}

	public int Width { get { return m_Width; } }

	public int Height { get { return m_Height; } }

	/// <summary>
	/// Places a rectangle and returns its id, or -1 when there is no room.
	/// </summary>
	public abstract int Insert(int _Width, int _Height);

	/// <summary>
	/// Pixel rect of a placed rectangle (an empty rect for an unknown id).
	/// </summary>
	public abstract Rect GetRect(int _ID);

	/// <summary>
	/// Frees the room of a placed rectangle; unknown ids are ignored.
	/// </summary>
	public abstract void RemoveRect(int _ID);
}
