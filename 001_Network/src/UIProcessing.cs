using UnityEngine;

/// <summary>
/// The busy overlay shown while a request runs: one screen-wide node at UIPriority.Processing
/// with a spinner and an optional text, swallowing every touch and key until it is destroyed.
/// Instantiating again while it shows only replaces the text.
/// </summary>
public class UIProcessing : UINode
{
	private static UIProcessing m_Instance;

	private UILoader m_Loader;

	public static void Instantiate()
	{
		Instantiate(null);
	}

	public static void Instantiate(string _Text)
	{
		if (m_Instance.IsNULL())
		{
			m_Instance = UITools.CreateObject<UIProcessing>(null, "UIProcessing");
			m_Instance.Create(UICamera.viewPort);
			UIRender.RegisterGroup(m_Instance, UICamera.viewPort, UIPriority.Processing);
		}
		m_Instance.SetText(_Text);
	}

	public static void DestroyInstance()
	{
		if (m_Instance.IsNotNULL())
			m_Instance.Remove();
		m_Instance = null;
	}

	private void SetText(string _Text)
	{
		if (m_Loader.IsNotNULL())
			m_Loader.Remove(-1f);
		m_Loader = UILoader.Create(this, "loader", RectInLCS, _Text ?? string.Empty);
	}

	public override UIEventType SupportEvents
	{
		get { return base.SupportEvents | UIEventType.All; }
	}

	public override void OnProcessEvent(UIEvent _Event)
	{
		base.OnProcessEvent(_Event);
		if (_Event.ClearType == UIEventType.TouchDown)
			SetHotControlAndFocusControl();
		UseEvent(_Event);
	}

	protected override void DoDestroy()
	{
		base.DoDestroy();
		UIRender.UnregisterGroup(this);
		if (ReferenceEquals(m_Instance, this))
			m_Instance = null;
	}
}
