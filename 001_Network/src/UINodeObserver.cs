using System.Collections.Generic;
using UnityEngine;

// Holder of root nodes (dialogs, messages) that belong to something else, such as the account or
// a table: the nodes it created are removed when it is destroyed.
public class UINodeObserver : MonoBehaviour
{
	private readonly List<UINode> m_Nodes = new List<UINode>();

	// A new root node named _ID held by _Holder (no holder: a free root node).
	public static T Create<T>(UINodeObserver _Holder, string _ID) where T : UINode
	{
		T node = UITools.CreateObject<T>(null, _ID);
		if (_Holder.IsNotNULL())
		{
			_Holder.m_Nodes.Add(node);
			node.OnRemove += _Holder.Forget;
		}
		return node;
	}

	private void Forget(UINode _Node)
	{
		m_Nodes.Remove(_Node);
	}

	protected virtual void OnDestroy()
	{
		UINode[] nodes = m_Nodes.ToArray();
		m_Nodes.Clear();
		foreach (UINode node in nodes)
		{
			if (node.IsNotNULL())
				node.Remove(-1f);
		}
	}
}
