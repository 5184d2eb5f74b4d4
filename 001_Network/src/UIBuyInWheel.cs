/*
 * Builds a horizontally scrolling wheel of bet choices. Create centers a wheel image sized from
 * its style's sprite, places a clipped draggable strip inside it, lets the subclass fill that
 * strip through CreateLabels, and then adds left and right arrow buttons and a shadow image. The
 * draggable's begin, update and finish events go to three virtual hooks. The update hook tracks
 * the UniqueID of the child nearest the center and plays a tick when that id changes during a
 * non-instant move. GetCurrentWheelText reads that same nearest child as text.
 */
using UnityEngine;

public abstract class UIBuyInWheel : UINode
{
    protected UIBuyInWheel()
    {
        // -1 means no child has been seen yet, so the first non-instant update that finds a child
        // with another id plays the tick.
        m_CurrentID = -1;
    }
    public UIDraggable Draggable
    {
        get;
        protected set;
    }

    protected UINode WheelNode
    {
        get;
        private set;
    }

    public override void Create(Rect _Rect)
    {
        base.Create(_Rect);

        var style = AppConfig.IS_HD ? UIRender.GetStyle("lobby_bets_wheel_hd") : UIRender.GetStyle("lobby_bets_wheel");
        if (style == null)
        {
            Print.LogError("Can't get bets style!");
        }
        else
        {
            if (style.StateNormal.ImageName == null)
            {
                Print.LogError("Bets style doesn't have a sprite! Spritename: " + style.StateNormal.ImageName);
            }
        }

        // Centers the wheel in this node: a 300-wide node with a 200-wide sprite gives x = 0.5 *
        // (300 - 200) = 50.
        var sz0 = .5f * (RectInLCS.width - style.SpriteSize.width);
        var sz1 = .5f * (RectInLCS.height - style.SpriteSize.height);
        var sz2 = style.SpriteSize.width;
        var sz3 = style.SpriteSize.height;

        var wheelRect = new Rect(sz0, sz1, sz2, sz3);
        WheelNode = Create(this, "wheel", wheelRect);
        WheelNode.TouchOffset = new RectOffs(-15, 15, -15, 15);
        UIImage.Create(WheelNode, "wheel", WheelNode.RectInLCS, style);

        const float margin = 68;
        // The strip is narrower than the wheel and centered in it. For a 300-wide wheel in the
        // non-HD case, width = 196 and x = (300 - 196) * 0.5 = 52.
        var width = AppConfig.IS_HD ? WheelNode.RectInLCS.width - margin : WheelNode.RectInLCS.width - 104;
        const float hoverPaddingVert = 10;
        var rect = new Rect((WheelNode.RectInLCS.width - width) * 0.5f, 0f, width, WheelNode.RectInLCS.height);
        // The strip extends half its height beyond the wheel on both edges, less 10 on each side.
        // For a 60-tall wheel, yMin = 0 - 30 + 10 = -20 and yMax = 60 + 30 - 10 = 80.
        Draggable = UIDraggable.Create(WheelNode, "draggable", Rect.MinMaxRect(rect.xMin, rect.yMin - rect.height / 2f + hoverPaddingVert, rect.xMax, rect.yMax + rect.height / 2f - hoverPaddingVert), new Vector2(1f, 0f), true);
        Draggable.EnableAttribute(UIAttributeClipping.ID, true);
        Draggable.OnBegin += OnMoveBegan;
        Draggable.OnUpdate += OnMoveUpdate;
        Draggable.OnFinish += OnMoveFinished;
        // The subclass adds its items only after the handlers are attached.
        // ApplyBoundChildRectToSelf runs afterwards, so it sees the children CreateLabels added.
        CreateLabels();
        Draggable.Movable.ApplyBoundChildRectToSelf();

        var buttonSize = AppConfig.IS_HD ? new Vector2(46, 32) : new Vector2(50, 44);
        var buttonOffsetLeft = AppConfig.IS_HD ? new Vector2(0, 0) : new Vector2(5, -3);
        var buttonOffsetRight = AppConfig.IS_HD ? new Vector2(0, 0) : new Vector2(-4, -3);

        var arrowPadding = new Vector2(15, 30);


        // The arrow's hit rect is grown by arrowPadding and shifted left by 15 and up by 15, so it
        // reaches past the wheel's edge. For the non-HD case with a 60-tall wheel, y = 60 - 44 - 3
        // - 15 = -2.
        UIButton.Create(WheelNode, "scroll_bets_left", new Rect(buttonOffsetLeft.x - (arrowPadding.x),
            WheelNode.RectInLCS.height - (buttonSize.y) + buttonOffsetLeft.y - (arrowPadding.y / 2),
            buttonSize.x + arrowPadding.x, 
            buttonSize.y + arrowPadding.y), string.Empty, true,
            AppConfig.IS_HD
                ? UIRender.GetStyle("lobby_control_bets_wheel_button_left_hd")
                : UIRender.GetStyle("lobby_control_bets_wheel_button_left"), () =>
            {
                var childrans = Draggable.Movable.GetChilds();
                // Starts at index 1: if the target is the first child, or is not found, no
                // recentering happens.
                for (var i = 1; i < childrans.Count; i++)
                {
                    if (childrans[i].IsEqual(Draggable.Target))
                    {
                        Draggable.Recenter(childrans[i - 1], false);
                        break;
                    }
                }
            }, UIButtonHoverModificator.AppearingEffect);


        UIButton.Create(WheelNode, "scroll_bets_right", new Rect(WheelNode.RectInLCS.width - buttonSize.x + buttonOffsetRight.x,
            WheelNode.RectInLCS.height - (buttonSize.y) + buttonOffsetRight.y - (arrowPadding.y / 2),
            buttonSize.x + arrowPadding.x,
            buttonSize.y + arrowPadding.y), string.Empty, true,
            AppConfig.IS_HD
                ? UIRender.GetStyle("lobby_control_bets_wheel_button_right_hd")
                : UIRender.GetStyle("lobby_control_bets_wheel_button_right"), () =>
            {
                var childrans = Draggable.Movable.GetChilds();
                // Mirrors the left arrow and stops one short of the end, so the last child has no
                // next item to move to.
                for (var i = 0; i < childrans.Count - 1; i++)
                {
                    if (childrans[i].IsEqual(Draggable.Target))
                    {
                        Draggable.Recenter(childrans[i + 1], false);
                        break;
                    }
                }
            }, UIButtonHoverModificator.AppearingEffect);

        var shadowStyle = AppConfig.IS_HD
            ? UIRender.GetStyle("lobby_control_bets_wheel_shadow_hd")
            : UIRender.GetStyle("lobby_control_bets_wheel_shadow");
        var shadow = UIImage.Create(WheelNode, "shadow",
            new Rect((WheelNode.RectInLCS.width - shadowStyle.SpriteSize.width) / 2,
                (WheelNode.RectInLCS.height - shadowStyle.SpriteSize.height) / 2, shadowStyle.SpriteSize.width,
                shadowStyle.SpriteSize.height), shadowStyle);
        // The shadow is created last and set to take no input, so it doesn't block the draggable
        // or the arrows.
        shadow.IgnoreEvents = true;
    }

    protected override void DoDestroy()
    {
        // Draggable is assigned only in Create, so the guard covers a node destroyed before Create
        // ran.
        if (Draggable.IsNotNULL())
        {
            Draggable.OnBegin -= OnMoveBegan;
            Draggable.OnFinish -= OnMoveFinished;
            Draggable.OnUpdate -= OnMoveUpdate;
        }

        base.DoDestroy();
    }

    protected abstract void CreateLabels();

    protected virtual void OnMoveBegan(bool _Instant)
    {
    }

    protected virtual void OnMoveFinished(bool _Instant)
    {
    }

    protected virtual void OnMoveUpdate(bool _Instant)
    {
        if (Draggable.IsNotNULL())
        {
            var closest = Draggable.GetClosestChild();
            if (closest.IsNotNULL())
            {
                var newId = closest.UniqueID;
                // Instant moves update the id silently, so only a visible move past an item ticks.
                if (!_Instant && newId != m_CurrentID)
                {
                    SoundManager.instance.PlayCommonSfx("WheelTick");
                }
                m_CurrentID = newId;
            }
        }
    }

    /// <summary>
    /// Returns the nearest child's Text if it is a UIText, or its CategoryName if it is a
    /// UIBuyinView. Otherwise, or when there is no draggable or no nearest child, it returns an
    /// empty string.
    /// </summary>
    protected string GetCurrentWheelText()
    {
        if (Draggable.IsNotNULL())
        {
            var closest = Draggable.GetClosestChild();
            if (closest as UIText != null)
            {
                var closestView = closest as UIText;
                if (closestView.IsNotNULL())
                {
                    return closestView.Text;
                }
            }

            if (closest as UIBuyinView != null)
            {
                var closestView = closest as UIBuyinView;
                if (closestView.IsNotNULL())
                {
                    return closestView.CategoryName;
                }
            }
        }

        return string.Empty;
    }

    /// <summary>
    /// UniqueID of the child found nearest the center on the latest update.
    /// </summary>
    private int m_CurrentID;
}
