/*
 * Image drawn with circle shaders. LoadMaterial picks a plain, stencil-clipped or texture-clipped
 * circle shader, and before each render the material receives the image's centre and size. The
 * outline colour is kept in a field and pushed into the material whenever it is set or the
 * material is created.
 */
using UnityEngine;


/// <summary>
/// Circle image.
/// </summary>
public class UICircleImage : UIImage
{
	private Color m_OutlineColor;
	
	public static UICircleImage Create(UINode _Group, string _ID, Rect _Rect, UIStyle _Style, bool _AlwaysOnScreen = true)
	{
		UICircleImage image = UITools.CreateObject<UICircleImage>(_Group, _ID);
		image.Create(_Rect, _Style, _AlwaysOnScreen);
		return image;
	}

	/// <summary>
	/// Sets the color of the outline.
	/// </summary>
	/// <value>The color of the outline.</value>
	public Color OutlineColor
	{
		get
		{
			return m_OutlineColor;
		}
		
		set
		{
			m_OutlineColor = value;
			
			SetOutlineColor();
		}
	}

	protected override void OnWillRenderObject()
	{
		base.OnWillRenderObject();
		
		if (this.IsNotNULL() && m_MaterialDescr != null && m_MaterialDescr.Material != null)
		{
			// Under a non-uniform world scale, the centre and size are passed multiplied by the x
			// and y scale; otherwise the local rect values are passed unchanged.
			bool scaleNotUniformForMaterial = !Mathf.Approximately(transform.lossyScale.x, transform.lossyScale.y) ||
				!Mathf.Approximately(transform.lossyScale.x, transform.lossyScale.z) ||
				!Mathf.Approximately(transform.lossyScale.y, transform.lossyScale.z);
			
			if (scaleNotUniformForMaterial)
			{
				m_MaterialDescr.Material.SetVector("_MeshCenter", new Vector4(
					transform.lossyScale.x * RectInLCS.center.x,
					transform.lossyScale.y * RectInLCS.center.y,
					transform.lossyScale.x * RectInLCS.width,
					transform.lossyScale.y * RectInLCS.height));
			}
			else
			{
				m_MaterialDescr.Material.SetVector("_MeshCenter", new Vector4(RectInLCS.center.x, RectInLCS.center.y,
					RectInLCS.width, RectInLCS.height));
			}
			
			// _ScreenSize is the larger side of the rect, never below 1.
			float _size = Mathf.Max(RectInLCS.width, RectInLCS.height);
			
			m_MaterialDescr.Material.SetFloat("_ScreenSize", Mathf.Max(1.0f, _size));
		}
	}
	
	private void Create(Rect _Rect, UIStyle _Style, bool _AlwaysOnScreen)
	{
		base.Create(_Rect, UIStyleStateType.Normal, false, _Style, _AlwaysOnScreen);
	}
	
	protected override UIMaterial LoadMaterial()
	{
		return new UISpecialMaterial(
			(_Material) =>
			{
				Material material = new Material(LoadShader(_Material, _Material.ForceBlendMode));
				
				SetupMainTex(material);
				
				return material;
			},
			
			(_Material, _ForceBlendMode) =>
			{
				return LoadShader(_Material, _ForceBlendMode);
			},
			
			GetAttributes()
			);
	}
	
	private Shader LoadShader(UIMaterial _Material, bool _ForceBlendMode)
	{
		UIAttribute attributeClipping = GetAttributes()[UIAttributeClipping.ID];
		
		// A clipping shader is used only when a clipping root exists with clipping enabled.
		// Texture clipping replaces the stencil variant when stencils are unsupported or blend
		// mode is forced, and that choice is stored on the material.
		if(attributeClipping != null && attributeClipping.Root.IsNotNULL() && attributeClipping.Root.IsEnabledAttribute(UIAttributeClipping.ID))
		{
			_Material.UseTexClip = !AppConfig.SUPPORT_STENCIL_BUFFER || _ForceBlendMode;
			
			if(_Material.UseTexClip)
			{
				return Shader.Find("UI/CircleClip_NoStencil");
			}
			else
			{
				return Shader.Find("UI/CircleClip");
			}
		}
		else
		{
			return Shader.Find("UI/Circle");
		}
	}
	
	private void SetupMainTex(Material _Material)
	{
		// Texture and outline colour are applied only for a valid sprite.
		if (Sprite != null && Sprite.Valid)
		{
			_Material.SetTexture("_MainTex", Sprite.Atlas.Texture);
			
			_Material.SetColor("_OutlineColor", OutlineColor);
		}
	}

	private void SetOutlineColor()
	{
		// Before the material exists the colour is only stored; SetupMainTex applies it when the
		// material is created.
		if (m_MaterialDescr != null && m_MaterialDescr.Material != null)
		{
			m_MaterialDescr.Material.SetColor("_OutlineColor", m_OutlineColor);
		}
	}
}
