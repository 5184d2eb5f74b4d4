using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

// Base of every UI element: one node per GameObject, the transform hierarchy is the node tree.
// Geometry is kept as a rect in the node's own space (RectInLCS) plus the node's position in its
// parent (Offset); colour, attributes and event masks are pushed down or gathered up the tree.
public class UINode : UINodeObserver
{
	/*Static state shared by all nodes*/
	private static int m_LastUniqueID = 0;
	private static readonly List<UINode> m_FocusControllers = new List<UINode>();
	private static readonly List<KeyValuePair<UINode, UIPriority>> m_Groups = new List<KeyValuePair<UINode, UIPriority>>();

	// UIRender.HotControl / UIRender.FocusControl read and write these (0 = nobody).
	internal static int HotControlID { get; set; }
	internal static int FocusControlID { get; set; }

	/*Locals*/
	[NonSerialized] private int m_UniqueID = ++m_LastUniqueID;
	[NonSerialized] private UIAttribute[] m_Attributes = UIAttribute.CreateDefault();
	[NonSerialized] private Rect m_RectInLCS;
	[NonSerialized] private RectOffs m_TouchOffset;
	[NonSerialized] private Color m_Color = Color.white;
	[NonSerialized] private Color m_ColorParent = Color.white;
	[NonSerialized] private bool m_IsMask = true;
	[NonSerialized] private bool m_IgnoreEvents;
	[NonSerialized] private bool m_HasMeshes;
	[NonSerialized] private UIOptimizeStrategy m_OptimizeStrategy;
	[NonSerialized] private bool m_IsFocusController;
	[NonSerialized] private UIEventType m_TreeEvents;
	[NonSerialized] private bool m_TreeEventsValid;
	[NonSerialized] private bool m_Removed;
	[NonSerialized] private bool m_TornDown;
	[NonSerialized] private bool m_Destroying;
	[NonSerialized] internal bool m_Parked;

	public event Action<UINode> OnRemove;
	public event Action OnChangeSize;

	/*Constructors*/
	public static UINode Create(UINode _Parent, string _ID, Rect _Rect, bool _IsMask = true)
	{
		UINode node = UITools.CreateObject<UINode>(_Parent, _ID);
		node.Create(_Rect);
		node.m_IsMask = _IsMask;
		return node;
	}

	protected static T CreateObject<T>(UINode _Group, string _ID) where T : UINode
	{
		return UITools.CreateObject<T>(_Group, _ID);
	}

	// Places the node at _Rect.position in its parent with a local rect of (0, 0, width, height).
	// May be called again to re-place a node.
	public virtual void Create(Rect _Rect)
	{
		Offset = _Rect.position;
		RectInLCS = new Rect(0f, 0f, _Rect.width, _Rect.height);
	}

	/*Engine messages*/
	private void Awake()
	{
		DoAwake();
	}

	private void OnEnable()
	{
		DoEnable();
	}

	private void OnDisable()
	{
		DoDisable();
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		if (!m_Parked)
			Teardown();
	}

	protected virtual void DoAwake() { }
	protected virtual void DoEnable() { }
	protected virtual void DoDisable() { }
	protected virtual void DoDestroy() { }

	protected virtual void OnDrawGizmosSelected()
	{
		Gizmos.color = Color.yellow;
		Vector3 tl = transform.TransformPoint(new Vector3(m_RectInLCS.xMin, m_RectInLCS.yMin, 0f));
		Vector3 bl = transform.TransformPoint(new Vector3(m_RectInLCS.xMin, m_RectInLCS.yMax, 0f));
		Vector3 br = transform.TransformPoint(new Vector3(m_RectInLCS.xMax, m_RectInLCS.yMax, 0f));
		Vector3 tr = transform.TransformPoint(new Vector3(m_RectInLCS.xMax, m_RectInLCS.yMin, 0f));
		Gizmos.DrawLine(tl, bl);
		Gizmos.DrawLine(bl, br);
		Gizmos.DrawLine(br, tr);
		Gizmos.DrawLine(tr, tl);
	}

	/*Tree*/
	public int UniqueID { get { return m_UniqueID; } }

	public bool IsActiveSelf { get { return gameObject.activeSelf; } }

	public bool Destroying { get { return m_Destroying; } }

	public UINode Parent
	{
		get
		{
			Transform parent = transform.parent;
			return parent != null ? parent.GetComponent<UINode>() : null;
		}
	}

	// Direct children in creation (linking) order; removed ones are left out.
	public List<UINode> GetChilds()
	{
		List<UINode> childs = new List<UINode>();
		foreach (Transform child in transform)
		{
			UINode node = child.GetComponent<UINode>();
			if (node != null && !node.m_Removed)
				childs.Add(node);
		}
		return childs;
	}

	// Moves _Child under this node keeping its local position; it takes over the attributes and
	// colour of its new parent.
	public virtual void LinkChild(UINode _Child)
	{
		if (_Child == null || _Child == this)
			return;
		UINode prev = _Child.Parent;
		if (prev != null && prev != this)
			prev.UnlinkChild(_Child);
		_Child.transform.SetParent(transform, false);
		_Child.gameObject.layer = gameObject.layer;
		for (int i = 0; i < m_Attributes.Length; i++)
		{
			UIAttribute own = _Child.m_Attributes[i];
			if (own == null || own.Root != _Child)
				_Child.AttachAttribute(i, m_Attributes[i]);
		}
		_Child.UpdateColor(GetColorFinal());
		InvalidateSupportEvents();
	}

	// Detaches _Child to the root level, dropping what it took over from this node.
	public void UnlinkChild(UINode _Child)
	{
		if (_Child == null || _Child.Parent != this)
			return;
		_Child.transform.SetParent(null, false);
		for (int i = 0; i < m_Attributes.Length; i++)
		{
			UIAttribute own = _Child.m_Attributes[i];
			if (own != null && own.Root != _Child)
				_Child.AttachAttribute(i, null);
		}
		_Child.UpdateColor(Color.white);
		InvalidateSupportEvents();
	}

	public void RemoveAllNodes()
	{
		RemoveAllNodes(0f);
	}

	private void RemoveAllNodes(float _Delay)
	{
		foreach (UINode child in GetChilds())
			child.Remove(_Delay);
	}

	public void Remove()
	{
		Remove(0f);
	}

	// Negative: at once; zero: at the end of the frame; positive: after that many seconds.
	// Pooled classes are parked for reuse instead of destroyed. The node reads as NULL from here on.
	public void Remove(float _Delay)
	{
		if (m_Removed || this == null)
			return;
		if (_Delay > 0f && gameObject.activeInHierarchy)
		{
			StartCoroutine(RemoveLater(_Delay));
			return;
		}
		m_Removed = true;
		UINode parent = Parent;
		RemoveAllNodes(_Delay);
		if (UIPool.Park(this))
		{
			if (parent != null)
				parent.InvalidateSupportEvents();
			return;
		}
		if (_Delay < 0f)
			DestroyImmediate(gameObject);
		else
			Destroy(gameObject);
		if (parent != null)
			parent.InvalidateSupportEvents();
	}

	private IEnumerator RemoveLater(float _Delay)
	{
		yield return new WaitForSeconds(_Delay);
		Remove(-1f);
	}

	// A parked (pooled) node starts a new life: DoAwake runs again before it is placed.
	internal void Revive()
	{
		m_Parked = false;
		DoAwake();
	}

	public virtual bool IsNeedToBeNULL()
	{
		return m_Removed || m_Destroying || m_Parked;
	}

	public bool IsNULL(object _Obj)
	{
		return ExtensionUINode.IsNULL(_Obj);
	}

	public bool IsNotNULL(object _Obj)
	{
		return ExtensionUINode.IsNotNULL(_Obj);
	}

	// OnRemove, DoDestroy and the release of attributes, focus and groups; once per life.
	internal void Teardown()
	{
		if (m_TornDown)
			return;
		m_TornDown = true;
		m_Removed = true;
		m_Destroying = true;
		Action<UINode> onRemove = OnRemove;
		OnRemove = null;
		if (onRemove != null)
			onRemove(this);
		DoDestroy();
		for (int i = 0; i < m_Attributes.Length; i++)
		{
			if (m_Attributes[i] != null)
				m_Attributes[i].References--;
			m_Attributes[i] = null;
		}
		m_FocusControllers.Remove(this);
		RemoveGroup(this);
		if (HotControlID == m_UniqueID)
			HotControlID = 0;
	}

	/*Geometry*/
	public Vector2 Offset
	{
		get { return transform.localPosition; }
		set { transform.localPosition = new Vector3(value.x, value.y, transform.localPosition.z); }
	}

	public Rect RectInLCS
	{
		get { return m_RectInLCS; }
		set
		{
			if (m_RectInLCS == value)
				return;
			Rect prev = Rect;
			m_RectInLCS = value;
			UpdateSizes(prev, Rect);
			if (OnChangeSize != null)
				OnChangeSize();
		}
	}

	// RectInLCS moved by Offset, that is the node's rect in its parent's space. Setting it moves
	// the node (Offset) and resizes it (RectInLCS keeps its local origin).
	public Rect Rect
	{
		get
		{
			Vector2 offset = Offset;
			return new Rect(m_RectInLCS.x + offset.x, m_RectInLCS.y + offset.y, m_RectInLCS.width, m_RectInLCS.height);
		}
		set
		{
			Rect prev = Rect;
			if (prev == value)
				return;
			Offset = new Vector2(value.x - m_RectInLCS.x, value.y - m_RectInLCS.y);
			Rect local = new Rect(m_RectInLCS.x, m_RectInLCS.y, value.width, value.height);
			if (local != m_RectInLCS)
			{
				m_RectInLCS = local;
				UpdateSizes(prev, value);
				if (OnChangeSize != null)
					OnChangeSize();
			}
			else
			{
				UpdateSizes(prev, value);
			}
		}
	}

	// RectInLCS through the transforms up to world (screen) points.
	public Rect RectInWCS
	{
		get
		{
			Vector3 a = transform.TransformPoint(new Vector3(m_RectInLCS.xMin, m_RectInLCS.yMin, 0f));
			Vector3 b = transform.TransformPoint(new Vector3(m_RectInLCS.xMax, m_RectInLCS.yMax, 0f));
			return Rect.MinMaxRect(Mathf.Min(a.x, b.x), Mathf.Min(a.y, b.y), Mathf.Max(a.x, b.x), Mathf.Max(a.y, b.y));
		}
	}

	// Min/max deltas added to RectInLCS to give the touch area (null: the rect itself).
	public RectOffs TouchOffset
	{
		get { return m_TouchOffset; }
		set { m_TouchOffset = value; }
	}

	public Rect TouchRectInLCS
	{
		get { return m_TouchOffset != null ? m_TouchOffset.Add(m_RectInLCS) : m_RectInLCS; }
	}

	public bool HasMeshes
	{
		get { return m_HasMeshes; }
		set { m_HasMeshes = value; }
	}

	public UIOptimizeStrategy OptimizeStrategy
	{
		get { return m_OptimizeStrategy; }
		set { m_OptimizeStrategy = value; }
	}

	public void ApplyBoundChildRectToSelf()
	{
		ApplyBoundChildRectToSelf(new Vector2(float.MaxValue, float.MaxValue), new Vector2(float.MinValue, float.MinValue));
	}

	// Sets RectInLCS to the bounds of the active children's rects, starting from _Min/_Max; an
	// axis no child and no seed sets keeps its current extent.
	public void ApplyBoundChildRectToSelf(Vector2 _Min, Vector2 _Max)
	{
		foreach (UINode child in GetChilds())
		{
			if (!child.IsActiveSelf)
				continue;
			Rect rect = child.Rect;
			_Min = Vector2.Min(_Min, rect.min);
			_Max = Vector2.Max(_Max, rect.max);
		}
		if (_Min.x > _Max.x)
		{
			_Min.x = m_RectInLCS.xMin;
			_Max.x = m_RectInLCS.xMax;
		}
		if (_Min.y > _Max.y)
		{
			_Min.y = m_RectInLCS.yMin;
			_Max.y = m_RectInLCS.yMax;
		}
		RectInLCS = Rect.MinMaxRect(_Min.x, _Min.y, _Max.x, _Max.y);
	}

	protected virtual void UpdateSizes(Rect _Prev, Rect _New) { }

	/*Colour*/
	public virtual Color Color
	{
		get { return m_Color; }
		set
		{
			m_Color = value;
			UpdateColor(m_ColorParent);
		}
	}

	public float Alpha
	{
		get { return Color.a; }
		set
		{
			Color color = Color;
			color.a = value;
			Color = color;
		}
	}

	public void SetAlpha(float _Alpha)
	{
		Alpha = _Alpha;
	}

	// Own colour times the colours of all parents.
	public Color GetColorFinal()
	{
		return m_ColorParent * m_Color;
	}

	// Takes the parent's final colour and passes the own final colour on to the children.
	public virtual void UpdateColor(Color _ColorParent)
	{
		m_ColorParent = _ColorParent;
		Color final = GetColorFinal();
		foreach (UINode child in GetChilds())
			child.UpdateColor(final);
	}

	/*Attributes*/
	public UIAttribute[] GetAttributes()
	{
		return m_Attributes;
	}

	public UIAttribute GetAttribute(int _TypeID)
	{
		return m_Attributes[_TypeID];
	}

	public bool IsEnabledAttribute(int _TypeID)
	{
		return m_Attributes[_TypeID] != null;
	}

	// Gives this node its own attribute of that type, shared down the subtree; false takes it
	// away again (the subtree then shares the parent's).
	public void EnableAttribute(int _TypeID, bool _Enable = true)
	{
		UIAttribute current = m_Attributes[_TypeID];
		bool own = current != null && current.Root == this;
		if (_Enable && !own)
		{
			UIAttribute attribute = UIAttribute.Create(_TypeID, this);
			if (attribute != null)
				AttachAttribute(_TypeID, attribute);
		}
		else if (!_Enable && own)
		{
			UINode parent = Parent;
			AttachAttribute(_TypeID, parent != null ? parent.m_Attributes[_TypeID] : null);
		}
	}

	// Puts _Attribute in the slot (References counts the nodes holding it) and passes it to the
	// children that shared the previous one.
	public virtual void AttachAttribute(int _TypeID, UIAttribute _Attribute)
	{
		UIAttribute prev = m_Attributes[_TypeID];
		if (prev == _Attribute)
			return;
		m_Attributes[_TypeID] = _Attribute;
		if (prev != null)
			prev.References--;
		if (_Attribute != null)
			_Attribute.References++;
		foreach (UINode child in GetChilds())
		{
			if (child.m_Attributes[_TypeID] == prev)
				child.AttachAttribute(_TypeID, _Attribute);
		}
	}

	/*Events*/
	public virtual UIEventType SupportEvents
	{
		get { return UIEventType.Used; }
	}

	// Excludes the node and its subtree from event dispatch.
	public bool IgnoreEvents
	{
		get { return m_IgnoreEvents; }
		set
		{
			if (m_IgnoreEvents == value)
				return;
			m_IgnoreEvents = value;
			UINode parent = Parent;
			if (parent != null)
				parent.InvalidateSupportEvents();
		}
	}

	// Children of a mask get touches only inside its touch area (unless they ask for TouchOutside).
	public bool IsMask
	{
		get { return m_IsMask; }
	}

	// The cached mask of events this node and its subtree handle is rebuilt on next dispatch.
	protected void InvalidateSupportEvents()
	{
		for (UINode node = this; node != null && node.m_TreeEventsValid; node = node.Parent)
			node.m_TreeEventsValid = false;
	}

	private UIEventType TreeEvents
	{
		get
		{
			if (!m_TreeEventsValid)
			{
				UIEventType events = SupportEvents;
				foreach (UINode child in GetChilds())
				{
					if (!child.m_IgnoreEvents)
						events |= child.TreeEvents;
				}
				m_TreeEvents = events;
				m_TreeEventsValid = true;
			}
			return m_TreeEvents;
		}
	}

	public virtual void OnProcessEvent(UIEvent _Event) { }

	// Marks the event used: the nodes below do not get it.
	protected void UseEvent(UIEvent _Event)
	{
		_Event.Use();
	}

	public void SetHotControlAndFocusControl()
	{
		HotControlID = UniqueID;
		FocusControlID = ControlFocusID;
	}

	public void ResetHotControlAndFocusControl()
	{
		HotControlID = 0;
		FocusControlID = 0;
	}

	// This node becomes the focus scope of its subtree, on top of the earlier ones.
	public void BecomeFocusController()
	{
		m_IsFocusController = true;
		m_FocusControllers.Remove(this);
		m_FocusControllers.Add(this);
	}

	// UniqueID of the nearest focus controller (this node or a parent), 0 if none.
	public int ControlFocusID
	{
		get
		{
			for (UINode node = this; node != null; node = node.Parent)
			{
				if (node.m_IsFocusController)
					return node.m_UniqueID;
			}
			return 0;
		}
	}

	// Whether this node's focus controller is the latest live, active one.
	public bool IsTopFocusController()
	{
		int top = 0;
		for (int i = m_FocusControllers.Count - 1; i >= 0; i--)
		{
			UINode controller = m_FocusControllers[i];
			if (controller.IsNotNULL() && controller.gameObject.activeInHierarchy)
			{
				top = controller.m_UniqueID;
				break;
			}
		}
		return ControlFocusID == top;
	}

	// Top focus controller, but the focus went elsewhere (a touch outside its subtree).
	public bool OutOfFocusAndIsTopFocusController()
	{
		return IsTopFocusController() && FocusControlID != ControlFocusID;
	}

	// Whether a touch at _Position (world points) would reach this node first; hot and focus
	// control are left as they were.
	public bool Check(Vector2 _Position)
	{
		int hot = HotControlID;
		int focus = FocusControlID;
		CheckGroups(_Position, UIEventType.TouchDown);
		bool result = HotControlID == UniqueID;
		HotControlID = hot;
		FocusControlID = focus;
		return result;
	}

	/*Dispatch (UIRender's join point)*/
	internal static void AddGroup(UINode _Root, UIPriority _Priority)
	{
		RemoveGroup(_Root);
		m_Groups.Add(new KeyValuePair<UINode, UIPriority>(_Root, _Priority));
	}

	internal static void RemoveGroup(UINode _Root)
	{
		m_Groups.RemoveAll(group => (object)group.Key == (object)_Root || group.Key == null);
	}

	private static bool IsGroup(UINode _Node)
	{
		return m_Groups.Exists(group => (object)group.Key == (object)_Node);
	}

	// Sends the event to the groups, highest priority first (later registered first among equals),
	// until a node uses it. A touch-down nobody takes clears the focus.
	internal static bool SendEvent(UIEvent _Event)
	{
		bool touchDown = _Event.Type == UIEventType.TouchDown;
		// OrderBy is stable, so among equal priorities the later registered stays later.
		List<KeyValuePair<UINode, UIPriority>> groups = m_Groups.OrderBy(group => (int)group.Value).ToList();
		for (int i = groups.Count - 1; i >= 0 && _Event.Type != UIEventType.Used; i--)
		{
			UINode root = groups[i].Key;
			if (root.IsNotNULL())
				root.Dispatch(_Event, true);
		}
		bool used = _Event.Type == UIEventType.Used;
		if (touchDown && !used)
			FocusControlID = 0;
		return used;
	}

	// A dry run of _Type | Check at _Position: the node that would take it is left in HotControl.
	internal static void CheckGroups(Vector2 _Position, UIEventType _Type)
	{
		HotControlID = 0;
		SendEvent(new UIEvent(_Type | UIEventType.Check, _Position));
	}

	// Top-most first: children from last to first, then the node itself.
	private void Dispatch(UIEvent _Event, bool _Inside)
	{
		if (m_IgnoreEvents || m_Removed || !gameObject.activeInHierarchy)
			return;
		UIEventType type = _Event.ClearType;
		UIEventType tree = TreeEvents;
		if ((tree & type) == 0)
			return;
		bool touch = (type & (UIEventType.TouchDown | UIEventType.TouchUp | UIEventType.TouchMove)) != 0;
		bool inside = _Inside && (!touch || !m_IsMask || TouchRectInLCS.Contains(_Event.GetLocalPosition(transform)));
		if (inside || (tree & (UIEventType.TouchOutside | UIEventType.TouchPressed)) != 0)
		{
			List<UINode> childs = GetChilds();
			for (int i = childs.Count - 1; i >= 0 && _Event.Type != UIEventType.Used; i--)
			{
				// A child registered as a group of its own gets the event at its own priority.
				if (!IsGroup(childs[i]))
					childs[i].Dispatch(_Event, inside);
			}
		}
		if (_Event.Type == UIEventType.Used || this == null || m_Removed)
			return;
		UIEventType support = SupportEvents;
		if ((support & type) == 0)
			return;
		if (touch && !_Inside && (support & UIEventType.TouchOutside) == 0 && ((support & UIEventType.TouchPressed) == 0 || HotControlID != m_UniqueID))
			return;
		OnProcessEvent(_Event);
	}
}
