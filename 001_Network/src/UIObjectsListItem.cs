/*
 * Base for list row views: it keeps the highlight flag, the index and query ID the list stamps on
 * it, and the tap callback the list assigns. A touch down inside the row takes UIRender.HotControl
 * and marks it pressed; being pressed adds TouchUp to SupportEvents so the release reaches the
 * row, and a release inside it calls the callback. Subclasses draw the highlight by overriding
 * OnUpdateItem.
 */
using System;
using UnityEngine;

public abstract class UIObjectsListItem : UINode
{
    private Action<UIObjectsListItem> m_Selector = null;

    /// <summary>
    /// Обработка выделения объекта.
    /// </summary>
    public bool Enabled
    {
        get
        {
            return m_Enabled;
        }
        set
        {
            // OnUpdateItem runs only on a real change, so setting the same value twice redraws
            // nothing.
            if (m_Enabled == value) return;
            m_Enabled = value;
            OnUpdateItem();
        }
    }

    public Action<UIObjectsListItem> Selector
    {
        get
        {
            return m_Selector;
        }
        set
        {
            m_Selector = value;
        }
    }

    private bool m_Pressed = false;
    public bool Pressed
    {
        get
        {
            return m_Pressed;
        }
        private set
        {
            if (m_Pressed == value) return;
            m_Pressed = value;
            // SupportEvents depends on Pressed, hence the invalidation.
            InvalidateSupportEvents();
        }
    }

    private int m_QueryID = 0;
    public int QueryID
    {
        get
        {
            return m_QueryID;
        }
        set
        {
            m_QueryID = value;
        }
    }

    private int m_Index = 0;
    public virtual int Index
    {
        get
        {
            return m_Index;
        }
        set
        {
            m_Index = value;
        }
    }

    private bool m_Enabled = false;

    /// <summary>
    /// Если изменилось состояние.
    /// </summary>
    protected virtual void OnUpdateItem()
    {

    }

    protected override void DoDisable()
    {
        base.DoDisable();
        // Clears the press so a row disabled while held does not keep TouchUp in its supported
        // events.
        Pressed = false;
    }

    public override UIEventType SupportEvents
    {
        get
        {
            UIEventType _EventType = base.SupportEvents | UIEventType.TouchDown;
            if (Pressed) _EventType |= UIEventType.TouchUp;
            return (_EventType);
        }
    }

    public override void OnProcessEvent(UIEvent _Event)
    {
        // Проверка выделения объекта.
        if (m_Selector != null)
        {
            // На объект нажали.
            if (_Event.ClearType == UIEventType.TouchDown)
            {
                if (RectInLCS.Contains(_Event.GetLocalPosition(transform)))
                {
                    UIRender.HotControl = UniqueID;
                    // Pressed is not set when IsCheck is true, though the hot control is still
                    // taken and the event used.
                    if (!_Event.IsCheck) Pressed = true;
                    UseEvent(_Event);
                }
            }
            // С объекта сняли.
            if (_Event.Type == UIEventType.TouchUp && UIRender.HotControl == UniqueID)
            {
                // Releasing always ends the press and frees the hot control; the callback fires
                // only if the touch is still inside the row.
                UIRender.HotControl = 0;
                Pressed = false;
                if (RectInLCS.Contains(_Event.GetLocalPosition(transform)))
                {
                    if (m_Selector != null) m_Selector(this);
                }
            }
        }
        base.OnProcessEvent(_Event);
    }
}
