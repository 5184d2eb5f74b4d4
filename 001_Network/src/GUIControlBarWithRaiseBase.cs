/*
 * Builds a raise control for a bar node: a movable child node holding a custom raise button and a
 * UIRaiseBet slider, laid out so both fit one rectangle, then routes touch events to them.
 * Subclasses supply the bet range, the source rectangles and the button, and must run
 * CreateScreenButtons or CreateRaiseControl before events arrive, because event handling
 * dereferences ButtonRaise and RaiseControlSlider. On touch down over the button the node takes
 * UIRender.HotControl and either prepares a fixed bet, opens a one-time tutorial, or shows the
 * slider. On touch up it commits the slider amount or the prepared bet through RaiseOrBet.
 */
using System;
using UnityEngine;

public abstract class GUIControlBarWithRaiseBase : UINode
{
    public virtual UIButton ButtonRaise { get; set; }
    public virtual UINode RaiseMovingNode { get; set; }
    public UIRaiseBet RaiseControlSlider { get; set; }

    /// <summary>
    /// The slider opens at this value, so every raise starts from the range minimum.
    /// </summary>
    protected double Default { get { return Min; } }

    /// <summary>
    /// Set only by CreateRaiseControl: the moving node's origin minus the raise button's origin.
    /// </summary>
    public UnityEngine.Vector2 RaiseRootOffset { get; private set; }
    public UISize RaiseRectSize { get; private set; }
    /// <summary>
    /// Negated moving node offset, turning node-local positions back into the outer coordinate
    /// space.
    /// </summary>
    protected UnityEngine.Vector2 RaiseSliderOffset { get; private set; }

    /// <summary>
    /// Adds the three touch types so OnProcessEvent receives presses, drags and releases.
    /// </summary>
    public override UIEventType SupportEvents { get { return base.SupportEvents | UIEventType.TouchDown | UIEventType.TouchMove | UIEventType.TouchUp; } }

    protected abstract double Min { get; }
    protected abstract double Max { get; }

    /// <summary>
    /// RaiseControlRect is the slider area and RaiseRect the button area, in one shared coordinate
    /// space; CreateRaiseControl puts both inside a single node covering their union.
    /// </summary>
    public abstract Rect RaiseControlRect { get; }
    public abstract UINode RaiseButtonNode { get; }
    protected abstract Rect RaiseRect { get; }

    protected abstract UIButton CreateCustomRaiseButton(Rect _ButtonRect, UINode _Node);

    protected virtual void CreateScreenButtons()
    {
        CreateRaiseControl();
    }

    /// <summary>
    /// Takes the bounding box of both rects and makes positions relative to it. Example with
    /// RaiseControlRect (100,200,50,300), RaiseRect (90,480,80,40) and extension E: width is
    /// 170-90=80, height 520-200+E=320+E, node offset (90,200-E), button rect (0,280+E,80,40),
    /// slider rect (10,0,50,300+E).
    /// </summary>
    protected void CreateRaiseControl()
    {
        float max = Mathf.Max(RaiseControlRect.xMax, RaiseRect.xMax);
        float min = Mathf.Min(RaiseControlRect.x, RaiseRect.x);
        float width = max - min;
        max = Mathf.Max(RaiseControlRect.yMax, RaiseRect.yMax);
        min = Mathf.Min(RaiseControlRect.y, RaiseRect.y);
        // The extra AllinButtonExtension gives room past the smallest y, and the offset and slider
        // rect shift by the same amount so the slider grows into that room.
        float height = max - min + UIRaiseBet.AllinButtonExtension;
        Vector2 moveNodeOffset = new Vector2(Mathf.Min(RaiseControlRect.x, RaiseRect.x), Mathf.Min(RaiseControlRect.y, RaiseRect.y) - UIRaiseBet.AllinButtonExtension);
        Rect moveNodeRect = new Rect(0f, 0f, width, height);
        Rect buttonRect = new Rect(RaiseRect.x - moveNodeOffset.x, RaiseRect.y - moveNodeOffset.y, RaiseRect.width, RaiseRect.height);

        RaiseSliderOffset = new Vector2(-moveNodeOffset.x, -moveNodeOffset.y);
        RaiseRectSize = new UISize(moveNodeRect.width, moveNodeRect.height);
        Rect slideRect = new Rect(RaiseControlRect.x - moveNodeOffset.x, RaiseControlRect.y - moveNodeOffset.y - UIRaiseBet.AllinButtonExtension, RaiseControlRect.width, RaiseControlRect.height + UIRaiseBet.AllinButtonExtension);

        // The node is created with a zero-origin rect and placed through Offset, so the button and
        // slider rects computed above are relative to it.
        RaiseMovingNode = UINode.Create(RaiseButtonNode, "raise_root", moveNodeRect, false);
        RaiseMovingNode.Offset = moveNodeOffset;
        // In the example above this gives (0,-280-E).
        RaiseRootOffset = new Vector2(moveNodeOffset.x - RaiseRect.x, moveNodeOffset.y - RaiseRect.y);
        ButtonRaise = CreateCustomRaiseButton(buttonRect, RaiseMovingNode);

        // The slider's value callback goes through the virtual RaiseOrBet, so subclass overrides
        // receive slider picks too.
        RaiseControlSlider = UIRaiseBet.Create(RaiseMovingNode, "RaiseBet", slideRect, delegate(double value){RaiseOrBet(value);}, ButtonRaise);
    }

    public override void OnProcessEvent(UIEvent _Event)
    {
        Vector2 point = _Event.Position;
        if (RaiseButtonIsActive() && !DisableRaiseControl)
        {
            if (ButtonRaise.RectInWCS.Contains(point))
            {
                switch (_Event.Type)
                {
                    case UIEventType.TouchDown:
                    // A TouchDown carrying the Check flag takes HotControl and consumes the event
                    // but opens nothing.
                    case UIEventType.TouchDown | UIEventType.Check:
                        {
                            if (UIRender.HotControl == UniqueID)
                            {
                                Debug.LogError("Invalid state of event processing. ScreenPanel shouldn't be HotControl on TouchDown");
                                return;
                            }
                            UIRender.HotControl = UniqueID;

                            if (!_Event.IsCheck)
                            {
                                double bet = Default;

                                // With no range to choose from, the bet is fixed to Min and held
                                // until touch up instead of showing a slider.
                                if (Min >= Max)
                                {
                                    m_PreparedBet = Min;
                                    bet = m_PreparedBet.Value;
                                }
                                else if (!RaiseControlSlider.IsActiveSelf)
                                {
                                    // The preference key is written after the tutorial is created,
                                    // so it appears only once; HasTutorial lets subclasses turn it
                                    // off.
                                    if (!PlayerPrefsController.HasKey("RAISE_TUTORIAL_SEEN") && HasTutorial)
                                    {
                                        TimeoutForTutorial();
                                        UIRaiseTutorial.Create(RaiseControlSlider, bet, Max, ButtonRaise.RectInWCS);
                                        PlayerPrefsController.SetInt("RAISE_TUTORIAL_SEEN", 1);
                                    }
                                    else
                                    {
                                        ButtonRaise.AreaHovered();
                                        RaiseControlSlider.Show(Min, Max, bet);
                                    }
                                }
                                UseEvent(_Event);
                            }
                            else
                                UseEvent(_Event);
                        }
                        break;

                    case UIEventType.TouchUp:
                        {
                            // Only a release that follows this node's own press commits anything.
                            if (UIRender.HotControl == UniqueID)
                            {
                                UIRender.HotControl = 0;

                                ButtonRaise.AreaHoverEnded();
                                if (RaiseControlSlider.IsActiveSelf)
                                {
                                    // Normal state commits the rounded slider amount; any other
                                    // state only resets the slider to Normal without a bet.
                                    if (RaiseControlSlider.CurrentState == UIRaiseBet.State.Normal)
                                        RaiseOrBet(RaiseControlSlider.RoundedAmount);
                                    else
                                        RaiseControlSlider.CurrentState = UIRaiseBet.State.Normal;
                                }
                                else
                                {
                                    // The fixed bet from a single-value range is committed once
                                    // and then cleared.
                                    if (m_PreparedBet != null)
                                    {
                                        RaiseOrBet(m_PreparedBet.Value);
                                        m_PreparedBet = null;
                                    }
                                }
                            }
                        }
                        break;
                }
            }
            else if (UIRender.HotControl == UniqueID)
            {
                // The pointer left the button while this node held HotControl: release it, switch
                // an open slider to Fast, or drop a prepared bet so a later release commits
                // nothing.
                switch (_Event.Type)
                {
                    case UIEventType.TouchDown:
                    case UIEventType.TouchUp:
                    case UIEventType.TouchMove:
                        {
                            UIRender.HotControl = 0;
                            if (RaiseControlSlider.IsNotNULL() && RaiseControlSlider.IsActiveSelf)
                                RaiseControlSlider.CurrentState = UIRaiseBet.State.Fast;
                            else
                                m_PreparedBet = null;
                        }
                        break;
                }
            }
            else if (_Event.Type == UIEventType.TouchDown)
            {
                // A press elsewhere while the slider is open in Normal state hides it if the press
                // is outside the slider, and consumes the event.
                if (RaiseControlSlider.IsNotNULL() && RaiseControlSlider.IsActiveSelf && RaiseControlSlider.CurrentState == UIRaiseBet.State.Normal)
                {
                    if (!RaiseControlSlider.RectInWCS.Contains(point) && RaiseControlSlider.isActiveAndEnabled)
                    {
                        RaiseControlSlider.Hide();
                        base.OnProcessEvent(_Event);
                        UseEvent(_Event);
                    }
                }
            }

            // Every release clears the button hover, wherever it lands.
            if (_Event.Type == UIEventType.TouchUp)
                ButtonRaise.AreaHoverEnded();
        }
        base.OnProcessEvent(_Event);
    }

    /// <summary>
    /// This base version only hides the slider and clears the hover; overrides carry out the raise.
    /// </summary>
    protected virtual void RaiseOrBet(double _Amount)
    {
        if (RaiseControlSlider.IsActiveSelf)
            RaiseControlSlider.Hide();

        ButtonRaise.AreaHoverEnded();
    }

    protected abstract bool RaiseButtonIsActive();
    protected abstract void TimeoutForTutorial();

    protected virtual bool HasTutorial { get { return true; } }

    private bool m_DisableRaiseControl = false;
    /// <summary>
    /// Setting true hides the slider and the hover; any running tutorial is killed on every set,
    /// true or false.
    /// </summary>
    protected virtual bool DisableRaiseControl
    {
        get { return m_DisableRaiseControl; }
        set
        {
            m_DisableRaiseControl = value;
            if (value && RaiseControlSlider.IsActiveSelf)
                RaiseControlSlider.Hide();
            if (value)
                ButtonRaise.AreaHoverEnded();
            if (UIRaiseTutorial.InProgress)
                UIRaiseTutorial.KillTutorial();
        }
    }

    /// <summary>
    /// Null means no bet is waiting for touch up.
    /// </summary>
    private double? m_PreparedBet;
}
