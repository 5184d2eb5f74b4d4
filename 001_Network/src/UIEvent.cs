using UnityEngine;

// One input sample on its way through the node tree. Position is in world (screen) points; a
// node that takes the event marks it used (Type becomes Used) so the nodes below skip it.
public class UIEvent
{
	private UIEventType m_Type;
	private Vector2 m_Position;
	private KeyCode m_KeyCode;

	public UIEvent(UIEventType _Type, Vector2 _Position)
	{
		m_Type = _Type;
		m_Position = _Position;
	}

	public UIEvent(UIEventType _Type, KeyCode _KeyCode)
	{
		m_Type = _Type;
		m_KeyCode = _KeyCode;
	}

	public UIEventType Type { get { return m_Type; } }

	// Type without the Check flag.
	public UIEventType ClearType { get { return m_Type & ~UIEventType.Check; } }

	// A dry run: handlers only claim hot and focus control.
	public bool IsCheck { get { return (m_Type & UIEventType.Check) != 0; } }

	public Vector2 Position { get { return m_Position; } }

	public KeyCode KeyCode { get { return m_KeyCode; } }

	public Vector2 GetLocalPosition(Transform _Transform)
	{
		return _Transform.InverseTransformPoint(m_Position);
	}

	internal void Use()
	{
		m_Type = UIEventType.Used;
	}
}
