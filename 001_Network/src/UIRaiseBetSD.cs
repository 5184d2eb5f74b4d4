/// <summary>
/// Lays out and styles a raise-bet slider dialog by overriding base-class rectangles with fixed
/// pixel values and its styles with named UIRender styles. Most rectangles are constants, but the
/// transfer box follows the slider thumb through PercentValue. The left and right value rectangles
/// are cut from TransferPressed's rectangle. The slider style is built once and cached.
/// </summary>
public class UIRaiseBetSD : UIRaiseBet {
    public UIRaiseBetSD() {
    }

    private UIStyle m_SliderStyle;

    protected override UnityEngine.Rect SliderRect {
        get {
            // The slider starts 32 units plus AllinButtonExtension below the top of the local rect
            // and runs to its bottom.
            return UnityEngine.Rect.MinMaxRect(RectInLCS.xMin, RectInLCS.yMin + 32f + UIRaiseBet.AllinButtonExtension, RectInLCS.xMax, RectInLCS.yMax);
        }
    }

    protected override UnityEngine.Rect TransferPressedRect {
        get {
            // A 232x96 box, centred horizontally, whose y tracks the thumb. The track begins at
            // slider top plus half the thumb plus top padding and has length slider height minus
            // thumb height minus vertical padding, scaled by PercentValue. For y 100, thumb 40,
            // padding top 10 and vertical 20, height 300, PercentValue 0.5 and offset 0, that
            // gives 100+20+10+120-120 = 130.
            return new UnityEngine.Rect(RectInLCS.center.x - 116f, SliderRect.y + (ThumbHeight / 2f) + SliderPadding.top + ((SliderRect.height - ThumbHeight) - SliderPadding.vertical) * (float)PercentValue + SliderThumbStyle.ContentOffset.y - 120f, 232f, 96f);
        }
    }

    protected override UnityEngine.Rect TransferUnpressedRect {
        get {
            // Computed exactly as TransferPressedRect, so pressed and unpressed boxes coincide.
            return new UnityEngine.Rect(RectInLCS.center.x - 116f, SliderRect.y + (ThumbHeight / 2f) + SliderPadding.top + ((SliderRect.height - ThumbHeight) - SliderPadding.vertical) * (float)PercentValue + SliderThumbStyle.ContentOffset.y - 120f, 232f, 96f);
        }
    }

    protected override UnityEngine.Rect MinValueRect {
        get {
            // Fixed at y 475, against MaxValueRect's y 10; both are shifted by the same
            // AllinButtonExtension.
            return new UnityEngine.Rect(65f, 475f + UIRaiseBet.AllinButtonExtension, 102f, 43f);
        }
    }

    protected override UnityEngine.Rect MaxValueRect {
        get {
            return new UnityEngine.Rect(65f, 10f + UIRaiseBet.AllinButtonExtension, 102f, 43f);
        }
    }

    protected override UnityEngine.Rect ValueRectLeft {
        get {
            // The left part takes half the width plus 16; a 232-wide box gives 132.
            return new UnityEngine.Rect(TransferPressed.RectInLCS.x, TransferPressed.RectInLCS.y, TransferPressed.RectInLCS.width / 2f + 16f, TransferPressed.RectInLCS.height);
        }
    }

    protected override UnityEngine.Rect ValueRectRight {
        get {
            // The right part takes whatever width the left leaves, so 232 - 132 = 100 and the two
            // parts always fill the box.
            return new UnityEngine.Rect(TransferPressed.RectInLCS.x + ValueRectLeft.width, TransferPressed.RectInLCS.y, TransferPressed.RectInLCS.width - ValueRectLeft.width, TransferPressed.RectInLCS.height);
        }
    }

    protected override UIStyle RaiseBackgroundStyle {
        get {
            return UIRender.GetStyle("raise_background");
        }
    }

    protected override UIStyle MinMaxValueStyle {
        get {
            return UIRender.GetStyle("dialog_transfer_minmax_value");
        }
    }

    protected override UIStyle SliderStyle {
        get {
            // Created only on first access and cached in m_SliderStyle. The image name is cleared
            // on this new UIStyle, not on the object GetStyle returns.
            if (m_SliderStyle == null) {
                m_SliderStyle = new UIStyle(UIRender.GetStyle("raise_mark_empty"));
                m_SliderStyle.StateNormal.ImageName = null;
            }
            return m_SliderStyle;
        }
    }

    protected override UIStyle SliderThumbStyle {
        get {
            return UIRender.GetStyle("raise_thumb");
        }
    }

    protected override UIStyle ValueLeftStyle {
        get {
            return UIRender.GetStyle("dialog_transfer_value_left");
        }
    }

    protected override UIStyle ValueRightStyle {
        get {
            return UIRender.GetStyle("dialog_transfer_value_right");
        }
    }

    protected override UIStyle BalloonStyle {
        get {
            return UIRender.GetStyle("raise_balloon");
        }
    }

    protected override UIStyle UnpressedBackgroundStyle {
        get {
            return UIRender.GetStyle("raise_button_background");
        }
    }

    protected override UIStyle UnpressedLabelStyle {
        get {
            return UIRender.GetStyle("raise_button");
        }
    }

    protected override UIStyle AllinBalloonStyle {
        get {
            return UIRender.GetStyle("raise_balloon_allin_text");
        }
    }

    protected override UIStyle SliderFullStyle {
        get {
            return UIRender.GetStyle("raise_mark_filled");
        }
    }

    protected override UIStyle SliderEmptyStyle {
        get {
            return UIRender.GetStyle("raise_mark_empty");
        }
    }
}
