using UnityEngine;

/// <summary>
/// Material of one shader type over one texture. Shaders are "UI/<type>", with "Clip" (stencil)
/// or "Clip_NoStencil" (clip texture) when the node is clipped; an opaque material falls back to
/// the blend shader while the node is faded.
/// </summary>
public class UISimpleMaterial : UIMaterial
{
	private readonly UIShaderType m_ShaderType;
	private readonly Texture m_Texture;
	private Material m_Material;

	public UISimpleMaterial(UIShaderType _ShaderType, Texture _Texture, UIAttribute[] _Attributes) : base(_Attributes)
	{
		m_ShaderType = _ShaderType;
		m_Texture = _Texture;
		CanFallback = _ShaderType == UIShaderType.Opaque;
	}

	public UIShaderType ShaderType { get { return m_ShaderType; } }

	public override Material Material
	{
		get
		{
			if (m_Material == null)
			{
				m_Material = new Material(LoadShader(ForceBlendMode));
				m_Material.name = "UI " + m_ShaderType;
				m_Material.mainTexture = m_Texture;
			}
			return m_Material;
		}
	}

	public override bool IsSame(UIMaterial _Material)
	{
		UISimpleMaterial other = _Material as UISimpleMaterial;
		return other != null && base.IsSame(_Material) && other.m_ShaderType == m_ShaderType && other.m_Texture == m_Texture;
	}

	protected override Shader LoadShader(bool _ForceBlendMode)
	{
		UIShaderType type = m_ShaderType;
		if (_ForceBlendMode && type == UIShaderType.Opaque)
		{
			type = UIShaderType.Blend;
			Downgraded = true;
		}
		string name = "UI/" + type;
		UIAttribute clipping = Attributes[UIAttributeClipping.ID];
		if (clipping != null && clipping.Root.IsNotNULL() && clipping.Root.IsEnabledAttribute(UIAttributeClipping.ID))
		{
			UseTexClip = !AppConfig.SUPPORT_STENCIL_BUFFER || _ForceBlendMode;
			name += UseTexClip ? "Clip_NoStencil" : "Clip";
		}
		return Shader.Find(name);
	}
}
