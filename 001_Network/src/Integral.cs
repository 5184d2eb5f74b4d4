using System;
using System.Collections.Generic;

// Moving average of the last samples (the ping time over the last few pings).
public class Integral
{
	private readonly int m_Window;
	private readonly Queue<float> m_Samples = new Queue<float>();
	private float m_Sum;

	public Integral(int _Window)
	{
		m_Window = Math.Max(1, _Window);
	}

	public void Add(float _Value)
	{
		m_Samples.Enqueue(_Value);
		m_Sum += _Value;
		while (m_Samples.Count > m_Window)
			m_Sum -= m_Samples.Dequeue();
	}

	// 0 before the first sample.
	public float Average
	{
		get { return m_Samples.Count == 0 ? 0f : m_Sum / m_Samples.Count; }
	}
}
