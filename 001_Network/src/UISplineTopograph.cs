/*
 * Yields world-space points along the spline, spaced about Distance apart and starting at the
 * first node. Between each pair of consecutive nodes it keeps emitting points while the next node
 * is farther than Distance from the last emitted point. Each point is found by a binary search on
 * the UISpline.Division parameter t. OnDrawGizmos draws the points as blue spheres.
 */
using System.Collections.Generic;
using UnityEngine;

public class UISplineTopograph : UISpline
{
	public float Distance = 2.0f;

	public static UISplineTopograph Create(UINode _Parent, string _ID, Rect _Rect, string _FileName)
	{
		UISplineTopograph frame = UITools.InstantiateObject<UISplineTopograph>(_Parent, _ID, _FileName);
		frame.Create(_Rect);

		return frame;
	}

	protected override void OnDrawGizmos()
	{
		base.OnDrawGizmos();

		foreach(Vector3 division in Divisions())
		{
			Gizmos.color = Color.blue;
			Gizmos.DrawSphere(division, 1.0f);
		}
	}

	public IEnumerable<Vector3> Divisions()
	{
		if(Nodes == null || Nodes.Length == 0)
		{
			yield break;
		}

		Vector3 last = Nodes[0].Position;
		yield return transform.TransformPoint(last);

		for(int i = 0; i < Nodes.Length - 1; i++)
		{
			float tMin = 0;

			while((Nodes[i + 1].Position - last).magnitude > Distance)
			{
				Vector3 candidate = Vector3.zero;

				// binary search for a 't' such that |division(t) - last| > distance
				// the value delta represents the smallest possible distance between two consecutive values of 't'
				// precision: 1 / (2 ^ n) = 1 / (1 << n)
				float  p = 2;
				System.Func<float> delta = () => (1.0f - tMin) / p;
				float t = tMin + delta();

				float candidateDistance = 0;

				do
				{
					candidate = UISpline.Division(Nodes[i], Nodes[i + 1], t);
                    candidateDistance = (candidate - last).magnitude;
					p *= 2;
                    // Seven steps shrink from (1-tMin)/4 down to (1-tMin)/256. Each step moves t
                    // forward when the candidate falls short of Distance and back when it
                    // overshoots. The next search resumes from this final t.
                    t += (candidateDistance < Distance) ? +delta() : -delta();
                } 
				while(p < (1 << 8));

				tMin = t;
				last = candidate;
				yield return transform.TransformPoint(last);
			}
		}
	}
}
