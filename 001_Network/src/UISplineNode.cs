using System;
using UnityEngine;

/// <summary>
/// A control point of a spline in node space, with the tangent the curve leaves it along (zero
/// gives straight segments) and its colour.
/// </summary>
[Serializable]
public class UISplineNode
{
	[SerializeField] private Vector3 m_Position;
	[SerializeField] private Vector3 m_Tangent;
	[SerializeField] private Color m_Color = Color.white;

	public Vector3 Position { get { return m_Position; } set { m_Position = value; } }

	public Vector3 Tangent { get { return m_Tangent; } set { m_Tangent = value; } }

	public Color Color { get { return m_Color; } set { m_Color = value; } }

	public UISplineNode Clone()
	{
		return (UISplineNode)MemberwiseClone();
	}
}
