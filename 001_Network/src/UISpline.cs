using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A node holding a curve through control nodes (set in its prefab or in code): each segment is a
/// cubic Bezier from a node along its tangent into the next node against that node's tangent.
/// SplineLocal samples it, Segments points per segment; Closed joins the last node to the first.
/// </summary>
public class UISpline : UINode
{
	[SerializeField] private UISplineNode[] m_Nodes = new UISplineNode[0];

	public bool Closed;
	public float Width = 1f;
	public int Segments = 8;

	public UISplineNode[] Nodes
	{
		get { return m_Nodes; }
		set { m_Nodes = value ?? new UISplineNode[0]; }
	}

	public static Vector3 Division(UISplineNode _From, UISplineNode _To, float _T)
	{
		Vector3 p0 = _From.Position;
		Vector3 p1 = _From.Position + _From.Tangent;
		Vector3 p2 = _To.Position - _To.Tangent;
		Vector3 p3 = _To.Position;
		float u = 1f - _T;
		return p0 * (u * u * u) + p1 * (3f * u * u * _T) + p2 * (3f * u * _T * _T) + p3 * (_T * _T * _T);
	}

	/// <summary>
	/// Sampled points in node space; an open spline ends on its last node, a closed one stops just
	/// before coming back to the first.
	/// </summary>
	public List<UISplinePoint> SplineLocal
	{
		get
		{
			List<UISplinePoint> points = new List<UISplinePoint>();
			if (m_Nodes == null || m_Nodes.Length == 0)
				return points;
			int steps = Mathf.Max(1, Segments);
			int segments = Closed ? m_Nodes.Length : m_Nodes.Length - 1;
			for (int i = 0; i < segments; i++)
			{
				UISplineNode from = m_Nodes[i];
				UISplineNode to = m_Nodes[(i + 1) % m_Nodes.Length];
				for (int s = 0; s < steps; s++)
				{
					float t = (float)s / steps;
					points.Add(new UISplinePoint(Division(from, to, t), Color.Lerp(from.Color, to.Color, t)));
				}
			}
			if (!Closed)
			{
				UISplineNode last = m_Nodes[m_Nodes.Length - 1];
				points.Add(new UISplinePoint(last.Position, last.Color));
			}
			return points;
		}
	}

	protected virtual void OnDrawGizmos()
	{
		Gizmos.color = Color.green;
		Vector3? prev = null;
		Vector3 first = Vector3.zero;
		foreach (UISplinePoint point in SplineLocal)
		{
			Vector3 world = transform.TransformPoint(point.Position);
			if (prev.HasValue)
				Gizmos.DrawLine(prev.Value, world);
			else
				first = world;
			prev = world;
		}
		if (Closed && prev.HasValue)
			Gizmos.DrawLine(prev.Value, first);
	}
}
