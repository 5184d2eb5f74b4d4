/*
 * Describes how a button's normal and hover sprites and texts fade as a hover phase runs from 0 to
 * 1, and where the hover image sits in drawing order. Each of the four parameters picks a curve,
 * and GetPhaseForParameter turns that curve and the current phase into an opacity-like value. The
 * static presets return ready-made combinations.
 */
using UnityEngine;

public class UIButtonHoverModificator
{
    public UIHoverParameter             NormalSpriteChangeParameter { get; set; }
    public UIHoverParameter             HoverSpriteChangeParameter  { get; set; }

    public UIHoverParameter             NormalTextChangeParameter   { get; set; }
    public UIHoverParameter             HoverTextChangeParameter    { get; set; }

    public UIHoverOrder                 HoverOrder                  { get; set; }

    public UIButtonHoverModificator()
    {}


    /// <summary>
    /// Turns the current phase into a value for one curve. The doubled curves clamp to the range
    /// 0..1. At phase 0.3, PHASE_DOUBLE gives 0.6 and ONE_MINUS_PHASE_DOUBLE gives 1. At phase 0.7
    /// they give 1 and 0.6. Unknown values fall back to 0.
    /// </summary>
    public float GetPhaseForParameter(float _CurrentPhase, UIHoverParameter _Parameter)
    {
        switch (_Parameter)
        {
            case UIHoverParameter.ZERO:
                return 0;
            case UIHoverParameter.ONE:
                return 1;
            case UIHoverParameter.PHASE:
                return _CurrentPhase;
            case UIHoverParameter.ONE_MINUS_PHASE:
                return 1 - _CurrentPhase;
            case UIHoverParameter.PHASE_DOUBLE:
                return Mathf.Clamp01(_CurrentPhase * 2);
            case UIHoverParameter.ONE_MINUS_PHASE_DOUBLE:
                return Mathf.Clamp01((1 - _CurrentPhase) * 2);
            default:
                return 0;
        }
    }


    /// <summary>
    /// Every preset getter builds a new instance, so changing one returned object does not affect
    /// later calls. Here the normal sprite and text stay full, the hover sprite fades in with the
    /// phase and the hover text stays hidden.
    /// </summary>
    public static UIButtonHoverModificator AppearingEffect
    {
        get
        {
            return new UIButtonHoverModificator()
            {
                NormalSpriteChangeParameter = UIHoverParameter.ONE,
                HoverSpriteChangeParameter  = UIHoverParameter.PHASE,
                NormalTextChangeParameter   = UIHoverParameter.ONE,
                HoverTextChangeParameter    = UIHoverParameter.ZERO,
                HoverOrder                  = UIHoverOrder.BELOW_LABEL,
            };
        }
    }

    /// <summary>
    /// Same curves as AppearingEffect; only the hover order differs.
    /// </summary>
    public static UIButtonHoverModificator BelowTextAppearingEffect
    {
        get
        {
            return new UIButtonHoverModificator()
            {
                NormalSpriteChangeParameter = UIHoverParameter.ONE,
                HoverSpriteChangeParameter = UIHoverParameter.PHASE,
                NormalTextChangeParameter = UIHoverParameter.ONE,
                HoverTextChangeParameter = UIHoverParameter.ZERO,
                HoverOrder = UIHoverOrder.BETWEEN_CONTENT,
            };
        }
    }

    /// <summary>
    /// Same curves again, with the hover image drawn above the label.
    /// </summary>
    public static UIButtonHoverModificator GlowEffect
    {
        get
        {
            return new UIButtonHoverModificator()
            {
                NormalSpriteChangeParameter = UIHoverParameter.ONE,
                HoverSpriteChangeParameter = UIHoverParameter.PHASE,
                NormalTextChangeParameter = UIHoverParameter.ONE,
                HoverTextChangeParameter = UIHoverParameter.ZERO,
                HoverOrder                  = UIHoverOrder.ABOVE_LABEL,
            }; 
        }
    }

    /// <summary>
    /// The hover sprite reaches full by phase 0.5. The normal sprite holds full until 0.5 and then
    /// fades to 0, so the two swap around the midpoint. The texts cross-fade linearly over the
    /// whole phase.
    /// </summary>
    public static UIButtonHoverModificator ReplaceEffect
    {
        get
        {
            return new UIButtonHoverModificator()
            {
                NormalSpriteChangeParameter = UIHoverParameter.ONE_MINUS_PHASE_DOUBLE,
                HoverSpriteChangeParameter = UIHoverParameter.PHASE_DOUBLE,
                NormalTextChangeParameter = UIHoverParameter.ONE_MINUS_PHASE,
                HoverTextChangeParameter = UIHoverParameter.PHASE,
                HoverOrder                  = UIHoverOrder.BELOW_LABEL,
            };
        }
    }

    /// <summary>
    /// Sprites and texts all cross-fade linearly between the normal and hover states.
    /// </summary>
    public static UIButtonHoverModificator DarkeningEffect
    {
        get
        {
            return new UIButtonHoverModificator()
            {
                NormalSpriteChangeParameter = UIHoverParameter.ONE_MINUS_PHASE,
                HoverSpriteChangeParameter = UIHoverParameter.PHASE,
                NormalTextChangeParameter = UIHoverParameter.ONE_MINUS_PHASE,
                HoverTextChangeParameter = UIHoverParameter.PHASE,
                HoverOrder = UIHoverOrder.BELOW_LABEL,
            };
        }
    }

    /// <summary>
    /// The normal sprite stays full while the hover image above the label fades in; only the text
    /// cross-fades.
    /// </summary>
    public static UIButtonHoverModificator DarkeningEffectForHoverImage
    {
        get
        {
            return new UIButtonHoverModificator()
            {
                NormalSpriteChangeParameter = UIHoverParameter.ONE,
                HoverSpriteChangeParameter = UIHoverParameter.PHASE,
                NormalTextChangeParameter = UIHoverParameter.ONE_MINUS_PHASE,
                HoverTextChangeParameter = UIHoverParameter.PHASE,
                HoverOrder = UIHoverOrder.ABOVE_LABEL,
            };
        }
    }
}
