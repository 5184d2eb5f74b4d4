/*
 * Draws one dot per page of a UIDraggable and highlights the dot of the page closest to the view.
 * Update checks every frame whether the page count changed and rebuilds the dots when it has. The
 * draggable's OnUpdate event, subscribed in Create and removed in DoDestroy, reselects the dot on
 * movement. m_Closest caches the last selected page, so an unchanged position costs no work.
 */
using System.Collections.Generic;
using UnityEngine;

// active page indicator
public class UIPageDots : UINode
{
    #region variables
    private UIDraggable m_Draggable;

    private int m_PagesQty;
    private UINode m_Closest;
    #endregion

    #region methods 
    public static UIPageDots Create(UINode _Group, string _ID, Rect _Rect, UIDraggable _Draggable)
    {
        var _Node = UITools.CreateObject<UIPageDots>(_Group, _ID);
        _Node.Create(_Rect, _Draggable);
        return (_Node);
    }

    private void Update()
    {
        UpdatePagesQuantity();
    }

    protected override void DoDestroy()
    {
        base.DoDestroy();

        if (m_Draggable.IsNotNULL())
            m_Draggable.OnUpdate -= OnDraggableOffsetUpdated;
    }

    private void OnDraggableOffsetUpdated(bool _Instant)
    {
        UpdatePageSelected();
    }

    public void Create(Rect _Rect, UIDraggable _Draggable)
    {
        Create(_Rect);
        m_Draggable = _Draggable;

        UpdatePagesQuantity();
        // Needed when there are no pages, since UpdatePagesQuantity returns early while the count
        // still equals its initial 0.
        UpdatePageSelected();

        if (m_Draggable.IsNotNULL())
            m_Draggable.OnUpdate += OnDraggableOffsetUpdated;
    }

    private void UpdatePagesQuantity()
    {
        if (m_Draggable.Movable.transform.childCount == m_PagesQty)
            return;

        m_PagesQty = m_Draggable.Movable.transform.childCount;
        // Resetting the cache forces UpdatePageSelected to restyle the freshly built dots.
        m_Closest = null;

        RemoveAllNodes();

        // A single page shows no dots.
        if (m_PagesQty > 1)
        {
            // Dots are 8 wide on a 16 pitch, and the +4 centers each dot in its slot. Five pages
            // on a 200-wide node make an 80-wide row whose first dot is at x+64.
            Rect _Rect = new Rect(RectInLCS.x + (RectInLCS.width - (m_PagesQty * 16)) / 2f + 4f, RectInLCS.y + (RectInLCS.height - 8f) / 2f, 8f, 8f);
            for (int i = 0; i < m_PagesQty; ++i)
            {
                UIImage.Create(this, "bonus_dot_" + i, _Rect, UIRender.GetStyle("page_dot"));
                _Rect.x += 16;
            }
        }
        UpdatePageSelected();
    }

    private void UpdatePageSelected()
    {
        UINode _Closest = m_Draggable.GetClosestChild();
        // Nothing to do while the same page stays closest.
        if (_Closest.IsEqual(m_Closest))
            return;

        m_Closest = _Closest;

        List<UINode> _Childs = m_Draggable.Movable.GetChilds();

        // Stays -1 when no page is closest or it is not found, which leaves every dot in the
        // default state.
        int _ClosestIndex = -1;
        if (m_Closest.IsNotNULL())
        {
            for (int j = 0; j < _Childs.Count; j++)
            {
                if (_Childs[j].IsEqual(_Closest))
                {
                    _ClosestIndex = j;
                    break;
                }
            }
        }

        List<UINode> _DotChilds = GetChilds();
        // Dot i matches page i because the dots are this node's only children, created in page
        // order.
        for (int i = 0; i < _DotChilds.Count; ++i)
        {
            if (_DotChilds[i] is UIImage)
            {
                UIImage _Dot = _DotChilds[i] as UIImage;
                _Dot.State = (i == _ClosestIndex) ? UIStyleStateType.Active : UIStyleStateType.Default;
            }
        }
    }
    #endregion
}
