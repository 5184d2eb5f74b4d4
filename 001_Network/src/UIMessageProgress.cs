/*
 * An image node drawn with the UI/Progress shader, whose fill amount and tint are driven through
 * the material's _Progress and _Color values. The atlas texture is bound when the material is
 * built and again whenever the sprite changes.
 */
using System;
using UnityEngine;

public class UIMessageProgress : UIImage
{
	public static UIMessageProgress Create(UINode _Group, string _ID, Rect _Rect, UIStyleStateType _StyleState, bool _IsFrame, UIStyle _Style)
	{
		UIMessageProgress Node = UITools.CreateObject<UIMessageProgress>(_Group, _ID);
		Node.Create(_Rect, _StyleState, _IsFrame, _Style, true);
		return Node;
	}

	/// <summary>
	/// Clamped to 0..1, and ignored until the material exists.
	/// </summary>
	public float Progress
	{
		set
		{
			if (m_MaterialDescr != null)
			{
				m_MaterialDescr.Material.SetFloat("_Progress", Mathf.Clamp01(value));
			}
		}
	}

	public Color Color
	{
		set
		{
			if (m_MaterialDescr != null)
			{
				m_MaterialDescr.Material.SetColor("_Color", value);
			}
		}
	}

	protected override void OnSpriteUpdate(UIAtlasRect _Sprite)
	{
		base.OnSpriteUpdate(_Sprite);

		if (Sprite.Valid && m_MaterialDescr != null)
		{
			SetupMainTex(m_MaterialDescr.Material);
		}
	}

	protected override UIMaterial LoadMaterial()
	{
		return new UISpecialMaterial((UIMaterial _Material) =>
		{
			Material Material = new Material(LoadShader(_Material, _Material.ForceBlendMode));
			SetupMainTex(Material);
			return Material;
		}
		, LoadShader, GetAttributes(), false);
	}

	private Shader LoadShader(UIMaterial _Material, bool _ForceBlendMode)
	{
		return Shader.Find("UI/Progress");
	}

	/// <summary>
	/// _MainTexSize holds the reciprocal of the atlas size; for example, a 1024 by 512 texture
	/// gives (1/1024, 1/512).
	/// </summary>
	private void SetupMainTex(Material _Material)
	{
		if (Sprite != null && Sprite.Valid)
		{
			_Material.SetTexture("_MainTex", Sprite.Atlas.Texture);
			_Material.SetVector("_MainTexSize", new Vector2(1.0f / Sprite.Atlas.Texture.width, 1.0f / Sprite.Atlas.Texture.height));
		}
	}
}
