using UnityEngine;

/// <summary>
/// A sampled point of a spline: position in node space and colour.
/// </summary>
public struct UISplinePoint
{
	public Vector3 Position;
	public Color Color;

	public UISplinePoint(Vector3 _Position, Color _Color)
	{
		Position = _Position;
		Color = _Color;
	}
}
