/*
 * Base for a table card inside a draggable lobby list; the card shrinks as it moves away from the
 * list's centre. Create stores the scale, settings and controller, and builds a pivot node with
 * moving and scale attributes plus an origin child for content. It also subscribes UpdateScale to
 * the list's updates, and DoDestroy removes that subscription. A tap on a disabled card recenters
 * the list on it; on an enabled card, a double tap opens the view. Subclasses implement DoPlay and
 * DoView and use ScaleRect to place their content.
 */
using UnityEngine;
using System;

abstract class UIBaseTableView : UITableItem 
{
    public const float STANDARD_WIDTH = 600.0f;
    public const float STANDARD_HEIGHT = 447.0f;

    protected const float MIN_PHASE_VALUE = 0.010f;

    private Action m_Select;

    private UIDraggable m_List;

    protected bool m_Enabled;
    public bool Enabled { get { return m_Enabled; } }

    protected float m_Phase = 1.0f;

    public UINode Origin { get; private set; }

    private UINode m_Pivot;

    private float m_LastTapTime = 0.0f;

    private Vector2 m_ScaleOffset;

    private UILobbyController.UISettings m_Settings;
    public UILobbyController.UISettings Settings { get { return m_Settings; } }

    protected UILobbyController Controller { get; private set; }

    protected float Scale { get; private set; }

    private UIAttributeScale m_Scale;

    protected UIStyle AvatarStyle { get { return AppConfig.IS_HD? UIRender.GetStyle("lobby_mini_avatar_hd") : UIRender.GetStyle("lobby_mini_avatar"); } }

    public virtual void EnableCtrls(bool _Enable, float _Phase = MIN_PHASE_VALUE)
    {
        if (m_Enabled == _Enable && m_Phase == _Phase)
            return;

        m_Enabled = _Enable;
        bool forceUpdate = m_Enabled != _Enable;

        if(!forceUpdate && m_Enabled)
        {
            if (m_Phase < _Phase)
                m_Phase = _Phase;
        }
        else
            m_Phase = _Phase;
    }

    public void UpdateScale(bool _Instant)
    {
        // Ignores calls once the list or this node has been destroyed.
        if (m_List.IsNULL() || this.IsNULL())
            return;

        if(m_Scale != null)
            m_Scale.Value = GetScale();
    }

    protected override void DoDestroy()
    {
        base.DoDestroy();
        
        if(m_List.IsNotNULL())
            m_List.OnUpdate -= UpdateScale;
    }

    protected virtual float GetScale()
    {
        Vector2 pos = m_List.RectInWCS.center;
        Vector2 center = RectInWCS.center;

        // The scale falls linearly from 1 at the list centre to 0.8 when the horizontal distance
        // reaches half this card's width, then stays at 0.8. For example, width 600 and offset 150
        // give 1 - 0.2*0.5 = 0.9.
        return 1.0f - 0.2f * Mathf.Min(1.0f, Mathf.Abs(pos.x - center.x) / (RectInLCS.width * 0.5f));
    }

    protected virtual void Create(Rect _Rect, float _Scale, UILobbyController.UISettings _Settings, UIDraggable _List, UILobbyController _Controller)
    {
        base.Create(_Rect);

        Controller = _Controller;

        Scale = _Scale;

        m_Settings = _Settings;
        // Half the width and height lost at this scale, multiplied by the scale again. For
        // example, Scale 0.5 gives (600*0.5*0.5/2, 447*0.5*0.5/2) = (75, 55.875).
        m_ScaleOffset = new Vector2(STANDARD_WIDTH * (1.0f - Scale) * Scale / 2.0f, STANDARD_HEIGHT * (1.0f - Scale) * Scale / 2.0f);

        m_List = _List;

        // Selecting a disabled card asks the list to recenter on it, guarded in case either has
        // been destroyed.
        m_Select = delegate()
        {
            if(_List.IsNotNULL() && this.IsNotNULL())
                _List.Recenter(this);
        };

        if(m_List.IsNotNULL())
            m_List.OnUpdate += UpdateScale;

        m_Pivot = UINode.Create(this, "pivot", RectInLCS, true);
        m_Pivot.EnableAttribute(UIAttributeMoving.ID, true);
        m_Pivot.EnableAttribute(UIAttributeScale.ID, true);
        // Cached so UpdateScale can set the value on each list update without looking the
        // attribute up.
        m_Scale = m_Pivot.GetAttribute(UIAttributeScale.ID) as UIAttributeScale;

        Origin = UINode.Create(m_Pivot, "origin", m_Pivot.RectInLCS, false);

        // Applies the initial distance-based scale right away.
        UpdateScale(false);
    }

    protected void TapToTable()
    {
        if (m_Enabled)
        {
            // Two taps on an enabled card within 0.3 seconds open the view. Every tap restarts the
            // timing.
            if (Time.time - m_LastTapTime < 0.3f)
                DoView();

            m_LastTapTime = Time.time;
        }
        else
            if (m_Select != null)
                m_Select();
    }

    protected Rect ScaleRect(Rect _Rect)
    {
        Rect rect = _Rect;
        if(Scale == 1.0f)
            return rect;

        rect.width *= Scale;
        rect.height *= Scale;

        // Scales the rect position about the card centre and then subtracts m_ScaleOffset. For
        // example, Scale 0.5 on a 600-wide card maps x=100 to 300+(100-300)*0.5 = 200, then to
        // 200-75 = 125.
        rect.x = RectInLCS.width * 0.5f + (_Rect.x - RectInLCS.width * 0.5f) * Scale;
        rect.y = RectInLCS.height * 0.5f + (_Rect.y - RectInLCS.height * 0.5f) * Scale;

        rect.x -= m_ScaleOffset.x;
        rect.y -= m_ScaleOffset.y;

        return rect;
    }

    protected abstract void DoPlay();
    protected abstract void DoView();
}
