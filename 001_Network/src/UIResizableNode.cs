using System;
using UnityEngine;

/// <summary>
/// A node whose content is made by a build method and made again whenever the node changes size.
/// It follows its parent: when the parent's rect changes size, it keeps its margins to the
/// parent's edges, so 9-slice frames and backgrounds follow a resized button or avatar.
/// </summary>
public class UIResizableNode : UINode
{
	private Action<UINode> m_Build;
	private UINode m_Watched;
	// Distance of each edge from the parent's edge (parent min to own min, own max to parent max).
	private RectOffs m_Margins;

	public static UIResizableNode Create(UINode _Group, string _ID, Rect _Rect, Action<UINode> _Build)
	{
		UIResizableNode node = UITools.CreateObject<UIResizableNode>(_Group, _ID);
		node.Create(_Rect, _Build);
		return node;
	}

	private void Create(Rect _Rect, Action<UINode> _Build)
	{
		base.Create(_Rect);
		m_Build = _Build;
		m_Watched = Parent;
		if (ExtensionUINode.IsNotNULL(m_Watched))
		{
			Rect parent = m_Watched.RectInLCS;
			m_Margins = new RectOffs(_Rect.xMin - parent.xMin, parent.xMax - _Rect.xMax, _Rect.yMin - parent.yMin, parent.yMax - _Rect.yMax);
			m_Watched.OnChangeSize += OnParentChangeSize;
		}
		Rebuild();
	}

	protected override void DoDestroy()
	{
		if (ExtensionUINode.IsNotNULL(m_Watched))
			m_Watched.OnChangeSize -= OnParentChangeSize;
		m_Watched = null;
		base.DoDestroy();
	}

	protected override void UpdateSizes(Rect _Prev, Rect _New)
	{
		base.UpdateSizes(_Prev, _New);
		if (m_Build != null && (_Prev.width != _New.width || _Prev.height != _New.height))
			Rebuild();
	}

	private void OnParentChangeSize()
	{
		if (ExtensionUINode.IsNULL(this) || ExtensionUINode.IsNULL(m_Watched) || m_Margins == null)
			return;
		Rect parent = m_Watched.RectInLCS;
		Rect = Rect.MinMaxRect(parent.xMin + m_Margins.left, parent.yMin + m_Margins.top, parent.xMax - m_Margins.right, parent.yMax - m_Margins.bottom);
	}

	private void Rebuild()
	{
		RemoveAllNodes();
		if (m_Build != null)
			m_Build(this);
	}
}
