/*
 * A list row that shows one server event. Create stores the event and its last-change time, then
 * RefreshView rebuilds the row's content from the event's own view. Setting Index runs
 * OnUpdateItem, which recolours the background for alternate rows and rebuilds the content only
 * when the event's DateOfLastChange differs from the stored time.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class UIEventItemView : UIObjectsListItem
{
    UIImage m_Background;
    /// <summary>
    /// Holds the event's DateOfLastChange as of the last successful build, so OnUpdateItem can tell
    /// when the event has changed.
    /// </summary>
    DateTime m_LastTime;
    ServerEventArgs m_Event;

    public static UIEventItemView Create(UINode _Group, string _ID, Rect _Rect, ServerEventArgs _Event)
    {
        var view = UITools.CreateObject<UIEventItemView>(_Group, _ID);
        view.Create(_Rect, _Event);
        return view;
    }

    public UIEventItemView()
    {
    }
    
    public ServerEventArgs Event { get { return m_Event; } }

    public override int Index
    {
        get { return base.Index;  }
        set
        {
            base.Index = value;
            // Re-running the update here keeps the alternating background in step when the row
            // moves in the list.
            OnUpdateItem();
        }        
    }
    
    public void Create(Rect _Rect, ServerEventArgs _Event)
    {
        base.Create(_Rect);
        m_Event = _Event;
        if (_Event != null)
        {
            m_LastTime = _Event.DateOfLastChange;
        }

        RefreshView();
    }

    void UpdateBackground()
    {
        if (m_Background.IsNULL())
            return;

        // Even and odd rows get different alpha values, so neighbouring rows stay visually
        // distinct under either skin.
        if (Index % 2 == 0)
        {
            m_Background.Color = Account.instance.EnableVipSkin ? new Color32(0, 0, 0, 130) : new Color32(15, 60, 91, 150);
        }
        else
        {
            m_Background.Color = Account.instance.EnableVipSkin ? new Color32(0, 0, 0, 100) : new Color32(15, 60, 91, 90);
        }
    }

    protected override void OnUpdateItem()
    {
        base.OnUpdateItem();

        UpdateBackground();
        
        if (Event == null)
            return;

        if (Event.DateOfLastChange != m_LastTime)
        {
            RefreshView();
        }
    }

    void RefreshView()
    {
        if (m_Event == null)
            return;

    Print.Log(string.Format("Refreshing view for {0} event with ID {1}", m_Event.Type, m_Event.ID));

        // Clears the old child nodes so that repeated refreshes do not stack duplicate content.
        RemoveAllNodes();
        var bg_advanced = UINode.Create(this, "background", RectInLCS, false);

        var padding = new RectOffset(10, 10, 0, 0);

        var event_view = m_Event.CreateView(this, padding.Remove(RectInLCS), UIContentStyle.List);
        if (event_view.IsNotNULL())
        {   
            // Also resizes the row itself: RectInLCS becomes the event view's rect widened by the
            // 10-unit side padding.
            m_Background = UIImage.Create(bg_advanced, "image", RectInLCS = padding.Add(event_view.Rect), UIRender.GetStyle("white_pattern"));
            UpdateBackground();

            // The stored time is updated only when a view was built, so a failed build is retried
            // on the next update.
            if (m_Event != null)
                m_LastTime = m_Event.DateOfLastChange;
        }
        else
        {
            Print.LogWarning("UIEventItemView: does bot have view for " + m_Event.GetType().ToString());
        }
    }

}
