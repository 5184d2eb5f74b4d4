/*
 * Wraps its children horizontally within its own width, giving an endless carousel when the parent
 * is a draggable view. Creation hooks UpdateElements into the draggable's update event and lifts
 * its drag restriction; destruction unhooks it.
 */
using UnityEngine;

/// <summary>
/// Circle list view.
/// </summary>
public class UICircleList : UINode
{
	private const float RESETOFFSET_LIMIT = 1000.0f;
	
	/// <summary>
	/// Create an instance.
	/// </summary>
	/// <param name="_Group">Parent view.</param>
	/// <param name="_ID">Unique ID.</param>
	/// <param name="_Rect">Position.</param>
	/// <returns>Instance.</returns>
	public static UICircleList Create(UINode _Group, string _ID, Rect _Rect)
	{
		UICircleList list = UITools.CreateObject<UICircleList>(_Group, _ID);
		list.Create(_Rect);
		
		return list;
	}

	protected override void DoDestroy()
	{
		base.DoDestroy();
		
		if(Parent.IsNotNULL())
		{
			if(Parent is UIDraggable)
			{
				((UIDraggable)Parent).OnUpdate -= UpdateElements;
			}
		}
	}
	
	public override void Create(Rect _Rect)
	{
		base.Create(_Rect);
		
		OptimizeStrategy = UIOptimizeStrategy.Parallel;
		
		if (Parent is UIDraggable)
		{
			UIDraggable draggable = Parent as UIDraggable;
			
			draggable.OnUpdate += UpdateElements;
			draggable.Restrict = false;
		}
	}
	
	private void ResetOffset()
	{
		if (Parent.IsNotNULL())
		{
			if (Parent is UIDraggable)
			{
				Vector2 offset = (Parent as UIDraggable).Movable.Offset;
				
				// Once the horizontal drag offset passes 1000, the offset is moved into the
				// children's offsets and the draggable is set back by the same amount.
				if (Mathf.Abs(offset.x) > RESETOFFSET_LIMIT)
				{
					foreach (var child in GetChilds())
					{
						child.Offset += offset;
					}
					
					(Parent as UIDraggable).UpdateOffsetWithSpringTarget(new Vector2(-offset.x, -offset.y), false);
				}
			}
		}
	}
	
	private void UpdateElements(bool _Instant)
	{
		float totalW = RectInLCS.width;
		
		foreach (var child in GetChilds())
		{
			if (child.IsNotNULL())
			{
				Vector2 parentSize = (Offset - child.RectInLCS.GetSize() * 0.5f);
				Vector2 offset = child.Offset + parentSize;
				
				// Mathf.Repeat wraps each child's centre into minus half to plus half of the
				// width. With width 1000, a centre at 600 wraps to -400.
				offset.x = Mathf.Repeat(offset.x + totalW * 0.5f, totalW) - totalW * 0.5f;
				
				child.Offset = offset - parentSize;
			}
		}
		
		if (Parent.IsNotNULL())
		{
			// Widens the touch area to the parent's rect.
			TouchOffset = new RectOffs(
				Parent.RectInLCS.xMin - Rect.xMin, 
				Parent.RectInLCS.xMax - Rect.xMax, 
				Parent.RectInLCS.yMin - Rect.yMin, 
				Parent.RectInLCS.yMax - Rect.yMax
				);
		}
	}
}
