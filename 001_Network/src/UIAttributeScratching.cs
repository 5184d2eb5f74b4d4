/*
 * Binds a scratch mask texture to the node's material, together with the node's screen offset and
 * scale. Unlike the other attributes, its constructor also needs the scratch object, so it must be
 * built with both arguments.
 */
using UnityEngine;
//------------------------------------------------------------------------------
[UIAttribute.Register] public class UIAttributeScratching : UIAttribute
{
    public static int ID;

	public UIAttributeScratching(UINode _Root, UIScratch _Scratch)
        : base(_Root)
    {
		m_Scratch = _Scratch;
	}
	
    public override int TypeID { get { return ID; } }

	private UIScratch m_Scratch;
	
    public override void Apply(UIMaterial _Material)
    {
		if( m_Scratch.IsNotNULL() )
		{
			// Screen size over node size: an 800-wide screen and a 200-wide node give 4.
			float xScale = UICamera.width / Root.Rect.width;
			float yScale = UICamera.height / Root.Rect.height;
			
			_Material.Material.SetTexture("_SkretchMask", m_Scratch.Mask );
			// Y is measured from the top of the screen: a 600-high screen and a rect top at 500
			// give 100/600.
			_Material.Material.SetVector("_ScratchOffsetAndScale", new Vector4(Root.RectInWCS.xMin/UICamera.width, (UICamera.height-Root.RectInWCS.yMax)/UICamera.height, xScale, yScale ) );
			_Material.Material.SetFloat("_XScale", Root.transform.lossyScale.x);
			
            // Always the identity matrix.
            Matrix4x4 orientation = Matrix4x4.identity;
			_Material.Material.SetMatrix("_OrientationMatrix", orientation );
		}
	}
}
