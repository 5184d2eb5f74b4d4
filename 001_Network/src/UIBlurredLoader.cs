using System;

/// <summary>
/// The full-screen loading cover shown while a table scene loads. Whoever builds one makes it the
/// instance; DestroyInstance takes it away (if there is one) and then runs the callback.
/// </summary>
public class UIBlurredLoader : UINode
{
	private static UIBlurredLoader m_Instance;

	public static void DestroyInstance(Action _OnDestroyed = null)
	{
		if (m_Instance.IsNotNULL())
			m_Instance.Remove();
		m_Instance = null;
		if (_OnDestroyed != null)
			_OnDestroyed();
	}

	protected override void DoAwake()
	{
		base.DoAwake();
		if (m_Instance.IsNotNULL() && (object)m_Instance != (object)this)
			m_Instance.Remove();
		m_Instance = this;
	}

	protected override void DoDestroy()
	{
		if ((object)m_Instance == (object)this)
			m_Instance = null;
		base.DoDestroy();
	}
}
