using System;
using UnityEngine;

// A value that follows its target smoothly: set Phase (or Enable) to give the target, read Phase
// for the smoothed value. It moves by the time passed since it last moved, on a read or on
// Update, so reading it twice in a frame moves it once; it lands exactly on the target when close.
public class Smoother
{
	private const float SNAP_DISTANCE = 0.001f;

	private float m_Value;
	private float m_Target;
	private float m_Speed;
	private readonly bool m_UnscaledTime;
	private float m_LastTime;

	public Smoother() : this(5f, true)
	{
	}

	public Smoother(float smooth, bool bUnscaledTime)
	{
		m_Speed = smooth;
		m_UnscaledTime = bUnscaledTime;
		m_LastTime = Now;
	}

	private float Now
	{
		get { return m_UnscaledTime ? Time.realtimeSinceStartup : Time.time; }
	}

	// How fast the value closes in: the gap shrinks by e^-Speed each second.
	public float Speed
	{
		get { return m_Speed; }
		set { m_Speed = value; }
	}

	public float Phase
	{
		get
		{
			Update();
			return m_Value;
		}
		set
		{
			Update();
			m_Target = value;
		}
	}

	// Target 1 when enabled, 0 when not.
	public bool Enable
	{
		get { return m_Target > 0f; }
		set { Phase = value ? 1f : 0f; }
	}

	public void Update()
	{
		float now = Now;
		float delta = now - m_LastTime;
		m_LastTime = now;
		if (m_Value == m_Target || delta <= 0f)
			return;
		m_Value += (m_Target - m_Value) * (1f - (float)Math.Exp(-m_Speed * delta));
		if (Math.Abs(m_Target - m_Value) < SNAP_DISTANCE)
			m_Value = m_Target;
	}
}
