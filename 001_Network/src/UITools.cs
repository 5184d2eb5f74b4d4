using System;
using UnityEngine;

// Creation of nodes on engine objects and small layout helpers.
public static class UITools
{
	// Engine meshes index vertices with 16 bits.
	private const int MAX_MESH_VERTICES = 65000;

	// A node named _ID under _Group (null: a root), new or taken from the pool; the group links it
	// (LinkChild), so it shares the group's attributes and colour.
	public static T CreateObject<T>(UINode _Group, string _ID) where T : UINode
	{
		Transform parent = _Group != null ? _Group.transform : null;
		T node = UIPool.Take<T>();
		if (node != null)
		{
			node.name = _ID;
			node.Revive();
			node.transform.SetParent(parent, false);
			node.transform.localPosition = Vector3.zero;
			node.transform.localRotation = Quaternion.identity;
			node.transform.localScale = Vector3.one;
			if (!node.gameObject.activeSelf)
				node.gameObject.SetActive(true);
		}
		else
		{
			GameObject go = new GameObject(_ID);
			if (parent != null)
			{
				go.transform.SetParent(parent, false);
				go.layer = parent.gameObject.layer;
			}
			node = go.AddComponent<T>();
		}
		if (_Group != null)
			_Group.LinkChild(node);
		return node;
	}

	// A copy of the prefab Resources/_FileName named _ID under _Parent, with its T node (added if
	// the prefab has none); without the prefab a plain new node.
	public static T InstantiateObject<T>(UINode _Parent, string _ID, string _FileName) where T : UINode
	{
		GameObject prefab = Resources.Load(_FileName, typeof(GameObject)) as GameObject;
		if (prefab == null)
		{
			Print.LogError("Can't load prefab '" + _FileName + "' for " + _ID);
			return CreateObject<T>(_Parent, _ID);
		}
		GameObject go = (GameObject)UnityEngine.Object.Instantiate(prefab);
		go.name = _ID;
		if (_Parent != null)
			go.transform.SetParent(_Parent.transform, false);
		T node = go.GetComponent<T>();
		if (node == null)
			node = go.AddComponent<T>();
		if (_Parent != null)
			_Parent.LinkChild(node);
		return node;
	}

	// x of a box _Width wide aligned inside _Rect by the anchor's horizontal part.
	public static float GetHorzOffset(Rect _Rect, float _Width, TextAnchor _Alignment)
	{
		switch (_Alignment)
		{
			case TextAnchor.UpperCenter:
			case TextAnchor.MiddleCenter:
			case TextAnchor.LowerCenter:
				return _Rect.x + (_Rect.width - _Width) * 0.5f;
			case TextAnchor.UpperRight:
			case TextAnchor.MiddleRight:
			case TextAnchor.LowerRight:
				return _Rect.xMax - _Width;
			default:
				return _Rect.x;
		}
	}

	// y of a box _Height high aligned inside _Rect by the anchor's vertical part (y grows down).
	public static float GetVertOffset(Rect _Rect, float _Height, TextAnchor _Alignment)
	{
		switch (_Alignment)
		{
			case TextAnchor.MiddleLeft:
			case TextAnchor.MiddleCenter:
			case TextAnchor.MiddleRight:
				return _Rect.y + (_Rect.height - _Height) * 0.5f;
			case TextAnchor.LowerLeft:
			case TextAnchor.LowerCenter:
			case TextAnchor.LowerRight:
				return _Rect.yMax - _Height;
			default:
				return _Rect.y;
		}
	}

	// The shift that moves _Rect inside _Bounds (zero if it is inside); a rect larger than the
	// bounds is aligned to their min edge.
	public static Vector2 ConstrainRect(Rect _Rect, Rect _Bounds)
	{
		return new Vector2(Constrain(_Rect.xMin, _Rect.xMax, _Bounds.xMin, _Bounds.xMax), Constrain(_Rect.yMin, _Rect.yMax, _Bounds.yMin, _Bounds.yMax));
	}

	private static float Constrain(float _Min, float _Max, float _BoundMin, float _BoundMax)
	{
		if (_Min < _BoundMin || _Max - _Min > _BoundMax - _BoundMin)
			return _BoundMin - _Min;
		if (_Max > _BoundMax)
			return _BoundMax - _Max;
		return 0f;
	}

	// Diagnostics for mesh builders: reports a mesh too large for the engine.
	public static void LogMeshVertices(Type _Type, int _Count)
	{
		if (_Count > MAX_MESH_VERTICES)
			Print.LogError(_Type.Name + " builds a mesh of " + _Count + " vertices, more than " + MAX_MESH_VERTICES);
	}
}
