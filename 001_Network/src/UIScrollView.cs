/*
 * Draws a scroll indicator bar for the content of a UIDraggable. On each OnUpdate from the
 * draggable, UpdateScrollView compares the movable rect with this node's rect along one axis. It
 * then sizes and places the bar and makes it fully opaque. Update fades the bar out whenever the
 * draggable is not pressed. When the draggable is removed, the bar removes itself; DoDestroy drops
 * both subscriptions.
 */
using UnityEngine;

public class UIScrollView : UINode
{
	public enum Oreintation { Horizontal, Vertical }
	/// <summary>
	/// The alpha falls from 1 by this amount per Update, so the bar disappears after about ten
	/// frames without movement.
	/// </summary>
	private const float FADE_STEP = 0.1f;
	private const float MIN_SCROLL_SIZE = 50.0f;
	/// <summary>
	/// Used both as a cross-axis inset for the node offset and as the multiplier that shrinks the
	/// bar during overscroll.
	/// </summary>
	private const float KOEF_TO_SHRINK = 3.0f;

	private Oreintation m_Oreintation = Oreintation.Vertical;
	private UIDraggable m_Draggable = null;
	private float m_FadeKoef = 0.0f;

	private UIImage m_View = null;
	private UISize m_SpriteSize;

	public static UIScrollView Create(UINode _Group, string _ID, Rect _Rect, UIDraggable _Draggable, Vector2 _Offset, Oreintation _Oreintation = Oreintation.Vertical)
	{
		var instance = UITools.CreateObject<UIScrollView>(_Group, _ID);
		instance.Create(_Rect, _Draggable, _Offset, _Oreintation);
		return instance;
	}

	public static UIScrollView Create(UINode _Group, string _ID, Rect _Rect, UIDraggable _Draggable, Oreintation _Oreintation = Oreintation.Vertical)
	{
		return Create(_Group, _ID, _Rect, _Draggable, Vector2.zero, _Oreintation);
	}

	void Update()
	{
		// Stops once the coefficient goes negative; any scroll update resets it to 1 and starts
		// the fade again.
		if (m_Draggable.IsNotNULL() && !m_Draggable.Pressed && m_FadeKoef >= 0.0f)
		{
			m_FadeKoef -= FADE_STEP;
			UpdateFade();
		}	
	}

	protected override void DoDestroy()
	{
		if (m_Draggable.IsNotNULL())
		{
			// Unsubscribing keeps the draggable from calling back into a destroyed node.
			m_Draggable.OnUpdate -= OnDraggableOffsetUpdated;
			m_Draggable.OnRemove -= OnDraggableRemoved;
		}
		base.DoDestroy();
	}

	#region Private methods

	public void Create(Rect _Rect, UIDraggable _Draggable, Vector2 _Offset, Oreintation _Orentation = Oreintation.Vertical)
	{
		base.Create(_Rect);
		
		m_Draggable = _Draggable;
		Offset += _Offset;
		m_Oreintation = _Orentation;
		
		if (m_Oreintation == Oreintation.Horizontal)
		{
			Offset -= new Vector2(0, KOEF_TO_SHRINK);
			// The bar thickness is 7 in HD and 12 otherwise. Its length starts at 0 and is set by
			// UpdateScrollView.
			m_View = UIImage.Create(this, "scroll_view_horizontal", new Rect(0, 0, 0, AppConfig.IS_HD ? 7 : 12), AppConfig.IS_HD ? UIRender.GetStyle("scroll_view_horizontal_hd") : UIRender.GetStyle("scroll_view_horizontal"));
		}
		else
		{
			Offset -= new Vector2(KOEF_TO_SHRINK, 0);
			m_View = UIImage.Create(this, "scroll_view_vertical", new Rect(0, 0, AppConfig.IS_HD ? 7 : 12, 0), AppConfig.IS_HD ? UIRender.GetStyle("scroll_view_vertical_hd") : UIRender.GetStyle("scroll_view_vertical"));
		}

		if (m_Draggable.IsNotNULL())
		{
			m_Draggable.OnUpdate += OnDraggableOffsetUpdated;
			m_Draggable.OnRemove += OnDraggableRemoved;
		}

		UpdateScrollView();
	}

	void OnDraggableOffsetUpdated(bool _Instant)
	{
		UpdateScrollView();
	}

	void OnDraggableRemoved(UINode _node)
	{
		// Guards against the case where this node has already been destroyed when the event
		// arrives.
		if (this.IsNotNULL())
			Remove();
	}

	void UpdateScrollView()
	{
		if (m_Draggable.IsNotNULL() && m_Draggable.Movable.IsNotNULL())
		{
			Rect movableRect = m_Draggable.Movable.Rect;
		
			float containerSize;
			float movableSize;
			float movableOffset;
			float minOrthoSize;
			
			if (m_Oreintation == Oreintation.Vertical)
			{
				containerSize = Rect.height;
				movableSize = movableRect.height;
				movableOffset = movableRect.y;
				minOrthoSize = m_View.Rect.width;
			}
			else
			{
				containerSize = Rect.width;
				movableSize = movableRect.width;
				movableOffset = movableRect.x;
				minOrthoSize = m_View.Rect.height;
			}		

			// When the content fits there is nothing to scroll, and the bar keeps whatever size
			// and alpha it last had.
			if (movableSize <= containerSize)
				return;
		
			float minScrollSize = Mathf.Min(MIN_SCROLL_SIZE, containerSize);
			float scrollSize = 0.0f;
			if (movableSize != 0.0f)
				scrollSize = Mathf.Max(minScrollSize, containerSize * containerSize / movableSize);
		
			// Maps scroll distance onto bar travel. With an offset of -300, the result is (300 -
			// 100) × 300 / 600 = 100.
			float scrollOffset = (containerSize - scrollSize) * Mathf.Abs(movableOffset) / (movableSize - containerSize);

			if (containerSize > 0)
			{
				//    /|_| +- scrollSize   
				//   |  /|\                   
				// |  |_|_|_||-   init pos  
				// | |  |  |  |              
				// | |__|__|__|     
				//      | | |
				//      |_|_|_________
				//
				//                      |_| -still scroll size
				//    /|                /|\
				// |_|__               | |  +- still offset
				//      \ _|        || |  |
				//       \|||        \|_|_||- to avoid  
				//        \|_________|_|_|

				if (movableOffset > 0)
				{
					// The content is pulled past its start, so the bar is pinned to the start and
					// shrinks by three times the overscroll fraction. With an offset of 30 and a
					// container of 300, the length becomes 100 × (1 - 90/300) = 70. It never gets
					// shorter than the bar's thickness.
					scrollSize = Mathf.Max(minOrthoSize, scrollSize * (1 - movableOffset * KOEF_TO_SHRINK / containerSize));
					scrollOffset = 0.0f;
				}
				else if (containerSize > movableOffset + movableSize)
				{
					// The same shrinking applies when the content's end is pulled inside the
					// container; the bar is then pinned to the far end.
					scrollSize = Mathf.Max(minOrthoSize, scrollSize * (1 - (containerSize - (movableOffset + movableSize)) * KOEF_TO_SHRINK / containerSize));
					scrollOffset = containerSize - scrollSize;
				}
			}

			if (m_Oreintation == Oreintation.Vertical)
			{
				// The bar sits along the right edge for vertical scrolling and the bottom edge for
				// horizontal scrolling, and is never shorter than it is thick.
				scrollSize = Mathf.Max(scrollSize, m_View.Rect.width);
				float xOffset = Rect.width - m_View.Rect.width;
				m_View.Rect = new Rect(xOffset, scrollOffset, m_View.Rect.width, scrollSize);
			}
			else
			{
				scrollSize = Mathf.Max(scrollSize, m_View.Rect.height);
				float yOffset = Rect.height - m_View.Rect.height;
				m_View.Rect = new Rect(scrollOffset, yOffset, scrollSize, m_View.Rect.height);
			}

			// Full opacity after every update; Update then fades it while the draggable is
			// released.
			m_FadeKoef = 1.0f;
			UpdateFade();
		}
	}

	void UpdateFade()
	{
		Color col = m_View.Color;
		col.a = m_FadeKoef;
		m_View.Color = col;
	}

	#endregion
}
