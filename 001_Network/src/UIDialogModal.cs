using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A dialog on a root group of its own at a priority: a screen-wide node (dimmed, catching the
/// touches meant for what lies behind it) holding the content the caller builds, centred in the
/// viewport or placed where asked. One dialog per id: opening an id again replaces the open one.
/// It is registered with DialogManager, follows the visibility of its holder, closes on Escape
/// (the back key) when closable, and runs Return once it is gone.
/// </summary>
public class UIDialogModal : UIDialog, IServerEventView
{
	public const string DEFAULT_ID = "DEFAULT_DIALOG";

	public delegate UINode CreateContentMethod(Rect _DialogRect);

	[Flags]
	public enum PropertyFlag
	{
		CloseOnBackClick = 1 << 0,      // Escape (the back key) closes the dialog
		CloseOnClick = 1 << 1,          // a touch outside the content closes the dialog
		Modal = 1 << 2,                 // touches outside the content stop at the dialog
		EnableRaycasts = 1 << 3,        // touches outside the content go on to the groups below
		HighlightForeground = 1 << 4,   // the screen behind the content is dimmed
		UseLocalCoordinates = 1 << 5,   // content created under a parent of its own stays there
		ExceptDragColliders = 1 << 6,   // drags outside the content go on to the groups below
	}

	private static readonly List<UIDialogModal> m_Dialogs = new List<UIDialogModal>();

	private string m_ID;
	private MonoBehaviour m_Holder;
	private bool m_HasHolder;
	private UINode m_Content;
	private PropertyFlag m_Flags;
	private BehaviourType m_Type;
	private Action m_Show;
	private Func<bool> m_CanAutoHide;
	private float m_AutoHideTime;
	private float m_VisibleTime;
	private bool m_Hidden;
	private bool m_Disabled;
	private bool m_Visible = true;
	private bool m_Shown;

	/// <summary>
	/// Runs once when the dialog is gone, however it was closed.
	/// </summary>
	public Action Return { get; set; }

	public override string ID
	{
		get { return m_ID; }
	}

	/// <summary>
	/// The content's rect on the screen; setting it moves the content there.
	/// </summary>
	public Rect DialogRect
	{
		get { return m_Content.IsNotNULL() ? m_Content.Rect : RectInLCS; }
		set
		{
			if (m_Content.IsNULL())
				return;
			m_Content.Offset += value.position - m_Content.Rect.position;
		}
	}

	/*Instantiate: sized (centred), sizeless (the content sizes itself and is centred), placed*/
	public static UIDialogModal Instantiate(string _ID, UISize _Size, CreateContentMethod _Create, bool _Closable = true, Action _Return = null, UIPriority _Priority = UIPriority.Dialog, BehaviourType _Type = BehaviourType.HideIfHidden)
	{
		return Build(_ID, null, CenteredRect(_Size), true, _Create, ClosableFlags(_Closable), _Return, _Priority, null, _Type, null, 0f);
	}

	public static UIDialogModal Instantiate(string _ID, MonoBehaviour _Holder, UISize _Size, CreateContentMethod _Create, bool _Closable = true, Action _Return = null, UIPriority _Priority = UIPriority.Dialog, Action _Show = null, BehaviourType _Type = BehaviourType.HideIfHidden, Func<bool> _CanAutoHide = null, float _AutoHideTime = 3f)
	{
		return Build(_ID, _Holder, CenteredRect(_Size), true, _Create, ClosableFlags(_Closable), _Return, _Priority, _Show, _Type, _CanAutoHide, _AutoHideTime);
	}

	public static UIDialogModal Instantiate(string _ID, CreateContentMethod _Create, bool _Closable = true)
	{
		return Build(_ID, null, UICamera.viewPort, true, _Create, ClosableFlags(_Closable), null, UIPriority.Dialog, null, BehaviourType.HideIfHidden, null, 0f);
	}

	public static UIDialogModal Instantiate(string _ID, MonoBehaviour _Holder, CreateContentMethod _Create, bool _Closable = true, Action _Return = null, BehaviourType _Type = BehaviourType.HideIfHidden, Func<bool> _CanAutoHide = null, float _AutoHideTime = 3f)
	{
		return Build(_ID, _Holder, UICamera.viewPort, true, _Create, ClosableFlags(_Closable), _Return, UIPriority.Dialog, null, _Type, _CanAutoHide, _AutoHideTime);
	}

	public static UIDialogModal Instantiate(string _ID, Rect _Rect, CreateContentMethod _Create, PropertyFlag _Flags, BehaviourType _Type = BehaviourType.HideIfHidden, UIPriority _Priority = UIPriority.Dialog, Func<bool> _CanAutoHide = null, float _AutoHideTime = 3f)
	{
		return Build(_ID, null, _Rect, false, _Create, _Flags, null, _Priority, null, _Type, _CanAutoHide, _AutoHideTime);
	}

	public static UIDialogModal Instantiate(string _ID, MonoBehaviour _Holder, Rect _Rect, CreateContentMethod _Create, PropertyFlag _Flags, Action _Return = null)
	{
		return Build(_ID, _Holder, _Rect, false, _Create, _Flags, _Return, UIPriority.Dialog, null, BehaviourType.HideIfHidden, null, 0f);
	}

	private static Rect CenteredRect(UISize _Size)
	{
		Rect viewPort = UICamera.viewPort;
		return new Rect(Mathf.Round(viewPort.x + (viewPort.width - _Size.width) * 0.5f), Mathf.Round(viewPort.y + (viewPort.height - _Size.height) * 0.5f), _Size.width, _Size.height);
	}

	private static PropertyFlag ClosableFlags(bool _Closable)
	{
		PropertyFlag flags = PropertyFlag.Modal | PropertyFlag.HighlightForeground;
		return _Closable ? flags | PropertyFlag.CloseOnBackClick : flags;
	}

	private static UIDialogModal Build(string _ID, MonoBehaviour _Holder, Rect _DialogRect, bool _Center, CreateContentMethod _Create, PropertyFlag _Flags, Action _Return, UIPriority _Priority, Action _Show, BehaviourType _Type, Func<bool> _CanAutoHide, float _AutoHideTime)
	{
		RemoveAll(_ID);
		// A UINodeObserver removes what it holds when it goes; other holders (a table, a player)
		// are watched in Update.
		UINodeObserver observer = _Holder as UINodeObserver;
		UIDialogModal dialog = observer != null ? UINodeObserver.Create<UIDialogModal>(observer, _ID) : UITools.CreateObject<UIDialogModal>(null, _ID);
		dialog.Create(_ID, _Holder, _DialogRect, _Center, _Create, _Flags, _Return, _Priority, _Show, _Type, _CanAutoHide, _AutoHideTime);
		return dialog;
	}

	// The dialogs open under this id (any kind DialogManager knows of, too) go away.
	private static void RemoveAll(string _ID)
	{
		foreach (UIDialogModal dialog in m_Dialogs.ToArray())
		{
			if (dialog.IsNotNULL() && dialog.m_ID == _ID)
				dialog.Remove(false);
		}
		if (DialogManager.instance != null)
			DialogManager.instance.RemoveAt(_ID);
	}

	private void Create(string _ID, MonoBehaviour _Holder, Rect _DialogRect, bool _Center, CreateContentMethod _Create, PropertyFlag _Flags, Action _Return, UIPriority _Priority, Action _Show, BehaviourType _Type, Func<bool> _CanAutoHide, float _AutoHideTime)
	{
		base.Create(UICamera.viewPort);
		m_ID = _ID;
		m_Holder = _Holder;
		m_HasHolder = _Holder.IsNotNULL();
		m_Flags = _Flags;
		m_Type = _Type;
		m_Show = _Show;
		m_CanAutoHide = _CanAutoHide;
		m_AutoHideTime = _AutoHideTime;
		Return = _Return;
		m_Dialogs.Add(this);
		UIRender.RegisterGroup(this, UICamera.viewPort, _Priority);

		if (HasFlag(PropertyFlag.HighlightForeground))
			UIImage.Create(this, "shade", RectInLCS, UIRender.GetStyle("dialog_shade"));

		m_Content = _Create != null ? _Create(_DialogRect) : null;
		if (m_Content.IsNotNULL())
		{
			if (m_Content.Parent == null || !HasFlag(PropertyFlag.UseLocalCoordinates))
				LinkChild(m_Content);
			if (_Center)
			{
				Rect rect = m_Content.RectInWCS;
				Vector2 center = UICamera.viewPort.center;
				m_Content.Offset += new Vector2(Mathf.Round(center.x - rect.center.x), Mathf.Round(center.y - rect.center.y));
			}
		}

		DialogManager manager = DialogManager.instance;
		if (manager != null)
		{
			manager.Add(this);
			m_Hidden = !manager.ResolveForStart(m_Type);
		}
		UpdateVisible();
	}

	private bool HasFlag(PropertyFlag _Flag)
	{
		return (m_Flags & _Flag) != 0;
	}

	/*Visibility: hidden by the manager, disabled by the caller, or its holder is hidden*/
	public override void Hide()
	{
		DialogManager manager = DialogManager.instance;
		if (manager == null || manager.ResolveForHide(m_Type))
		{
			m_Hidden = true;
			UpdateVisible();
		}
	}

	public override void Show()
	{
		m_Hidden = false;
		UpdateVisible();
	}

	public void Enable()
	{
		m_Disabled = false;
		UpdateVisible();
	}

	public void Disable()
	{
		m_Disabled = true;
		UpdateVisible();
	}

	private bool HolderVisible
	{
		get { return m_Type == BehaviourType.Nothing || m_Holder.IsNULL() || m_Holder.gameObject.activeInHierarchy; }
	}

	// The root stays active (it watches the holder); its children and a content kept elsewhere
	// are switched.
	private void UpdateVisible()
	{
		if (IsNeedToBeNULL())
			return;
		bool visible = !m_Hidden && !m_Disabled && HolderVisible;
		if (visible != m_Visible)
		{
			m_Visible = visible;
			m_VisibleTime = 0f;
			foreach (UINode child in GetChilds())
				child.gameObject.SetActive(visible);
			if (m_Content.IsNotNULL() && m_Content.Parent != this)
				m_Content.gameObject.SetActive(visible);
			InvalidateSupportEvents();
		}
		if (visible && !m_Shown)
		{
			m_Shown = true;
			if (m_Show != null)
				m_Show();
		}
	}

	private void Update()
	{
		if (IsNeedToBeNULL())
			return;
		if (m_HasHolder && m_Holder.IsNULL())
		{
			Remove(false);
			return;
		}
		UpdateVisible();
		if (m_Visible && m_CanAutoHide != null && m_AutoHideTime > 0f)
		{
			m_VisibleTime += Time.deltaTime;
			if (m_VisibleTime >= m_AutoHideTime && m_CanAutoHide())
				Remove(false);
		}
	}

	/*Events*/
	public override UIEventType SupportEvents
	{
		get
		{
			if (!m_Visible)
				return base.SupportEvents;
			UIEventType events = base.SupportEvents | UIEventType.Input;
			if (HasFlag(PropertyFlag.Modal) || HasFlag(PropertyFlag.CloseOnClick))
				events |= UIEventType.All;
			return events;
		}
	}

	public override void OnProcessEvent(UIEvent _Event)
	{
		base.OnProcessEvent(_Event);
		UIEventType type = _Event.ClearType;
		if (type == UIEventType.Input)
		{
			if (_Event.KeyCode != KeyCode.Escape)
				return;
			if (HasFlag(PropertyFlag.CloseOnBackClick))
			{
				if (!_Event.IsCheck)
					Remove(false);
				UseEvent(_Event);
			}
			else if (HasFlag(PropertyFlag.Modal))
			{
				UseEvent(_Event);
			}
			return;
		}
		bool outside = m_Content.IsNULL() || !m_Content.TouchRectInLCS.Contains(_Event.GetLocalPosition(m_Content.transform));
		if (type == UIEventType.TouchDown && outside && HasFlag(PropertyFlag.CloseOnClick))
		{
			if (!_Event.IsCheck)
				Remove(false);
			UseEvent(_Event);
			return;
		}
		if (!HasFlag(PropertyFlag.Modal) || (outside && HasFlag(PropertyFlag.EnableRaycasts)))
			return;
		if (type == UIEventType.TouchMove && outside && HasFlag(PropertyFlag.ExceptDragColliders))
			return;
		if (type == UIEventType.TouchDown)
			SetHotControlAndFocusControl();
		UseEvent(_Event);
	}

	/*Removal*/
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
		m_Dialogs.Remove(this);
		if (DialogManager.instance != null)
			DialogManager.instance.Remove(this);
		UIRender.UnregisterGroup(this);
		if (m_Content.IsNotNULL() && m_Content.Parent != this)
			m_Content.Remove();
		Action onReturn = Return;
		Return = null;
		if (onReturn != null)
			onReturn();
	}
}
