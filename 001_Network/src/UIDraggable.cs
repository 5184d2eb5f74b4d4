using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A scroll area: touches drag its Movable node along one direction. On release the content runs
/// on with inertia and a spring pulls it back inside the bounds (unless Restrict is off).
/// Horizontal strips (table rows, wheels, pages) snap: after a drag the child nearest the centre
/// is centred and becomes the Target. OnBegin, OnUpdate and OnFinish report each move; their
/// argument tells whether the move was instant.
/// </summary>
public class UIDraggable : UINode
{
	// Points a press must travel before it becomes a drag (and children lose the touch).
	private const float DRAG_THRESHOLD = 10f;
	// Inertia speed falls by e^-DECELERATION per second.
	private const float DECELERATION = 4f;
	// Share of the distance to the spring target closed per second is 1 - e^-SPRING.
	private const float SPRING = 12f;
	// Dragging beyond the bounds moves the content by this share of the finger's travel.
	private const float OVERDRAG = 0.5f;
	private const float STOP_DISTANCE = 0.5f;
	private const float STOP_SPEED = 10f;
	// A finger held still this long before release throws nothing.
	private const float HOLD_TIME = 0.1f;

	public event Action<bool> OnBegin;
	public event Action<bool> OnUpdate;
	public event Action<bool> OnFinish;

	private Vector2 m_Direction;
	private bool m_Snap;
	private UINode m_Movable;
	private UINode m_OwnMovable;
	private Vector2 m_StartOffset;
	private UINode m_Target;
	private bool m_Restrict = true;
	private bool m_Lock;

	private bool m_Pressed;
	private bool m_Dragging;
	private Vector2 m_TouchStart;
	private float m_PressPosition;
	private float m_SampleAlong;
	private float m_SampleTime;

	private bool m_InMotion;
	private bool m_Moving;
	private bool m_Springing;
	private float m_SpringTarget;
	private float m_Velocity;

	public static UIDraggable Create(UINode _Group, string _ID, Rect _Rect, Vector2 _Direction, bool clipping = false)
	{
		UIDraggable draggable = UITools.CreateObject<UIDraggable>(_Group, _ID);
		draggable.Create(_Rect, _Direction, clipping);
		return draggable;
	}

	protected void Create(Rect _Rect, Vector2 _Direction, bool _Clipping)
	{
		base.Create(_Rect);
		m_Direction = _Direction.normalized;
		m_Snap = Mathf.Abs(m_Direction.x) > Mathf.Abs(m_Direction.y);
		m_OwnMovable = UINode.Create(this, "movable", new Rect(0f, 0f, 0f, 0f), false);
		m_Movable = m_OwnMovable;
		m_StartOffset = m_Movable.Offset;
		if (_Clipping)
			EnableAttribute(UIAttributeClipping.ID, true);
	}

	/*Properties*/

	/// <summary>
	/// The node that moves. Setting another node drops the draggable's own empty one.
	/// </summary>
	public UINode Movable
	{
		get { return m_Movable; }
		set
		{
			if ((object)m_Movable == (object)value)
				return;
			if (ExtensionUINode.IsNotNULL(m_OwnMovable) && (object)m_OwnMovable != (object)value && m_OwnMovable.GetChilds().Count == 0)
				m_OwnMovable.Remove();
			m_OwnMovable = null;
			m_Movable = value;
			m_Target = null;
			StopMotion();
			if (ExtensionUINode.IsNotNULL(m_Movable))
				m_StartOffset = m_Movable.Offset;
		}
	}

	public bool Pressed
	{
		get { return m_Pressed; }
	}

	public bool Lock
	{
		get { return m_Lock; }
		set
		{
			if (m_Lock == value)
				return;
			m_Lock = value;
			if (m_Lock && m_Pressed)
				Release(false);
			InvalidateSupportEvents();
		}
	}

	/// <summary>
	/// Keep the content within the bounds (off for endless lists).
	/// </summary>
	public bool Restrict
	{
		get { return m_Restrict; }
		set { m_Restrict = value; }
	}

	/// <summary>
	/// The child the strip moves to or rests on (the nearest one if none was chosen).
	/// </summary>
	public UINode Target
	{
		get
		{
			if (IsMovableChild(m_Target))
				return m_Target;
			return GetClosestChild();
		}
	}

	/*Moves*/

	public void Recenter(bool _Instant)
	{
		UINode target = IsMovableChild(m_Target) ? m_Target : GetClosestChild();
		if (target.IsNotNULL())
			Recenter(target, _Instant);
	}

	/// <summary>
	/// Moves so the child's centre is at the centre of the area (as far as the bounds allow).
	/// </summary>
	public void Recenter(UINode _Child, bool _Instant = false)
	{
		if (ExtensionUINode.IsNULL(_Child) || ExtensionUINode.IsNULL(m_Movable))
			return;
		m_Target = _Child;
		MoveToPosition(CenteringPosition(_Child), _Instant);
	}

	/// <summary>
	/// Moves as little as needed to show the whole child (its start if it is larger than the area).
	/// </summary>
	public void MoveTo(UINode _Child, bool _Instant)
	{
		if (ExtensionUINode.IsNULL(_Child) || ExtensionUINode.IsNULL(m_Movable))
			return;
		float viewMin, viewMax, childMin, childMax;
		GetView(out viewMin, out viewMax);
		GetExtent(ChildRectInOwnSpace(_Child), out childMin, out childMax);
		float position = Position;
		if (childMin < viewMin || childMax - childMin > viewMax - viewMin)
			position += viewMin - childMin;
		else if (childMax > viewMax)
			position -= childMax - viewMax;
		MoveToPosition(position, _Instant);
	}

	/// <summary>
	/// Shows the end of the content (the bottom of a vertical list, the right of a horizontal one).
	/// </summary>
	public void MoveToEnd(bool _Instant)
	{
		if (ExtensionUINode.IsNULL(m_Movable))
			return;
		float min, max;
		GetBounds(out min, out max);
		MoveToPosition(min, _Instant);
	}

	/// <summary>
	/// Stops inertia, spring and press, and puts the content at once where it would come to rest.
	/// </summary>
	public void ResetMoves()
	{
		if (m_Pressed)
			Release(false);
		StopMotion();
		if (ExtensionUINode.IsNULL(m_Movable))
			return;
		float position = Position;
		float rest = m_Restrict ? Clamp(position) : position;
		if (Mathf.Abs(rest - position) > 0.001f)
		{
			Position = rest;
			RaiseUpdate(true);
		}
		Finish(true);
	}

	/// <summary>
	/// Stops any move, removes the content and puts Movable back at its start.
	/// </summary>
	public void Reset()
	{
		if (m_Pressed)
			Release(false);
		StopMotion();
		m_Target = null;
		if (ExtensionUINode.IsNULL(m_Movable))
			return;
		m_Movable.RemoveAllNodes();
		m_Movable.Offset = m_StartOffset;
		RaiseUpdate(true);
		Finish(true);
	}

	/// <summary>
	/// Shifts the content, a running spring and a running drag by _Delta (lists that rebase their
	/// children keep the picture unchanged this way).
	/// </summary>
	public void UpdateOffsetWithSpringTarget(Vector2 _Delta, bool _Instant)
	{
		if (ExtensionUINode.IsNULL(m_Movable))
			return;
		float along = Vector2.Dot(_Delta, m_Direction);
		m_Movable.Offset += _Delta;
		m_SpringTarget += along;
		m_PressPosition += along;
		RaiseUpdate(_Instant);
	}

	/*Queries*/

	/// <summary>
	/// The active child of Movable whose centre is nearest the centre of the area.
	/// </summary>
	public UINode GetClosestChild()
	{
		return ClosestChildAt(ExtensionUINode.IsNotNULL(m_Movable) ? Position : 0f);
	}

	/// <summary>
	/// Whether any part of the node lies within the area.
	/// </summary>
	public bool IsVisible(UINode _Node)
	{
		if (ExtensionUINode.IsNULL(_Node))
			return false;
		return RectInWCS.Overlaps(_Node.RectInWCS);
	}

	/*Events*/

	public override UIEventType SupportEvents
	{
		get
		{
			UIEventType events = base.SupportEvents;
			if (!m_Lock)
				events |= UIEventType.MouseEvent;
			// Once pressed the drag follows the finger outside the area too.
			if (m_Pressed)
				events |= UIEventType.TouchOutside;
			return events;
		}
	}

	public override void OnProcessEvent(UIEvent _Event)
	{
		if (!m_Lock && ExtensionUINode.IsNotNULL(m_Movable))
		{
			Vector2 local = _Event.GetLocalPosition(transform);
			switch (_Event.Type)
			{
			case UIEventType.TouchDown:
				if (TouchRectInLCS.Contains(local))
					Press(local);
				break;
			case UIEventType.TouchMove:
				// A child (a button) may have taken the touch-down: the first move starts the press.
				if (!m_Pressed)
				{
					if (TouchRectInLCS.Contains(local))
						Press(local);
				}
				else if (Drag(local))
				{
					UseEvent(_Event);
				}
				break;
			case UIEventType.TouchUp:
				if (m_Pressed)
				{
					bool dragged = m_Dragging;
					Release(true);
					if (dragged)
						UseEvent(_Event);
				}
				break;
			}
		}
		base.OnProcessEvent(_Event);
	}

	protected override void DoDisable()
	{
		base.DoDisable();
		if (m_Pressed)
			Release(false);
	}

	private void Press(Vector2 _Local)
	{
		m_Pressed = true;
		m_Dragging = false;
		m_TouchStart = _Local;
		// A finger on a running list stops it.
		StopMotion();
		InvalidateSupportEvents();
	}

	// Follows the finger; true once the press is a drag of this area.
	private bool Drag(Vector2 _Local)
	{
		Vector2 delta = _Local - m_TouchStart;
		float along = Vector2.Dot(delta, m_Direction);
		if (!m_Dragging)
		{
			float across = (delta - along * m_Direction).magnitude;
			if (Mathf.Abs(along) < DRAG_THRESHOLD && across < DRAG_THRESHOLD)
				return false;
			if (across > Mathf.Abs(along))
			{
				// A move across the direction belongs to someone else (an outer list, say).
				Release(false);
				return false;
			}
			m_Dragging = true;
			// The drag takes the touch from the child it started on, so that child does not click.
			UIRender.HotControl = UniqueID;
			StopMotion();
			m_TouchStart = _Local;
			m_PressPosition = Position;
			m_SampleAlong = 0f;
			m_SampleTime = Time.time;
			m_Velocity = 0f;
			Begin(false);
			along = 0f;
		}

		float dt = Time.time - m_SampleTime;
		if (dt > 0f)
		{
			m_Velocity = Mathf.Lerp(m_Velocity, (along - m_SampleAlong) / dt, 0.8f);
			m_SampleAlong = along;
			m_SampleTime = Time.time;
		}

		float position = m_PressPosition + along;
		if (m_Restrict)
		{
			float min, max;
			GetBounds(out min, out max);
			if (position > max)
				position = max + (position - max) * OVERDRAG;
			else if (position < min)
				position = min + (position - min) * OVERDRAG;
		}
		Position = position;
		RaiseUpdate(false);
		return true;
	}

	private void Release(bool _Throw)
	{
		bool dragged = m_Dragging;
		m_Pressed = false;
		m_Dragging = false;
		if (UIRender.HotControl == UniqueID)
			UIRender.HotControl = 0;
		InvalidateSupportEvents();
		if (ExtensionUINode.IsNULL(m_Movable))
			return;
		float velocity = dragged && _Throw && Time.time - m_SampleTime <= HOLD_TIME ? m_Velocity : 0f;
		// A press that only stopped a running move settles from where it stopped.
		if (dragged || m_InMotion)
			Settle(velocity);
	}

	// After a release: snap to the child the throw points at, run on, or spring back in.
	private void Settle(float _Velocity)
	{
		float position = Position;
		if (m_Snap)
		{
			UINode target = ClosestChildAt(position + _Velocity / DECELERATION);
			if (target.IsNotNULL())
			{
				m_Target = target;
				SpringTo(CenteringPosition(target));
				return;
			}
		}
		if (m_Restrict && Mathf.Abs(Clamp(position) - position) > STOP_DISTANCE)
		{
			SpringTo(Clamp(position));
		}
		else if (Mathf.Abs(_Velocity) > STOP_SPEED)
		{
			Begin(false);
			m_Moving = true;
			m_Springing = false;
			m_Velocity = _Velocity;
		}
		else
		{
			Finish(false);
		}
	}

	private void Update()
	{
		if (ExtensionUINode.IsNULL(m_Movable) || m_Pressed)
			return;
		if (!m_Moving)
		{
			// Content that changed size or place while idle is brought back inside.
			if (m_Restrict)
			{
				float position = Position;
				if (Mathf.Abs(Clamp(position) - position) > STOP_DISTANCE)
					SpringTo(Clamp(position));
			}
			return;
		}
		float dt = Time.deltaTime;
		if (dt <= 0f)
			return;
		float current = Position;
		float next;
		bool done = false;
		if (m_Springing)
		{
			next = current + (m_SpringTarget - current) * (1f - Mathf.Exp(-SPRING * dt));
			if (Mathf.Abs(m_SpringTarget - next) < STOP_DISTANCE)
			{
				next = m_SpringTarget;
				done = true;
			}
		}
		else
		{
			next = current + m_Velocity * dt;
			m_Velocity *= Mathf.Exp(-DECELERATION * dt);
			float clamped = Clamp(next);
			if (m_Restrict && clamped != next)
			{
				// Ran into an end: the spring takes over from there.
				m_Springing = true;
				m_SpringTarget = clamped;
				m_Velocity = 0f;
			}
			else if (Mathf.Abs(m_Velocity) < STOP_SPEED)
			{
				done = true;
			}
		}
		Position = next;
		RaiseUpdate(false);
		if (done)
		{
			StopMotion();
			Finish(false);
		}
	}

	private void MoveToPosition(float _Position, bool _Instant)
	{
		if (m_Pressed)
			Release(false);
		if (m_Restrict)
			_Position = Clamp(_Position);
		if (_Instant)
		{
			StopMotion();
			Begin(true);
			Position = _Position;
			RaiseUpdate(true);
			Finish(true);
		}
		else
		{
			SpringTo(_Position);
		}
	}

	private void SpringTo(float _Position)
	{
		if (m_Restrict)
			_Position = Clamp(_Position);
		if (Mathf.Abs(_Position - Position) < STOP_DISTANCE)
		{
			StopMotion();
			Position = _Position;
			RaiseUpdate(false);
			Finish(false);
			return;
		}
		Begin(false);
		m_Moving = true;
		m_Springing = true;
		m_SpringTarget = _Position;
		m_Velocity = 0f;
	}

	private void StopMotion()
	{
		m_Moving = false;
		m_Springing = false;
		m_Velocity = 0f;
	}

	private void Begin(bool _Instant)
	{
		if (m_InMotion)
			return;
		m_InMotion = true;
		if (OnBegin != null)
			OnBegin(_Instant);
	}

	private void RaiseUpdate(bool _Instant)
	{
		if (OnUpdate != null)
			OnUpdate(_Instant);
	}

	private void Finish(bool _Instant)
	{
		if (!m_InMotion)
			return;
		m_InMotion = false;
		if (OnFinish != null)
			OnFinish(_Instant);
	}

	/*Geometry along the direction*/

	// Offset of the Movable along the direction.
	private float Position
	{
		get { return Vector2.Dot(m_Movable.Offset, m_Direction); }
		set { m_Movable.Offset += (value - Position) * m_Direction; }
	}

	private void GetExtent(Rect _Rect, out float _Min, out float _Max)
	{
		float a = Vector2.Dot(_Rect.min, m_Direction);
		float b = Vector2.Dot(_Rect.max, m_Direction);
		_Min = Mathf.Min(a, b);
		_Max = Mathf.Max(a, b);
	}

	private void GetView(out float _Min, out float _Max)
	{
		GetExtent(RectInLCS, out _Min, out _Max);
	}

	// Positions that keep the content over the area: its start at the area's start, its end not
	// above the area's end; content smaller than the area stays at the start.
	private void GetBounds(out float _Min, out float _Max)
	{
		float viewMin, viewMax, contentMin, contentMax;
		GetView(out viewMin, out viewMax);
		GetExtent(m_Movable.RectInLCS, out contentMin, out contentMax);
		_Max = viewMin - contentMin;
		_Min = Mathf.Min(_Max, viewMax - contentMax);
	}

	private float Clamp(float _Position)
	{
		float min, max;
		GetBounds(out min, out max);
		return Mathf.Clamp(_Position, min, max);
	}

	// The child's rect in this node's space at the Movable's current offset.
	private Rect ChildRectInOwnSpace(UINode _Child)
	{
		Rect rect = _Child.Rect;
		for (UINode parent = _Child.Parent; ExtensionUINode.IsNotNULL(parent) && (object)parent != (object)this; parent = parent.Parent)
			rect.position += parent.Offset;
		return rect;
	}

	private float CenteringPosition(UINode _Child)
	{
		float viewMin, viewMax, childMin, childMax;
		GetView(out viewMin, out viewMax);
		GetExtent(ChildRectInOwnSpace(_Child), out childMin, out childMax);
		return Position + (viewMin + viewMax) * 0.5f - (childMin + childMax) * 0.5f;
	}

	// The child nearest the centre of the area if the Movable were at _Position.
	private UINode ClosestChildAt(float _Position)
	{
		if (ExtensionUINode.IsNULL(m_Movable))
			return null;
		float viewMin, viewMax;
		GetView(out viewMin, out viewMax);
		float centre = (viewMin + viewMax) * 0.5f;
		float shift = _Position - Position;
		UINode closest = null;
		float best = float.MaxValue;
		List<UINode> childs = m_Movable.GetChilds();
		foreach (UINode child in childs)
		{
			if (!child.IsActiveSelf)
				continue;
			float childMin, childMax;
			GetExtent(ChildRectInOwnSpace(child), out childMin, out childMax);
			float distance = Mathf.Abs((childMin + childMax) * 0.5f + shift - centre);
			if (distance < best)
			{
				best = distance;
				closest = child;
			}
		}
		return closest;
	}

	private bool IsMovableChild(UINode _Node)
	{
		return ExtensionUINode.IsNotNULL(_Node) && ExtensionUINode.IsNotNULL(m_Movable) && (object)_Node.Parent == (object)m_Movable && _Node.IsActiveSelf;
	}
}
