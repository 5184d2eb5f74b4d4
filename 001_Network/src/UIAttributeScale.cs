/*
 * Supplies the "_Scale" shader value for a node, writing it only when it differs from the
 * material's cached scale.
 */
using UnityEngine;
//------------------------------------------------------------------------------
[UIAttribute.Register] public class UIAttributeScale : UIAttribute
{
	public static int ID;
	
	public UIAttributeScale( UINode _Root ) : base( _Root )
	{
		// This only warns: construction goes on even when the node lacks the moving attribute.
		if( !_Root.IsEnabledAttribute( UIAttributeMoving.ID ) )
		{
			Print.LogWarning("UIAttributeScale must working with UIAttributeMoving");
		}
	}
	public override int TypeID{ get{ return ID; } }

	private float m_Value = 1;
	public float Value {get {return m_Value;} set {m_Value = value;}}
	
	public override void Apply(UIMaterial _Material)
	{
		if( _Material.MovingScale != m_Value )
			_Material.Material.SetFloat("_Scale", m_Value );
		_Material.MovingScale = m_Value;
	}
}
