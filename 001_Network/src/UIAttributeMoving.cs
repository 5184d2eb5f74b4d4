/*
 * Feeds the shader a moving phase and the node's projected position. Both are recomputed once per
 * render call, and Apply writes "_Moving" and "_MovingPosition" only when they differ from the
 * material's cached values.
 */
using UnityEngine;

[UIAttribute.Register] public class UIAttributeMoving : UIAttribute
{
	public static int ID;
	public UIAttributeMoving( UINode _Root ) : base( _Root ) {}
	public override int TypeID{ get{ return ID; } }
	
	private float m_MovingPhase = 0;
	private Vector3 m_MovingPoint;
	private int m_FrameCount = 0;
	
	
	public override void Apply(UIMaterial _Material)
	{
		// Several materials can apply this attribute in one render call, and only the first of
		// them recomputes.
		if( m_FrameCount != UICamera.renderCallCount )
		{
			Vector3 scale = Root.transform.lossyScale;
			Vector3 rotation = Root.transform.eulerAngles;
			if( !Mathf.Approximately( scale.x, 1.0f ) ||
				 !Mathf.Approximately( scale.y, 1.0f ) ||
				 !Mathf.Approximately( rotation.z, 0.0f ) )
			{
				// Any scale other than 1 or any z rotation sets the full phase; otherwise the
				// phase falls by deltaTime/0.1, so at 0.02 s per frame it drops 0.2 a frame and
				// reaches 0 after five frames.
				m_MovingPhase = 1.0f;
			}
			else
			{
				m_MovingPhase = Mathf.Clamp01( m_MovingPhase - Time.deltaTime/0.1f );
			}
			
			Matrix4x4 worldToView = UICamera.instance.transform.worldToLocalMatrix;
			Matrix4x4 projection = UICamera.Camera.projectionMatrix;
			// MultiplyPoint divides by w after the view and projection transforms.
			m_MovingPoint = ( projection * worldToView ).MultiplyPoint( Root.transform.position );
		}
		m_FrameCount = UICamera.renderCallCount;
		
		if( _Material.MovingPhase != m_MovingPhase )
			_Material.Material.SetFloat("_Moving", m_MovingPhase );
		_Material.MovingPhase = m_MovingPhase;
		
		if( _Material.MovingPoint != m_MovingPoint )
			_Material.Material.SetVector("_MovingPosition", m_MovingPoint );
		_Material.MovingPoint = m_MovingPoint;
	}
}
