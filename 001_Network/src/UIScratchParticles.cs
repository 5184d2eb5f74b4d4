/*
 * Wraps a particle object cloned from the "BrushParticle" resource so it can be driven from the UI
 * tree. Create builds the clone on this node's layer. MoveParticles and SetActive then steer it,
 * and DoDestroy destroys it along with the node.
 */
using UnityEngine;

public class UIScratchParticles : UINode
{
	private Transform m_PS;

	public static UIScratchParticles Create(UINode _Parent, string _ID, Rect _Rect)
	{
		UIScratchParticles instance = UITools.CreateObject<UIScratchParticles>(_Parent, _ID);
		instance.Create(_Rect);
		return instance;
	}

	protected override void DoDestroy()
	{
		if (m_PS != null)
			DestroyImmediate(m_PS.gameObject);
	}

	public void Reset(Vector3 _Origin)
	{
		// Deactivating first means the clone below copies an inactive object, so the replacement
		// starts hidden until SetActive(true) is called.
		SetActive(false);
		Transform old = m_PS;
		m_PS = Instantiate(m_PS) as Transform;
		m_PS.name = "ScratchPS";
		MoveParticles(_Origin);
		// The old object is destroyed only after it has served as the template for the new one.
		DestroyImmediate(old.gameObject);
	}

	public void SetActive(bool _Active)	
	{
		if (_Active && !m_PS.gameObject.activeSelf)
			m_PS.gameObject.SetActive(_Active);
		if (!_Active && m_PS.gameObject.activeSelf)
			m_PS.gameObject.SetActive(_Active);
	}

	public void MoveParticles(Vector3 _Pos)
	{
		// Only x and y come from the argument; the particles keep this node's own z depth.
		m_PS.transform.position = new Vector3(_Pos.x, _Pos.y, transform.position.z);
	}

	public override void Create(Rect _Rect)
	{
		base.Create(_Rect);
		HasMeshes = true;
		m_PS = (Instantiate(Resources.Load("BrushParticle")) as GameObject).transform;
		m_PS.gameObject.layer = gameObject.layer;
	}
}
