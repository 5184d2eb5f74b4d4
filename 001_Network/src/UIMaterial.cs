/*
 * Base for UI materials that own a fixed-size array of attribute slots, indexed by attribute ID.
 * It caches the last values sent to the shader, so attributes can skip unchanged writes. Apply
 * runs once per render call. It runs every attribute's Prepare, including the color attribute's
 * possible shader reload, before any attribute's Apply writes shader values.
 */
using UnityEngine;
//------------------------------------------------------------------------------
public abstract class UIMaterial
{
	public UIMaterial( UIAttribute[] _Attributes )
	{
		// Copies exactly Quantity slots, so the given array needs at least that many entries; any
		// extra entries are ignored.
		m_Attributes = UIAttribute.CreateDefault();
		System.Array.Copy( _Attributes, m_Attributes, UIAttribute.Quantity );
	}

	private UIAttribute[] m_Attributes;
	public UIAttribute[] Attributes { get {return m_Attributes; } }

	protected abstract Shader LoadShader(bool _ForceBlendMode);

	private int m_References = 1;
	public int References {get{return m_References;} set{m_References = value;}}
		
	private bool m_CanFallback = false;
	public bool CanFallback { get { return m_CanFallback; } protected set{ m_CanFallback = value; } }
	private bool m_Downgraded = false;
	public bool Downgraded { get { return m_Downgraded; } set { m_Downgraded = value; } }
	
	private bool m_UseTexClip = false;
	public bool UseTexClip {get{return m_UseTexClip;} set{m_UseTexClip = value;}}
	
	private float m_MovingPhase = 0; public float MovingPhase {get {return m_MovingPhase;} set {m_MovingPhase = value;}}
	private float m_MovingScale = 1; public float MovingScale {get{return m_MovingScale;} set{m_MovingScale = value;}}
	private Vector3 m_MovingPoint; public Vector3 MovingPoint {get{return m_MovingPoint;} set{m_MovingPoint = value;}}
	private int m_ClipAreaID = 255; public int ClipAreaID {get{return m_ClipAreaID;} set{m_ClipAreaID = value;}}

	private Color m_Fading = Color.white; public Color Fading {get {return m_Fading;} set {m_Fading = value;}}
	private Color m_Color = Color.white; public Color Color {get{return m_Color;} set{m_Color = value;}}
	
	public abstract Material Material { get; }
	
	public virtual bool IsSame( UIMaterial _Material )
	{
		// True only for the same runtime type holding the same attribute instance in every slot.
		return _Material.GetType().Equals( GetType() ) &&
			   _Material.EqualAttributes( Attributes );
	}
	
	private int m_RenderCallCount = -1;
	public void Apply()
	{
		// A second call in the same render call returns at once.
		if( m_RenderCallCount == UICamera.renderCallCount )
			return;
		m_RenderCallCount = UICamera.renderCallCount;
		
		foreach( UIAttribute attribute in Attributes )
		{
			if( attribute != null )
				attribute.Prepare(this);
		}

		foreach(UIAttribute attribute in Attributes)
		{
			if(attribute != null)
				attribute.Apply(this);
		}
	}
	
	public bool ForceBlendMode
	{
		get
		{
			// With no color attribute this is false; otherwise blending is forced when the
			// combined alpha is not approximately 1.
			UIAttributeColor attribColor = this.Attributes[UIAttributeColor.ID] as UIAttributeColor;
			if (attribColor != null)
				if (!Mathf.Approximately(attribColor.GetResultColor().a, 1f))
					return true;
			return false;
		}
	}

	public bool EqualAttributes( UIAttribute[] _Attributes )
	{
		// Compares reference by reference over this material's slot count, so the argument must be
		// at least that long.
		for( int i = 0; i < Attributes.Length; i++ )
		{
			if( Attributes[i] != _Attributes[i] )
			{
				return false;
			}
		}
		
		return true;
	}

	public void ReloadShader(bool _ForceBlendMode)
	{
		if (Material != null)
			Material.shader = LoadShader(_ForceBlendMode);
		// After the shader changes, the moving caches return to their starting values.
		m_MovingPhase = 0f;
		m_MovingScale = 1f;
		m_MovingPoint = new Vector3();
	}
}
