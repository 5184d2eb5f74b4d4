/*
 * Stacks its active children end to end along one axis and resizes itself around them. Linking a
 * child subscribes CommitChanges to that child's size-change event. Any resize then re-places
 * every child in child order and refits this node's bounds along the chosen axis.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A linked list is a group that automates the size management of a group.
/// </summary>
public class UILinkedList : UINode
{
	/*ListOfDefinitions*/
	public enum Direction
	{
		Horizontal,
		Vertical
	}
	private Direction m_Direction;

	/*Constructors*/
	public static UILinkedList Create(UINode _Group, string _ID, Rect _Rect, Direction _Direction)
	{
		UILinkedList Instance = UITools.CreateObject<UILinkedList>(_Group, _ID);
		Instance.Create(_Rect, _Direction);
		return Instance;
	}

	public void Create(Rect _Rect, Direction _Direction)
	{
		base.Create(_Rect);
		m_Direction = _Direction;
		this.OptimizeStrategy = UIOptimizeStrategy.Parallel;
	}

	/*Functions*/
	public void SortByOrder()
	{
		float Order = 0;
		List<UINode> Childs = GetChilds();

		foreach (var child in Childs)
		{
			//If child is activeSelf == false, then the child is ignored on the collection
			if (!child.IsActiveSelf) continue;

			Rect NewRect = child.Rect;
			switch (m_Direction)
			{
				case Direction.Horizontal:
					// Horizontal skips only negative widths, so a zero-width child is still placed
					// at the current offset; vertical also skips zero heights.
					if (NewRect.width<0) continue;
					NewRect.x = Order;
					child.Rect = NewRect;
					// Widths 30 then 50 give x positions 0 and 30, leaving Order at 80.
					Order += NewRect.width;
					break;
				case Direction.Vertical:
					if (NewRect.height <= 0) continue;
					NewRect.y = Order;
					child.Rect = NewRect;
					Order += NewRect.height;
					break;
			}
		}
	}

	/*Overrides*/
	public override void LinkChild(UINode _Child)
	{
		base.LinkChild(_Child);
		_Child.OnChangeSize += CommitChanges;
	}

	/*Functions*/ 
	public void CommitChanges()
	{
		SortByOrder();
		switch (m_Direction)
		{
			case Direction.Horizontal:
				ApplyBoundChildRectToSelf(new Vector2(float.MaxValue, RectInLCS.yMin), new Vector2(float.MinValue, RectInLCS.yMax));
				break;
			case Direction.Vertical:
				ApplyBoundChildRectToSelf(new Vector2(RectInLCS.xMin, float.MaxValue), new Vector2(RectInLCS.xMax, float.MinValue));
				break;
		}
	}
}
