/*
 * Attaches a clipping region to a UI node and passes it to every material drawn under that node.
 * With texture clipping, Apply sends the node's local rectangle and world-to-local matrix to the
 * shader. Otherwise a stencil clip area component, created and destroyed as the reference count
 * changes, supplies an index written as "_ClipMask".
 */
using UnityEngine;
//------------------------------------------------------------------------------
[UIAttribute.Register] public class UIAttributeClipping : UIAttribute
{
	public static int ID;
	
	public UIAttributeClipping( UINode _Root ) : base( _Root ) {}
	
	public override int TypeID{ get{ return ID; } }
	
	private UIClipArea m_ClipArea = null;
	/// <summary>
	/// While stencil support is on, the first reference adds a UIClipArea component to the node and
	/// a count back at zero destroys it; other counts leave the component as it is.
	/// </summary>
	public override int References
	{
		get
		{
			return base.References;
		}
		set
		{
			base.References = value;
			if( AppConfig.SUPPORT_STENCIL_BUFFER )
			{
				if( base.References > 0 && m_ClipArea == null )
				{
					m_ClipArea = Root.gameObject.AddComponent<UIClipArea>();
				}
				else if( base.References == 0 && m_ClipArea != null )
				{
					GameObject.DestroyImmediate( m_ClipArea );
				}
			}
		}
	}
	
	public override void Apply(UIMaterial _Material)
	{
		if( _Material.UseTexClip )
		{
			Rect clip_rect = Root.RectInLCS;
			Matrix4x4 clip_matrix = Root.transform.worldToLocalMatrix;
			float clip_texture_width = UIRender.TexClip.width;
			float clip_texture_height = UIRender.TexClip.height;

			// Maps the local rectangle into the clip texture with a one-texel inset on each side:
			// for a 256-wide texture and a rect at x 10 with width 100, scale is 254/25600 and
			// offset is 1/256 - 10*scale, so x 10 lands at 1/256 and x 110 at 255/256.
			float xAxisScale = (clip_texture_width-(1f*2))/(clip_rect.width*clip_texture_width);
			float yAxisScale = (clip_texture_height-(1f*2))/(clip_rect.height*clip_texture_height);
			float xOffset = ((1f)/clip_texture_width) - clip_rect.x*xAxisScale;
			float yOffset = ((1f)/clip_texture_height) - clip_rect.y*yAxisScale;
			
			_Material.Material.SetTexture("_ClipTex",UIRender.TexClip);
			_Material.Material.SetVector("_ClipArea",new Vector4(xAxisScale,yAxisScale,xOffset,yOffset));
			_Material.Material.SetMatrix("_ClipMatrix",clip_matrix);
		}
		else
		{
			if( m_ClipArea != null )
			{
				m_ClipArea.Use();
			}
			
			// The material remembers the last index it received, so the shader value is written
			// only when that index changes.
			if( m_ClipArea != null && _Material.ClipAreaID != m_ClipArea.Index )
			{
				_Material.Material.SetInt("_ClipMask",m_ClipArea.Index);
			}
			
			if( m_ClipArea != null )
				_Material.ClipAreaID = m_ClipArea.Index;
		}
	}
}
