/*
 * Gives a UINode a stencil clip region. On Awake each area takes a unique index from a static pool
 * of 1 to 255, builds a "UI/Stencil" material with that index as _ClipMask, and keeps a quad mesh
 * matching the holder rect, rebuilt on each size change. Each frame, Begin zeroes the reference
 * counts, callers mark areas with Use, and End sorts the active areas by z to assign render
 * queues. OnDestroy returns the index to the pool.
 */
using System.Collections.Generic;
using UnityEngine;

public class UIClipArea : MonoBehaviour
{
	public const int MAX_NUM_CLIP_AREAS = 255;

	private static Queue<int> m_Indices;

	private static List<UIClipArea> m_ClipAreas;

	private UINode m_Holder;

	private Material m_Material;

	private MeshFilter m_MeshFilter;

	private MeshRenderer m_MeshRenderer;

	private int m_Index;

	private int m_Queue = -1;

	private int m_Refs;

	private bool m_First;

	public int Index
	{
		get
		{
			return m_Index;
		}
	}

	static UIClipArea()
	{
		m_Indices = new Queue<int>();
		m_ClipAreas = new List<UIClipArea>();
		// Indices start at 1, so index 0 means no index was taken; freed indices are reused in
		// first-in, first-out order.
		for (int i = 1; i <= MAX_NUM_CLIP_AREAS; i++)
		{
			m_Indices.Enqueue(i);
		}
	}

	private void Awake()
	{
		m_Holder = GetComponent<UINode>();
		if (ExtensionUINode.IsNotNULL(m_Holder))
		{
			m_Holder.OnChangeSize += UpdateMesh;
			m_Holder.HasMeshes = true;
		}
		if (!m_ClipAreas.Contains(this))
		{
			m_ClipAreas.Add(this);
		}
		if (m_Indices.Count > 0)
		{
			m_Index = m_Indices.Dequeue();
		}
		else
		{
			// Beyond 255 live areas, m_Index stays 0, and OnDestroy never returns 0 to the pool.
			Print.LogError("Unsupported number of clip areas: " + (MAX_NUM_CLIP_AREAS + 1));
		}
		m_Material = new Material(Shader.Find("UI/Stencil"));
		m_Material.SetInt("_ClipMask", m_Index);
		UpdateMesh();
	}

	private void OnDestroy()
	{
		if (ExtensionUINode.IsNotNULL(m_Holder))
		{
			m_Holder.OnChangeSize -= UpdateMesh;
		}
		if (this != null && m_ClipAreas.Contains(this))
		{
			m_ClipAreas.Remove(this);
		}
		if (m_Index != 0)
		{
			m_Indices.Enqueue(m_Index);
		}
	}

	public void Use()
	{
		m_Refs++;
	}

	public static void Begin()
	{
		foreach (UIClipArea clipArea in m_ClipAreas)
		{
			clipArea.m_Refs = 0;
		}
	}

	public static void End()
	{
		List<UIClipArea> list = new List<UIClipArea>();
		foreach (UIClipArea clipArea in m_ClipAreas)
		{
			if (clipArea != null && clipArea.gameObject.activeInHierarchy)
			{
				list.Add(clipArea);
			}
		}
		// Areas are sorted by ascending world z, and each one's position in this order becomes its
		// queue number.
		list.Sort((UIClipArea _x, UIClipArea _y) => _x.transform.position.z.CompareTo(_y.transform.position.z));
		for (int i = 0; i < list.Count; i++)
		{
			list[i].UpdateQueue(i);
		}
	}

	private void UpdateQueue(int _Queue)
	{
		// An area with no Use call since Begin gets queue 1744 whatever its position; the third
		// sorted area with references gets 1745 + 2 = 1747.
		bool flag = m_Refs == 0;
		if (m_Queue != _Queue || flag != m_First)
		{
			m_Queue = _Queue;
			m_First = flag;
			if (m_Material != null)
			{
				m_Material.renderQueue = (m_First ? 1744 : (1745 + m_Queue));
			}
		}
	}

	private void UpdateMesh()
	{
		if (ExtensionUINode.IsNULL(m_Holder))
		{
			return;
		}
		Rect rectInLCS = m_Holder.RectInLCS;
		// A zero width or height removes the mesh components, so nothing is drawn; they are added
		// again when the rect becomes non-empty.
		if (rectInLCS.width != 0f && rectInLCS.height != 0f)
		{
			if (m_MeshFilter == null)
			{
				m_MeshFilter = base.gameObject.AddComponent<MeshFilter>();
			}
			if (m_MeshRenderer == null)
			{
				m_MeshRenderer = base.gameObject.AddComponent<MeshRenderer>();
			}
			float xMin = rectInLCS.xMin;
			float xMax = rectInLCS.xMax;
			float yMin = rectInLCS.yMin;
			float yMax = rectInLCS.yMax;
			m_MeshFilter.mesh.vertices = new Vector3[4]
			{
				new Vector3(xMin, yMin, 0f),
				new Vector3(xMin, yMax, 0f),
				new Vector3(xMax, yMax, 0f),
				new Vector3(xMax, yMin, 0f)
			};
			// Two triangles cover the quad through the shared corners 1 and 3.
			m_MeshFilter.mesh.triangles = new int[6] { 0, 1, 3, 3, 1, 2 };
			m_MeshFilter.mesh.bounds = new Bounds(rectInLCS.center, new Vector3(rectInLCS.width, rectInLCS.height, 0f));
			m_MeshRenderer.sharedMaterial = m_Material;
		}
		else
		{
			if (m_MeshFilter != null)
			{
				Object.DestroyImmediate(m_MeshFilter);
			}
			if (m_MeshRenderer != null)
			{
				Object.DestroyImmediate(m_MeshRenderer);
			}
		}
	}
}
