using System;
using UnityEngine;

/// <summary>
/// Material a node builds itself (custom shader and properties). It belongs to that node, so it
/// is never shared with another.
/// </summary>
public class UISpecialMaterial : UIMaterial
{
	private readonly Func<UIMaterial, Material> m_Create;
	private readonly Func<UIMaterial, bool, Shader> m_LoadShader;
	private Material m_Material;

	public UISpecialMaterial(Func<UIMaterial, Material> _Create, Func<UIMaterial, bool, Shader> _LoadShader, UIAttribute[] _Attributes, bool _CanFallback = false) : base(_Attributes)
	{
		m_Create = _Create;
		m_LoadShader = _LoadShader;
		CanFallback = _CanFallback;
	}

	public override Material Material
	{
		get
		{
			if (m_Material == null && m_Create != null)
				m_Material = m_Create(this);
			return m_Material;
		}
	}

	public override bool IsSame(UIMaterial _Material)
	{
		return ReferenceEquals(_Material, this);
	}

	// Without a loader the material keeps the shader it was made with.
	protected override Shader LoadShader(bool _ForceBlendMode)
	{
		if (m_LoadShader != null)
			return m_LoadShader(this, _ForceBlendMode);
		return Material != null ? Material.shader : null;
	}
}
