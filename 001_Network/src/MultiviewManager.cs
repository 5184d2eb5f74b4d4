using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The view host. Every page (menus, tables) lives in a MultiviewSlot under the slot's group node.
/// One slot is shown at a time; with multiview on, the multiview button switches to the overview
/// (slot All), where each slot is shown at half size in its corner and a tap on a slot opens it.
/// The lock button keeps the current view: while locked the multiview button does nothing.
/// </summary>
public class MultiviewManager : UINode
{
	/// <summary>
	/// The lock toggle shown over a single view while multiview is on.
	/// </summary>
	public class MultiviewLockButton : UINode
	{
		public UIToggle Toggle { get; private set; }

		public static MultiviewLockButton Create(bool _Locked, Action<bool> _Changed)
		{
			MultiviewLockButton button = UITools.CreateObject<MultiviewLockButton>(null, "multiview_lock");
			button.Create(UICamera.viewPort);
			UIRender.RegisterGroup(button, UICamera.viewPort, UIPriority.MultiviewLockButton);
			UIStyle style = UIRender.GetStyle("multiview_lock_button");
			Rect rect = new Rect(button.RectInLCS.width - 64f, button.RectInLCS.height - 64f, 56f, 56f);
			button.Toggle = UIToggle.Create(button, "toggle", rect, _Locked, string.Empty, style, _Changed);
			return button;
		}

		protected override void DoDestroy()
		{
			base.DoDestroy();
			UIRender.UnregisterGroup(this);
		}
	}

	private const float SWITCH_TIME = 0.25f;

	public static MultiviewManager instance;

	private readonly Dictionary<MultiviewSlot, MultiviewNode> m_Views = new Dictionary<MultiviewSlot, MultiviewNode>();
	private readonly Dictionary<MultiviewSlot, UINode> m_Groups = new Dictionary<MultiviewSlot, UINode>();
	private MultiviewSlot m_CurrentSlot = MultiviewSlot.TopLeft;
	private MultiviewSlot m_LastSingleSlot = MultiviewSlot.TopLeft;
	private MultiviewSlot m_CheckedSlot = MultiviewSlot.All;
	private bool m_Locked;
	private float m_SwitchEnd = -1f;
	private MultiviewLockButton m_LockButton;

	public event Action<MultiviewSlot> OnMultiviewChanged;

	public MultiviewSlot CurrentSlot { get { return m_CurrentSlot; } }

	public MultiviewSlot CheckedSlot { get { return m_CheckedSlot; } }

	/// <summary>
	/// Null in the overview.
	/// </summary>
	public MultiviewNode CurrentView { get { return GetViewInSlot(m_CurrentSlot); } }

	/// <summary>
	/// A copy, so callers may attach and detach while walking it.
	/// </summary>
	public IEnumerable<MultiviewNode> Views { get { return new List<MultiviewNode>(m_Views.Values); } }

	public bool Locked { get { return m_Locked; } }

	public bool IsSwitching { get { return Time.time < m_SwitchEnd; } }

	public MultiviewLockButton LockButton { get { return m_LockButton; } }

	public override UIEventType SupportEvents
	{
		get { return base.SupportEvents | UIEventType.MouseEvent | UIEventType.TwoFingerTap; }
	}

	protected override void DoAwake()
	{
		base.DoAwake();
		instance = this;
	}

	protected override void DoDestroy()
	{
		base.DoDestroy();
		UIRender.UnregisterGroup(this);
		if (instance == this)
			instance = null;
	}

	public void Init()
	{
		Create(UICamera.viewPort);
		UIRender.RegisterGroup(this, UICamera.viewPort, UIPriority.Normal);
	}

	/// <summary>
	/// Builds the pages the player lands on after login, one per step, calling _Progress (0..1)
	/// after each and yielding what it returns; the main menu comes last, so it is the view shown.
	/// </summary>
	public void InstantiateDefaultViews(Func<float, object> _Progress, Action _Done)
	{
		StartCoroutine(DefaultViews(_Progress, _Done));
	}

	private IEnumerator DefaultViews(Func<float, object> _Progress, Action _Done)
	{
		List<Action> steps = new List<Action>();
		// HD pages open as panels under the HD bar on demand; SD full pages are built in advance.
		if (!AppConfig.IS_HD)
		{
			steps.Add(MenuStore.Preload);
			steps.Add(MenuFriends.Preload);
			steps.Add(MenuHelp.Preload);
		}
		if (Account.instance.EnableMultiview)
			steps.Add(() => MenuLobby.Instantiate(null, false));
		steps.Add(MenuMain.Instantiate);

		for (int i = 0; i < steps.Count; i++)
		{
			RunStep(steps[i]);
			if (_Progress != null)
				yield return _Progress((i + 1) / (float)steps.Count);
			else
				yield return null;
		}

		if (_Done != null)
			_Done();
	}

	// A page that fails to build is logged; the others still come.
	private static void RunStep(Action _Step)
	{
		try
		{
			_Step();
		}
		catch (Exception e)
		{
			Print.LogException(e);
		}
	}

	/// <summary>
	/// Puts the view in the slot, replacing (detaching) the view that was there. A view attached
	/// elsewhere moves. With _Animate the slot, when shown, plays the switch.
	/// </summary>
	public void AttachViewToSlot(MultiviewSlot _Slot, MultiviewNode _View, bool _Animate = true)
	{
		if (ExtensionUINode.IsNULL(_View))
			return;

		MultiviewSlot? oldSlot = GetSlotByView(_View);
		if (oldSlot.HasValue)
			m_Views.Remove(oldSlot.Value);

		MultiviewNode previous = GetViewInSlot(_Slot);
		if (ExtensionUINode.IsNotNULL(previous) && previous != _View)
			DetachViewFromSlot(_Slot);

		m_Views[_Slot] = _View;
		_View.OnAttachView(_Slot, GetGroup(_Slot));
		if (_Animate && IsShown(_Slot))
			m_SwitchEnd = Time.time + SWITCH_TIME;
		Layout();
	}

	public void DetachViewFromSlot(MultiviewSlot _Slot)
	{
		MultiviewNode view;
		if (!m_Views.TryGetValue(_Slot, out view))
			return;
		m_Views.Remove(_Slot);
		if (ExtensionUINode.IsNotNULL(view))
			view.OnDetachView();
	}

	public void DetachAllViews()
	{
		foreach (MultiviewSlot slot in new List<MultiviewSlot>(m_Views.Keys))
			DetachViewFromSlot(slot);
		m_CheckedSlot = MultiviewSlot.All;
	}

	public MultiviewNode GetViewInSlot(MultiviewSlot _Slot)
	{
		MultiviewNode view;
		if (m_Views.TryGetValue(_Slot, out view) && ExtensionUINode.IsNotNULL(view))
			return view;
		return null;
	}

	public MultiviewSlot? GetSlotByView(MultiviewNode _View)
	{
		foreach (KeyValuePair<MultiviewSlot, MultiviewNode> pair in m_Views)
		{
			if (pair.Value == _View)
				return pair.Key;
		}
		return null;
	}

	public void SwitchToView(MultiviewNode _View)
	{
		MultiviewSlot? slot = GetSlotByView(_View);
		if (slot.HasValue)
			SwitchToView(slot.Value);
	}

	/// <summary>
	/// Shows the slot (All is the overview). OnMultiviewChanged is raised when the slot changes.
	/// </summary>
	public void SwitchToView(MultiviewSlot _Slot)
	{
		bool changed = _Slot != m_CurrentSlot;
		m_CurrentSlot = _Slot;
		if (_Slot != MultiviewSlot.All)
			m_LastSingleSlot = _Slot;
		if (changed)
			m_SwitchEnd = Time.time + SWITCH_TIME;
		Layout();

		if (changed)
		{
			Print.Log("Multiview switched to " + _Slot);
			if (OnMultiviewChanged != null)
				OnMultiviewChanged(_Slot);
		}
	}

	public void ResetLockButton()
	{
		m_Locked = false;
		if (ExtensionUINode.IsNotNULL(m_LockButton))
			m_LockButton.Remove();
		m_LockButton = null;
	}

	/// <summary>
	/// Centre of the slot's place in the overview, in screen points.
	/// </summary>
	public Vector2 SlotCenter(MultiviewSlot _Slot)
	{
		return OverviewRect(_Slot).center + RectInWCS.position;
	}

	// The multiview button's press: to the overview and back. Nothing while locked or with
	// multiview off.
	private void OnMultiviewButton()
	{
		if (m_Locked || !Account.instance.EnableMultiview)
			return;
		if (m_CurrentSlot != MultiviewSlot.All)
			SwitchToView(MultiviewSlot.All);
		else
			SwitchToView(ExtensionUINode.IsNotNULL(GetViewInSlot(m_LastSingleSlot)) ? m_LastSingleSlot : MultiviewSlot.TopLeft);
	}

	private void LateUpdate()
	{
		// Every multiview button (menu bars, table menus) gets the manager's press.
		foreach (UIMultiviewButton button in FindObjectsOfType(typeof(UIMultiviewButton)))
		{
			if (button.Action == null)
				button.Action = OnMultiviewButton;
		}

		bool needLock = Account.instance != null && Account.instance.Info != null && Account.instance.EnableMultiview && m_CurrentSlot != MultiviewSlot.All;
		if (needLock && ExtensionUINode.IsNULL(m_LockButton))
			m_LockButton = MultiviewLockButton.Create(m_Locked, _Locked => m_Locked = _Locked);
		if (ExtensionUINode.IsNotNULL(m_LockButton) && m_LockButton.gameObject.activeSelf != needLock)
			m_LockButton.gameObject.SetActive(needLock);
	}

	public override void OnProcessEvent(UIEvent _Event)
	{
		base.OnProcessEvent(_Event);
		// A two-finger tap on a single view goes to the overview (nothing while locked or with multiview off).
		if (_Event.ClearType == UIEventType.TwoFingerTap && m_CurrentSlot != MultiviewSlot.All && !m_Locked && Account.instance.EnableMultiview)
		{
			if (_Event.IsCheck)
				SetHotControlAndFocusControl();
			else
				SwitchToView(MultiviewSlot.All);
			UseEvent(_Event);
		}
		if (m_CurrentSlot != MultiviewSlot.All)
			return;

		Vector2 position = _Event.GetLocalPosition(transform);
		switch (_Event.ClearType)
		{
		case UIEventType.TouchDown:
			m_CheckedSlot = SlotAt(position);
			SetHotControlAndFocusControl();
			UseEvent(_Event);
			break;
		case UIEventType.TouchUp:
			if (UIRender.HotControl == UniqueID)
			{
				UIRender.HotControl = 0;
				MultiviewSlot slot = SlotAt(position);
				if (slot == m_CheckedSlot && ExtensionUINode.IsNotNULL(GetViewInSlot(slot)))
					SwitchToView(slot);
				UseEvent(_Event);
			}
			break;
		}
	}

	private bool IsShown(MultiviewSlot _Slot)
	{
		return m_CurrentSlot == MultiviewSlot.All ? _Slot != MultiviewSlot.PROMO : _Slot == m_CurrentSlot;
	}

	private UINode GetGroup(MultiviewSlot _Slot)
	{
		UINode group;
		if (!m_Groups.TryGetValue(_Slot, out group) || ExtensionUINode.IsNULL(group))
		{
			group = UINode.Create(this, "slot_" + _Slot, RectInLCS, true);
			m_Groups[_Slot] = group;
		}
		return group;
	}

	// The slot's place in the overview: a quarter of the screen; Bottom is the lower half's middle.
	private Rect OverviewRect(MultiviewSlot _Slot)
	{
		float w = RectInLCS.width * 0.5f;
		float h = RectInLCS.height * 0.5f;
		switch (_Slot)
		{
		case MultiviewSlot.TopRight: return new Rect(w, 0f, w, h);
		case MultiviewSlot.BottomLeft: return new Rect(0f, h, w, h);
		case MultiviewSlot.BottomRight: return new Rect(w, h, w, h);
		case MultiviewSlot.Bottom: return new Rect(w * 0.5f, h, w, h);
		default: return new Rect(0f, 0f, w, h);
		}
	}

	private MultiviewSlot SlotAt(Vector2 _Position)
	{
		if (m_Views.ContainsKey(MultiviewSlot.Bottom) && OverviewRect(MultiviewSlot.Bottom).Contains(_Position))
			return MultiviewSlot.Bottom;
		foreach (MultiviewSlot slot in new[] { MultiviewSlot.TopLeft, MultiviewSlot.TopRight, MultiviewSlot.BottomLeft, MultiviewSlot.BottomRight })
		{
			if (OverviewRect(slot).Contains(_Position))
				return slot;
		}
		return MultiviewSlot.All;
	}

	// Places the slot groups for the current mode and tells every view whether it is shown. Hidden
	// groups stay active (tables keep playing) but take no input.
	private void Layout()
	{
		bool overview = m_CurrentSlot == MultiviewSlot.All;
		foreach (KeyValuePair<MultiviewSlot, UINode> pair in m_Groups)
		{
			UINode group = pair.Value;
			if (ExtensionUINode.IsNULL(group))
				continue;
			bool shown = IsShown(pair.Key);
			group.IgnoreEvents = overview || !shown;
			if (overview && shown)
			{
				group.Offset = OverviewRect(pair.Key).position;
				group.transform.localScale = new Vector3(0.5f, 0.5f, 1f);
			}
			else
			{
				group.Offset = shown ? Vector2.zero : new Vector2(RectInLCS.width * 2f, 0f);
				group.transform.localScale = Vector3.one;
			}
		}

		foreach (KeyValuePair<MultiviewSlot, MultiviewNode> pair in new List<KeyValuePair<MultiviewSlot, MultiviewNode>>(m_Views))
		{
			if (ExtensionUINode.IsNotNULL(pair.Value))
				pair.Value.EnableView(IsShown(pair.Key));
		}
	}
}
