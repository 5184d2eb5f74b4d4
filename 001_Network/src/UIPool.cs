using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

// Keeps removed nodes of classes marked PoolType and hands them out again. A parked node is
// torn down (OnRemove, DoDisable, DoDestroy), stripped of its other components and reset to the
// field values of a new instance, then waits inactive under the pool's holder object.
public static class UIPool
{
	[AttributeUsage(AttributeTargets.Class)] public class PoolType : Attribute {}

	private const int MAX_PER_TYPE = 256;

	private static readonly Dictionary<Type, bool> m_IsPooled = new Dictionary<Type, bool>();
	private static readonly Dictionary<Type, List<UINode>> m_Parked = new Dictionary<Type, List<UINode>>();
	private static GameObject m_Holder;

	private static bool IsPooled(Type _Type)
	{
		bool pooled;
		if (!m_IsPooled.TryGetValue(_Type, out pooled))
		{
			pooled = _Type.IsDefined(typeof(PoolType), false);
			m_IsPooled[_Type] = pooled;
		}
		return pooled;
	}

	private static Transform Holder
	{
		get
		{
			if (m_Holder == null)
			{
				m_Holder = new GameObject("UIPool");
				m_Holder.SetActive(false);
				UnityEngine.Object.DontDestroyOnLoad(m_Holder);
			}
			return m_Holder.transform;
		}
	}

	// Parks the node if its class is pooled (and the pool has room); false means: destroy it.
	internal static bool Park(UINode _Node)
	{
		Type type = _Node.GetType();
		if (!IsPooled(type))
			return false;
		List<UINode> parked;
		if (!m_Parked.TryGetValue(type, out parked))
		{
			parked = new List<UINode>();
			m_Parked[type] = parked;
		}
		parked.RemoveAll(node => node == null);
		if (parked.Count >= MAX_PER_TYPE)
			return false;
		_Node.transform.SetParent(Holder, false);
		// Children still waiting for the end of the frame go now, before the node is reused.
		foreach (Transform child in _Node.transform)
			UnityEngine.Object.DestroyImmediate(child.gameObject);
		_Node.Teardown();
		foreach (Component component in _Node.GetComponents<Component>())
		{
			if (component != _Node && !(component is Transform))
				UnityEngine.Object.DestroyImmediate(component);
		}
		Reset(_Node, type);
		_Node.m_Parked = true;
		parked.Add(_Node);
		return true;
	}

	// A parked node of exactly this class, or null.
	internal static T Take<T>() where T : UINode
	{
		List<UINode> parked;
		if (!m_Parked.TryGetValue(typeof(T), out parked))
			return null;
		while (parked.Count > 0)
		{
			UINode node = parked[parked.Count - 1];
			parked.RemoveAt(parked.Count - 1);
			if (node != null)
				return (T)node;
		}
		return null;
	}

	// Copies the fields of a new instance (the class and its bases down to UINode) over the node.
	private static void Reset(UINode _Node, Type _Type)
	{
		object fresh = Activator.CreateInstance(_Type, true);
		for (Type type = _Type; type != null; type = type.BaseType)
		{
			foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				field.SetValue(_Node, field.GetValue(fresh));
			if (type == typeof(UINode))
				break;
		}
	}
}
