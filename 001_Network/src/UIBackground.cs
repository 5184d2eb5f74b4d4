/*
 * Draws a tiled background image blended with a separately loaded spot texture through a custom
 * material. Create loads the spot texture from Resources and then calls the base image Create.
 * LoadMaterial supplies a factory that builds the material with a shader chosen from the spot
 * texture, then binds both textures and the bounding vector. After that, the main texture is
 * rebound whenever the sprite changes, and the bounding vector is refreshed before every render.
 */
using UnityEngine;

public class UIBackground : UIImage 
{
    private const string PROP_CHARACTER_TEX = "_SpotTex";

    private const string SHADER_SPOT_PATH = "UI/BackSpot";
    private const string SHADER_TILE_PATH = "UI/BackTile";
    const string SHADER_POSTFIX_BLEND = "_Blend";

    Texture2D m_SpotTex;

    public static UIBackground Create(UINode _Group, string _ID, Rect _Rect, UIStyle _Tile, string _SpotTex)
    {
        UIBackground background = UITools.CreateObject<UIBackground>(_Group, _ID);
        background.Create(_Rect, _Tile, _SpotTex);

        return background;
    }

    private void Create(Rect _Rect, UIStyle _Tile, string _SpotTex) 
    {
        // A missing texture is only logged. LoadShader then returns null, because it needs the
        // spot texture to choose a shader.
        m_SpotTex = Resources.Load(_SpotTex) as Texture2D;
        if(m_SpotTex == null)
            Print.LogError("Cant load spot texture: " + _SpotTex);

        base.Create(_Rect, UIStyleStateType.Normal, false, _Tile, true);
    }

    protected override void OnSpriteUpdate(UIAtlasRect _Sprite) 
    {
        base.OnSpriteUpdate(_Sprite);

        if(m_MaterialDescr != null && m_MaterialDescr.Material != null)
            SetupMainTex(m_MaterialDescr.Material);
    }

    protected override UIMaterial LoadMaterial()
    {
        // кастомный материал - нюанс, шейдеры подгружаем сами
        return new UISpecialMaterial((_Material) =>
        {
            Material material = new Material(LoadShader(_Material, _Material.ForceBlendMode));

            material.SetTexture(PROP_CHARACTER_TEX, m_SpotTex);
            SetupMainTex(material);

            SetupBounding(material);

            return material;
        }, 
        LoadShader, GetAttributes(), true);
    }

    /// <summary>
    /// Uses the spot shader when the spot texture has an alpha channel and the tile shader
    /// otherwise. Forced blend mode appends the blend suffix and marks the material as downgraded.
    /// </summary>
    private Shader LoadShader(UIMaterial _Material, bool _ForceBlendMode)
    {
        if(m_SpotTex != null)
        {
            string shader_name = m_SpotTex.HasAlpha() ? SHADER_SPOT_PATH : SHADER_TILE_PATH;

            if(_ForceBlendMode)
            {
                shader_name += SHADER_POSTFIX_BLEND;
                _Material.Downgraded = true;
            }

            return Shader.Find(shader_name);
        }

        return null;
    }

    void SetupBounding(Material _Material)
    {
        Vector3 scale = transform.lossyScale;
        // Scales the bounding vector's x and z components by scale.x and its y and w components by
        // scale.y. For example, scale (2,1) turns (10,20,30,40) into (20,20,60,40).
        _Material.SetVector("_Bounding", Vector4.Scale(m_Bounding.ToVector4(), new Vector4(scale.x, scale.y, scale.x, scale.y)));
    }

    void SetupMainTex(Material _Material)
    {
        // тут он=атлас может уже поменяться - проверяем
        if(Sprite != null && Sprite.Valid)
            _Material.SetTexture("_MainTex", Sprite.Atlas.Texture);
    }

    protected override void OnWillRenderObject()
    {
        base.OnWillRenderObject();

        // Re-applied before every render because lossyScale follows changes to the parents'
        // transforms.
        if(m_MaterialDescr != null && m_MaterialDescr.Material != null)
            SetupBounding(m_MaterialDescr.Material);
    }
}
