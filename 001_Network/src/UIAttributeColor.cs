/*
 * Holds a node's own tint and combines it with the tints of ancestor nodes that carry this
 * attribute too. Prepare computes the combined color, may switch the material's shader as alpha
 * leaves or returns to 1, and stores the result as the material's fading color. Apply then sends
 * it to "_Color" only if it differs from the color the material last received.
 */
using UnityEngine;
//------------------------------------------------------------------------------
[UIAttribute.Register] public class UIAttributeColor : UIAttribute
{
    public static int ID;

    public UIAttributeColor(UINode _Root)
        : base(_Root)
    { }

    public override int TypeID { get { return ID; } }

    private Color                       m_Value = Color.white;
    /// <summary>
    /// Цвет без учета дерева иерархии.
    /// Для доступа к результирующему цвету используйте GetResultColor()
    /// </summary>
    public Color Value                              { get { return m_Value; } set { m_Value = value; } }
    /// <summary>
    /// Setting alpha rebuilds the color, so the red, green and blue parts keep their values.
    /// </summary>
    public float Alpha                              { get { return Value.a; } set { Value = new Color( Value.r, Value.g, Value.b, value ); } }
    
    public override void Prepare(UIMaterial _Material)
    {
        base.Prepare(_Material);

        Color resultColor = GetResultColor();
        // Shader switching happens only for materials that allow fallback, and the reload runs
        // only when the downgraded state flips: alpha 0.5 and then 0.4 reloads once.
        if (resultColor != _Material.Fading && _Material.CanFallback)
        {
            bool downgrade = !Mathf.Approximately(resultColor.a, 1f);
            if (downgrade != _Material.Downgraded)
                _Material.ReloadShader(downgrade);
            _Material.Downgraded = downgrade;
        }
        _Material.Fading = resultColor;
    }

    public override void Apply(UIMaterial _Material)
    {
        if (_Material.Fading != _Material.Color)
            _Material.Material.SetColor("_Color", _Material.Fading);
        _Material.Color = _Material.Fading;
    }



    public Color GetResultColor()
    {
        // Multiplies component by component down the chain: a parent whose result alpha is 0.5 and
        // an own alpha of 0.5 give 0.25.
        return GetParentColor() * Value;
    }

    private Color GetParentColor()
    {
        if (Root.IsNotNULL() && Root.Parent.IsNotNULL())
        {
            // When the parent node holds this same instance it counts as white, which ends the
            // recursion.
            UIAttributeColor colorAttribute = Root.Parent.GetAttribute(ID) as UIAttributeColor;
            if (colorAttribute != null && colorAttribute != this)
                return colorAttribute.GetResultColor();
            return Color.white;
        }
        return Color.white;
    }
}
