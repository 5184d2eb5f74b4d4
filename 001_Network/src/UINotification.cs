using System;
using UnityEngine;

/// <summary>
/// A toast at the top of the screen over the game (UIPriority.Notifications): a window whose
/// content the caller builds, taking the touches on it but not around it, gone after a few
/// seconds or when removed. One at a time: a new one replaces the one shown. Hidden with the
/// other dialogs by DialogManager; Return runs once it is gone.
/// </summary>
public class UINotification : UIDialog, IServerEventView
{
	private const string NOTIFICATION_ID = "UINotification";
	private const float WIDTH = 700f;
	private const float HEIGHT = 135f;
	private const float TOP_OFFSET = 10f;
	private const float DISPLAY_TIME = 5f;

	private UINode m_Window;
	private float m_Time;

	public Action Return { get; set; }

	public override string ID
	{
		get { return NOTIFICATION_ID; }
	}

	/// <summary>
	/// _Content gets the window node and the rect to fill in it.
	/// </summary>
	public static UINode Show(Action<UINode, Rect> _Content)
	{
		if (DialogManager.instance != null)
			DialogManager.instance.RemoveAt(NOTIFICATION_ID);
		UINotification notification = UITools.CreateObject<UINotification>(null, NOTIFICATION_ID);
		notification.Create(_Content);
		return notification;
	}

	private void Create(Action<UINode, Rect> _Content)
	{
		Rect viewPort = UICamera.viewPort;
		base.Create(new Rect(viewPort.x + Mathf.Round((viewPort.width - WIDTH) * 0.5f), viewPort.y + TOP_OFFSET, WIDTH, HEIGHT));
		UIRender.RegisterGroup(this, viewPort, UIPriority.Notifications);

		m_Window = UIWindowFrame.Create(this, "window", RectInLCS, (_Frame, _FrameRect) =>
		{
			if (_Content != null)
				_Content(_Frame, _FrameRect);
			return _FrameRect;
		}, null);
		RectInLCS = m_Window.Rect;

		if (DialogManager.instance != null)
		{
			DialogManager.instance.Add(this);
			if (!DialogManager.instance.ResolveForStart(BehaviourType.HideIfInvisible))
				Hide();
		}
	}

	public override void Hide()
	{
		m_Window.gameObject.SetActive(false);
		InvalidateSupportEvents();
	}

	public override void Show()
	{
		m_Window.gameObject.SetActive(true);
		InvalidateSupportEvents();
	}

	private void Update()
	{
		if (IsNeedToBeNULL() || !m_Window.gameObject.activeSelf)
			return;
		m_Time += Time.deltaTime;
		if (m_Time >= DISPLAY_TIME)
			Remove(false);
	}

	public override UIEventType SupportEvents
	{
		get { return m_Window.IsNotNULL() && m_Window.gameObject.activeSelf ? base.SupportEvents | UIEventType.MouseEvent : base.SupportEvents; }
	}

	// The touches on the window stop here; the ones around it go on to the groups below.
	public override void OnProcessEvent(UIEvent _Event)
	{
		base.OnProcessEvent(_Event);
		if (TouchRectInLCS.Contains(_Event.GetLocalPosition(transform)))
			UseEvent(_Event);
	}

	/// <summary>
	/// False: at the end of the frame; true: at once.
	/// </summary>
	public void Remove(bool _Immediate = false)
	{
		Remove(_Immediate ? -1f : 0f);
	}

	protected override void DoDestroy()
	{
		base.DoDestroy();
		if (DialogManager.instance != null)
			DialogManager.instance.Remove(this);
		UIRender.UnregisterGroup(this);
		Action onReturn = Return;
		Return = null;
		if (onReturn != null)
			onReturn();
	}
}
