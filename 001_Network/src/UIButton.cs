/*
 * A pooled, touchable label that turns a touch down followed by a release into its Action. It also
 * offers optional down, up and move callbacks, a Deferred callback after half a second of holding,
 * and a hover cross-fade. OnProcessEvent drives all input: a touch down inside the rect takes hot
 * control and sets Pressed, and only the hot-control holder reacts to later moves and the release.
 * Hover is a Smoother stepped in Update, whose phase SetImagesPhase maps through the hover
 * modificator to the alphas of the normal and hover image and text. The static Create overloads
 * get the node from UITools.CreateObject and then build its children through the instance Create.
 */
using System;
using System.Collections;
using UnityEngine;

[UIPool.PoolType]
public class UIButton : UILabel
{
	/// <summary>
	/// Seconds the StartCountingTouchTime coroutine waits before it may call Deferred.
	/// </summary>
	private const float DEFERRED_ACTION_TIME = 0.5f;

	private const float HOVER_UP_ANIMATION_TIME = 0.1f;

	private const float HOVER_DOWN_ANIMATION_TIME = 0.2f;

	private object m_Tags;

	private UIStyle m_Style;

	/// <summary>
	/// When false, touches on the button are still used but never press it, start the deferred
	/// timer or run Action.
	/// </summary>
	private bool m_Condition;

	private Action m_Action;

	private Action m_Deferred;

	private Action<UIEvent> m_TouchDown;

	private Action<UIEvent> m_TouchUp;

	private Action<UIEvent> m_TouchMove;

	/// <summary>
	/// Margin added on every side of RectInLCS for the release and move tests, so a 100x40 rect is
	/// tested as 170x110.
	/// </summary>
	private readonly RectOffset TOUCH_AREA_OFFSET = new RectOffset(35, 35, 35, 35);

	private Color m_StartAlphaChangeImageColor;

	private UIImage m_HoverAlphaChangeImage;

	private UIImage m_HoverImage;

	private UIText m_HoverText;

	/// <summary>
	/// Only created when a hover modificator is given; while null, Update, AreaHovered and
	/// SetImagesPhase leave the alphas untouched.
	/// </summary>
	private Smoother m_HoverPhase;

	/// <summary>
	/// Last phase pushed to the alphas; UpdateHoverPhase reapplies only when the Smoother's phase
	/// differs from it.
	/// </summary>
	private float m_PreviousPhase;

	private bool m_Hovered;

	private UIButtonHoverModificator m_HoverModificator;

	/// <summary>
	/// Set to Hover when hovering starts and back to Normal only once the phase falls to exactly 0.
	/// </summary>
	private UIStyleStateType m_HoverStateType;

	private bool m_Pressed;

	public bool Condition
	{
		get
		{
			return m_Condition;
		}
		set
		{
			m_Condition = value;
		}
	}

	public Action Action
	{
		get
		{
			return m_Action;
		}
		set
		{
			m_Action = value;
		}
	}

	public Action Deferred
	{
		get
		{
			return m_Deferred;
		}
		set
		{
			m_Deferred = value;
		}
	}

	public Action<UIEvent> TouchDown
	{
		get
		{
			return m_TouchDown;
		}
		set
		{
			m_TouchDown = value;
		}
	}

	public Action<UIEvent> TouchUp
	{
		get
		{
			return m_TouchUp;
		}
		set
		{
			m_TouchUp = value;
		}
	}

	public Action<UIEvent> TouchMove
	{
		get
		{
			return m_TouchMove;
		}
		set
		{
			m_TouchMove = value;
		}
	}

	private UIStyleStateType HoverImageState
	{
		get
		{
			return m_HoverStateType;
		}
		set
		{
			m_HoverStateType = value;
		}
	}

	/// <summary>
	/// The setter writes both the normal and the hover text, so the two cross-faded labels always
	/// show the same string; the getter gives an empty string when there is no text node.
	/// </summary>
	public override string Text
	{
		get
		{
			return ExtensionUINode.IsNotNULL(m_Text) ? m_Text.Text : string.Empty;
		}
		set
		{
			if (ExtensionUINode.IsNotNULL(m_Text))
			{
				m_Text.Text = value;
			}
			if (ExtensionUINode.IsNotNULL(m_HoverText))
			{
				m_HoverText.Text = value;
			}
		}
	}

	public UIStyle ImageStyle
	{
		get
		{
			return m_Image.Style;
		}
		set
		{
			m_Image.Style = value;
		}
	}

	/// <summary>
	/// TouchOutside and TouchPressed are requested only during a press; the Pressed setter calls
	/// InvalidateSupportEvents so this set is re-read when the press starts or ends.
	/// </summary>
	public override UIEventType SupportEvents
	{
		get
		{
			UIEventType events = base.SupportEvents | UIEventType.MouseEvent;
			if (Pressed)
			{
				events |= UIEventType.TouchOutside | UIEventType.TouchPressed;
			}
			return events;
		}
	}

	public object Tag
	{
		get
		{
			return m_Tags;
		}
		set
		{
			m_Tags = value;
		}
	}

	public bool Pressed
	{
		get
		{
			return m_Pressed;
		}
		private set
		{
			// The guard skips InvalidateSupportEvents when the value does not change, for example
			// on every TouchUp of a button that was never pressed.
			if (m_Pressed != value)
			{
				m_Pressed = value;
				InvalidateSupportEvents();
			}
		}
	}

	/// <summary>
	/// Forwards to the overload taking a condition, with Condition set to true.
	/// </summary>
	public static UIButton Create(UINode _Group, string _ID, Rect _Rect, string _Text, UIStyle _Style, Action _Action, UIButtonHoverModificator _HoverModificator = null)
	{
		return Create(_Group, _ID, _Rect, _Text, true, _Style, _Action, _HoverModificator);
	}

	/// <summary>
	/// Unlike the other overloads, this one lets the caller pick the initial style state, and it
	/// builds no frame or more-view node.
	/// </summary>
	public static UIButton Create(UINode _Group, string _ID, Rect _Rect, string _Text, UIStyle _Style, UIStyleStateType _StyleState, Action _Action, UIButtonHoverModificator _HoverModificator = null)
	{
		UIButton button = UITools.CreateObject<UIButton>(_Group, _ID);
		button.Create(_Rect, null, _Text, null, _StyleState, true, _Style, _Action, _HoverModificator);
		return button;
	}

	/// <summary>
	/// Frame and more-view nodes are created after the content; each of these calls does nothing
	/// when its argument is null.
	/// </summary>
	public static UIButton Create(UINode _Group, string _ID, Rect _Rect, string _Text, bool _Condition, UIStyle _Style, Action _Action, UIButtonHoverModificator _HoverModificator = null, UIStyle _FrameStyle = null, Action<UINode> _MoreView = null)
	{
		UIButton button = Create(_Group, _ID, _Rect, null, _Text, null, _Condition, _Style, _Action, _HoverModificator);
		button.CreateFrame(_FrameStyle);
		button.CreateMoreView(_MoreView);
		return button;
	}

	public static UIButton Create(UINode _Group, string _ID, Rect _Rect, Action<UINode> _PreContent, string _Text, Action<UINode> _PostContent, bool _Condition, UIStyle _Style, Action _Action, UIButtonHoverModificator _HoverModificator = null)
	{
		UIButton button = UITools.CreateObject<UIButton>(_Group, _ID);
		button.Create(_Rect, _PreContent, _Text, _PostContent, UIStyleStateType.Normal, _Condition, _Style, _Action, _HoverModificator);
		return button;
	}

	public static UIButton Create(UINode _Group, string _ID, Rect _Rect, bool _Shadow, bool _Shine, bool _MiniTile, string _Text, UIStyle _Style, Action _Action, UIButtonHoverModificator _HoverModificator = null, UIStyle _ShineStyle = null)
	{
		return Create(_Group, _ID, _Rect, _Shadow, _Shine, _MiniTile, _Text, null, _Style, _Action, _HoverModificator, _ShineStyle);
	}

	public static UIButton Create(UINode _Group, string _ID, Rect _Rect, bool _Shadow, bool _Shine, bool _MiniTile, string _Text, Action<UINode> _MoreView, UIStyle _Style, Action _Action, UIButtonHoverModificator _HoverModificator = null, UIStyle _ShineStyle = null)
	{
		return Create(_Group, _ID, _Rect, _Shadow, _Shine, _MiniTile, _Text, _MoreView, _Style, _Action, _HoverModificator, null, _ShineStyle);
	}

	public static UIButton Create(UINode _Group, string _ID, Rect _Rect, bool _Shadow, bool _Shine, bool _MiniTile, string _Text, Action<UINode> _MoreView, UIStyle _Style, Action _Action, UIButtonHoverModificator _HoverModificator, UIStyle _FrameStyle, UIStyle _ShineStyle)
	{
		// The content style keeps _Style but clears its Normal and Active image names, so the
		// button's own image draws nothing and the look comes from the layered pre-content below.
		UIStyle contentStyle = new UIStyle(_Style);
		contentStyle.StateNormal.ImageName = (contentStyle.StateActive.ImageName = null);
		UIButton button = Create(_Group, _ID, _Rect, (UINode _Node) => UIResizableNode.Create(_Node, "ResizableNode", _Node.RectInLCS, delegate(UINode _ResNode)
		{
			UIImage.Create(_ResNode, "background", _ResNode.RectInLCS, _Style);
			// _MiniTile picks the "button_tile" style, otherwise "button_tile_2".
			UIImage.Create(_ResNode, "tile", _ResNode.RectInLCS, _MiniTile ? UIRender.GetStyle("button_tile") : UIRender.GetStyle("button_tile_2"));
			if (_Shine)
			{
				// The lambda assigns the captured parameter, so the default shine style is looked
				// up only when no shine style was passed.
				if (_ShineStyle == null)
				{
					_ShineStyle = UIRender.GetStyle("button_shine");
				}
				UIImage.Create(_ResNode, "shinene", _ResNode.RectInLCS, _ShineStyle);
			}
		}), _Text, _MoreView, true, contentStyle, _Action, _HoverModificator);
		// An explicit frame style wins; otherwise GetFrameStyle derives one from the button style
		// and the shadow flag.
		UIStyle frameStyle = (_FrameStyle == null) ? GetFrameStyle(_Style, _Shadow) : _FrameStyle;
		button.CreateFrame(frameStyle);
		return button;
	}

	public void SetState(bool _Enable)
	{
		Condition = _Enable;
		// Disabling also halves the alpha: true gives 1, false gives 0.5.
		SetAlpha(_Enable ? 1f : 0.5f);
	}

	/// <summary>
	/// Runs once per hover entry because of the m_Hovered guard; it enables the Smoother at speed
	/// 10, twice the speed AreaHoverEnded uses.
	/// </summary>
	public void AreaHovered()
	{
		if (!m_Hovered)
		{
			m_Hovered = true;
			if (m_HoverPhase != null)
			{
				m_HoverPhase.Speed = 10f;
				m_HoverPhase.Enable = true;
			}
			OnHovered(m_Hovered);
		}
	}

	public void AreaHoverEnded()
	{
		if (m_Hovered)
		{
			m_Hovered = false;
			if (m_HoverPhase != null)
			{
				m_HoverPhase.Speed = 5f;
				m_HoverPhase.Enable = false;
			}
			OnHovered(m_Hovered);
		}
	}

	public override void OnProcessEvent(UIEvent _Event)
	{
		switch (_Event.Type)
		{
		case UIEventType.TouchDown:
		// A Check touch down still takes hot and focus control and is used, but IsCheck keeps it
		// from pressing the button or starting the deferred timer.
		case UIEventType.TouchDown | UIEventType.Check:
		{
			Vector2 localPosition = _Event.GetLocalPosition(base.transform);
			if (RectInLCS.Contains(localPosition))
			{
				SetHotControlAndFocusControl();
				if (m_Condition && !_Event.IsCheck)
				{
					Pressed = true;
					ProcessTouchDown(_Event);
					AreaHovered();
				}
				// The event is used whenever the touch lands in the rect, even if the button is
				// disabled.
				UseEvent(_Event);
			}
			break;
		}
		case UIEventType.TouchUp:
		{
			// Hover always ends and Pressed always clears on release, even when another control
			// held hot control.
			AreaHoverEnded();
			// Only the button that captured the touch on touch down processes the release.
			if (UIRender.HotControl == UniqueID)
			{
				// Hot control is released before the TouchUp callback and Action run.
				UIRender.HotControl = 0;
				ProcessTouchUp(_Event);
				Vector2 localPosition = _Event.GetLocalPosition(base.transform);
				// The release counts as a click anywhere within 35 units beyond the button rect on
				// each side, so a finger drifting slightly off still triggers the action; the
				// touch-down test above uses the exact rect.
				if (TOUCH_AREA_OFFSET.Add(RectInLCS).Contains(localPosition) && m_Condition)
				{
					// The click sound plays before Action, and it plays even when Action is null.
					PlaySound();
					if (m_Action != null)
					{
						m_Action();
					}
				}
			}
			Pressed = false;
			break;
		}
		case UIEventType.TouchMove:
			// Only the hot-control holder gets the TouchMove callback and can stay hovered, so
			// dragging beyond the enlarged rect ends the hover. That also blocks Deferred, because
			// StartCountingTouchTime requires m_Hovered.
			if (UIRender.HotControl == UniqueID)
			{
				ProcessTouchMove(_Event);
			}
			if (TOUCH_AREA_OFFSET.Add(RectInLCS).Contains(_Event.GetLocalPosition(base.transform)) && UIRender.HotControl == UniqueID)
			{
				AreaHovered();
			}
			else
			{
				AreaHoverEnded();
			}
			break;
		}
		base.OnProcessEvent(_Event);
	}

	private void Update()
	{
		// Steps the Smoother once per frame and pushes its phase to the alphas only when it
		// changed.
		if (m_HoverPhase != null)
		{
			m_HoverPhase.Update();
			UpdateHoverPhase();
		}
	}

	protected override void DoDisable()
	{
		base.DoDisable();
		// Hover is cancelled rather than ended so that the alphas reset at once, and Pressed is
		// cleared so a disabled button does not stay pressed.
		AreaHoverCanceled();
		Pressed = false;
	}

	private void ProcessTouchMove(UIEvent _Event)
	{
		if (m_TouchMove != null)
		{
			m_TouchMove(_Event);
		}
	}

	private void ProcessTouchDown(UIEvent _Event)
	{
		if (m_TouchDown != null)
		{
			m_TouchDown(_Event);
		}
		// The coroutine is started by name so that ProcessTouchUp can stop it with StopCoroutine
		// and the same name.
		StartCoroutine("StartCountingTouchTime");
	}

	private void ProcessTouchUp(UIEvent _Event)
	{
		if (m_TouchUp != null)
		{
			m_TouchUp(_Event);
		}
		StopCoroutine("StartCountingTouchTime");
	}

	/// <summary>
	/// After 0.5 s, Deferred runs only if the node still exists and the touch is still pressed and
	/// hovered. A release at 0.3 s stops the coroutine first. A release after Deferred has fired
	/// still runs Action if it lands in the enlarged rect.
	/// </summary>
	private IEnumerator StartCountingTouchTime()
	{
		yield return new WaitForSeconds(DEFERRED_ACTION_TIME);
		if (ExtensionUINode.IsNotNULL(this) && m_Deferred != null && m_Hovered && Pressed)
		{
			m_Deferred();
		}
	}

	/// <summary>
	/// Children are created in order: pre_content, then the images and texts, then post_content.
	/// Without a hover modificator, or without a hover state in the style, the base label's Create
	/// builds the content instead.
	/// </summary>
	protected void Create(Rect _Rect, Action<UINode> _PreContent, string _Text, Action<UINode> _PostContent, UIStyleStateType _StyleState, bool _Condition, UIStyle _Style, Action _Action, UIButtonHoverModificator _HoverModificator = null)
	{
		base.Create(_Rect);
		if (_PreContent != null)
		{
			UINode preContent = UINode.Create(this, "pre_content", RectInLCS);
			preContent.IgnoreEvents = true;
			_PreContent(preContent);
		}
		m_Condition = _Condition;
		m_Style = _Style;
		m_Action = _Action;
		m_HoverModificator = _HoverModificator;
		bool hasHoverState = _Style != null && _Style.StateHover != null;
		bool hasHoverModificator = m_HoverModificator != null;
		if (hasHoverModificator)
		{
			m_HoverPhase = new Smoother();
			if (hasHoverState)
			{
				// BETWEEN_CONTENT and ABOVE_LABEL build the same order. BELOW_LABEL creates the
				// hover image before the normal image, and the hover text always follows the
				// normal text.
				switch (_HoverModificator.HoverOrder)
				{
				case UIHoverOrder.BELOW_LABEL:
					CreateHoverImage(_Style);
					CreateImage(_StyleState, _Style);
					CreateText(_Text, _Style, false);
					CreateHoverText(_Text, _Style, false);
					break;
				case UIHoverOrder.BETWEEN_CONTENT:
					CreateImage(_StyleState, _Style);
					CreateHoverImage(_Style);
					CreateText(_Text, _Style, false);
					CreateHoverText(_Text, _Style, false);
					break;
				case UIHoverOrder.ABOVE_LABEL:
					CreateImage(_StyleState, _Style);
					CreateHoverImage(_Style);
					CreateText(_Text, _Style, false);
					CreateHoverText(_Text, _Style, false);
					break;
				default:
					// An unknown order only logs a warning, so the button gets no image or text at
					// all.
					Print.LogWarning("Unknown UIHoverOrder value passed to UIButton : " + _HoverModificator.HoverOrder);
					break;
				}
			}
			else
			{
				Create(_Rect, _Text, _StyleState, _Style);
			}
		}
		else
		{
			Create(_Rect, _Text, _StyleState, _Style);
		}
		if (_PostContent != null)
		{
			UINode postContent = UINode.Create(this, "post_content", RectInLCS);
			postContent.IgnoreEvents = true;
			_PostContent(postContent);
		}
	}

	private void CreateHoverImage(UIStyle _Style)
	{
		// Created at most once, and it starts fully transparent until SetImagesPhase raises its
		// alpha.
		if (!ExtensionUINode.IsNotNULL(m_HoverImage))
		{
			m_HoverImage = UIImage.Create(this, "hover_image", RectInLCS, UIStyleStateType.Hover, false, _Style);
			m_HoverImage.IgnoreEvents = true;
			m_HoverImage.Alpha = 0f;
		}
	}

	private void CreateHoverText(string _Text, UIStyle _Style, bool _UseMetaText)
	{
		// Created at most once and starts at alpha 0; every call in this class passes false for
		// _UseMetaText.
		if (!ExtensionUINode.IsNotNULL(m_HoverText))
		{
			m_HoverText = UIText.Create(this, "hover_text", RectInLCS, _Text, UIStyleStateType.Hover, _Style, _UseMetaText);
			m_HoverText.IgnoreEvents = true;
			m_HoverText.Alpha = 0f;
		}
	}

	private void CreateMoreView(Action<UINode> _MoreView)
	{
		if (_MoreView != null)
		{
			UINode moreView = UINode.Create(this, "button_more_view", RectInLCS);
			moreView.IgnoreEvents = true;
			_MoreView(moreView);
		}
	}

	protected void CreateFrame(UIStyle _FrameStyle)
	{
		if (_FrameStyle != null)
		{
			UIResizableNode.Create(this, "ResizableNode", RectInLCS, delegate(UINode _Node)
			{
				// The frame rect is the node rect with the frame style's padding applied.
				UIFrame.Create(_Node, "button_frame", _FrameStyle.AddPaddingToRect(_Node.RectInLCS), _FrameStyle);
			});
		}
	}

	/// <summary>
	/// The only work done here is to end the hover; subclasses may override it.
	/// </summary>
	protected virtual void UsedEvent()
	{
		AreaHoverEnded();
	}

	/// <summary>
	/// Unlike AreaHoverEnded, this swaps in a fresh Smoother and applies its phase immediately, so
	/// the alphas do not fade out over later frames.
	/// </summary>
	private void AreaHoverCanceled()
	{
		AreaHoverEnded();
		if (m_HoverPhase != null)
		{
			m_HoverPhase = new Smoother();
			UpdateHoverPhase();
		}
	}

	private void OnHovered(bool _Hovered)
	{
		// On entry, the last phase is reapplied and the state switches to Hover; the switch back
		// happens in OnHoverPhaseChanged.
		if (_Hovered && HoverImageState != UIStyleStateType.Hover)
		{
			SetImagesPhase(m_PreviousPhase);
			HoverImageState = UIStyleStateType.Hover;
		}
	}

	private void OnHoverPhaseChanged(float _HoverPhase)
	{
		SetImagesPhase(_HoverPhase);
		if (_HoverPhase == 0f && HoverImageState == UIStyleStateType.Hover)
		{
			HoverImageState = UIStyleStateType.Normal;
		}
	}

	private void UpdateHoverPhase()
	{
		float phase = m_HoverPhase.Phase;
		if (phase != m_PreviousPhase)
		{
			m_PreviousPhase = phase;
			OnHoverPhaseChanged(phase);
		}
	}

	/// <summary>
	/// The modificator maps one phase into four alphas through GetPhaseForParameter. Each node is
	/// null-checked because the hover image and text exist only when the style has a hover state.
	/// Without a modificator nothing changes.
	/// </summary>
	private void SetImagesPhase(float _NewPhase)
	{
		if (m_HoverModificator != null)
		{
			float normalImagePhase = m_HoverModificator.GetPhaseForParameter(_NewPhase, m_HoverModificator.NormalSpriteChangeParameter);
			float hoverImagePhase = m_HoverModificator.GetPhaseForParameter(_NewPhase, m_HoverModificator.HoverSpriteChangeParameter);
			float normalTextPhase = m_HoverModificator.GetPhaseForParameter(_NewPhase, m_HoverModificator.NormalTextChangeParameter);
			float hoverTextPhase = m_HoverModificator.GetPhaseForParameter(_NewPhase, m_HoverModificator.HoverTextChangeParameter);
			if (ExtensionUINode.IsNotNULL(m_Image))
			{
				m_Image.Alpha = normalImagePhase;
			}
			if (ExtensionUINode.IsNotNULL(m_HoverImage))
			{
				m_HoverImage.Alpha = hoverImagePhase;
			}
			if (ExtensionUINode.IsNotNULL(m_Text))
			{
				m_Text.Alpha = normalTextPhase;
			}
			if (ExtensionUINode.IsNotNULL(m_HoverText))
			{
				m_HoverText.Alpha = hoverTextPhase;
			}
		}
	}

	protected void PlaySound()
	{
		// The clip plays only for a real style that has a ClickSfx, and it plays at the world
		// origin.
		if (m_Style != null && m_Style != UIStyle.none && m_Style.ClickSfx != null)
		{
			AudioSource.PlayClipAtPoint(m_Style.ClickSfx, Vector3.zero);
		}
	}

	private static UIStyle GetFrameStyle(UIStyle _OriginStyle, bool _Shadow)
	{
		// The name adds "_shadow" and "_hd" as flagged: shadow on an HD build gives
		// "button_frame_shadow_hd", and neither flag gives "button_frame".
		string _Name = string.Format("button_frame{0}{1}", _Shadow ? "_shadow" : string.Empty, AppConfig.IS_HD ? "_hd" : string.Empty);
		UIStyle frameStyle = new UIStyle(UIRender.GetStyle(_Name));
		// A focused image name on the button style replaces the frame's normal image.
		if (_OriginStyle != null && !string.IsNullOrEmpty(_OriginStyle.StateFocused.ImageName))
		{
			frameStyle.StateNormal.ImageName = _OriginStyle.StateFocused.ImageName;
		}
		return frameStyle;
	}
}
