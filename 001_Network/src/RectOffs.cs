using UnityEngine;

// Float edge offsets. Add moves each edge of a rect by its delta (xMin+left, xMax+right,
// yMin+top, yMax+bottom), so (-15, 15, -15, 15) widens a rect by 15 on every side.
public class RectOffs
{
	public float left;
	public float right;
	public float top;
	public float bottom;

	public RectOffs(float _Left, float _Right, float _Top, float _Bottom)
	{
		left = _Left;
		right = _Right;
		top = _Top;
		bottom = _Bottom;
	}

	public float horizontal { get { return left + right; } }

	public float vertical { get { return top + bottom; } }

	public Rect Add(Rect _Rect)
	{
		return Rect.MinMaxRect(_Rect.xMin + left, _Rect.yMin + top, _Rect.xMax + right, _Rect.yMax + bottom);
	}
}
