/*
 * Dims the whole screen except a padded window around the Play Now button, then plays a hand
 * animation that slides in, presses the button and leaves. The static Create builds the node under
 * the viewport and cuts the overlay around the button. StartTutorial runs either right away or
 * from DoEnable, once the node is active in the hierarchy. It chains the coroutines in
 * ShowFingerCoroutine: fade in, move, press, move off, fade out, then Remove. While shown,
 * touch-downs outside the button go to UseEvent, and any multiview change removes the tutorial
 * early.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UIPlayNowTutorial : UINode {

	/// <summary>
	/// Seconds used for each fade and also for the final finger move off-screen.
	/// </summary>
	private const float ALPHA_DURATION = 0.6f;

	/// <summary>
	/// Static flag shared by all instances; nothing in this class reads or writes it.
	/// </summary>
	private static bool m_NeedToShow = false;
	public static bool NeedToShow {
		get { return m_NeedToShow; }
		set { m_NeedToShow = value; }
	}

	private UIButton m_Button;
	private UINode m_Finger;
	/// <summary>
	/// Filled on first use by FingerOffset from the finger style's padding, then reused.
	/// </summary>
	private Vector2? m_FingerOffset = null;
	/// <summary>
	/// Set by StartTutorial so that a later DoEnable does not start a second animation.
	/// </summary>
	private bool m_Started;

	public UIPlayNowTutorial() : base() {}

	public static UIPlayNowTutorial Create(UINode _Parent, UIButton _PlayNowButton) {
        UIPlayNowTutorial inst = UITools.CreateObject<UIPlayNowTutorial>(_Parent, "playnow_tutorial");
		inst.Create(_PlayNowButton);
		return inst;
	}

	public override UIEventType SupportEvents { get {return base.SupportEvents | UIEventType.CheckEvents;} }
	public override void OnProcessEvent(UIEvent _Event) {
		if (this.IsNULL()) {return;}

		// Check events go straight to the base handler without the touch test below.
		if (_Event.IsCheck) {
			base.OnProcessEvent(_Event);
			return;
		}

		// Only touch-down is tested; every other event type returns here without reaching the base
		// handler.
		if (_Event.Type != UIEventType.TouchDown) {return;}

		// The touch is converted into the button's local space so it can be tested against
		// RectInLCS. Touches outside go to UseEvent and touches inside are left alone; both then
		// reach the base handler.
		Vector2 buttonPos = _Event.GetLocalPosition(m_Button.transform);
		if (!m_Button.RectInLCS.Contains(buttonPos)) {
			UseEvent(_Event);
		}

		base.OnProcessEvent(_Event);
	}


	protected override void DoEnable() {
		base.DoEnable();
		// Built inside a page that is not shown yet, the animation starts when the page is.
		if (m_Button != null && !m_Started) {
			StartTutorial();
		}
		if (MultiviewManager.instance.IsNotNULL()) {
			// Subscribed on every enable and removed again in DoDisable, so a disabled tutorial
			// holds no handler.
			MultiviewManager.instance.OnMultiviewChanged += HandleOnMultiviewChanged;
		}
	}
	protected override void DoDisable() {
		base.DoDisable();
		if (MultiviewManager.instance.IsNotNULL()) {
			MultiviewManager.instance.OnMultiviewChanged -= HandleOnMultiviewChanged;
		}
	}

	private void Create(UIButton _PlayNowButton) {
		base.Create(UICamera.viewPort);

		m_Button = _PlayNowButton;

		// RectOffset(left, right, top, bottom) grows the button's world rect by 80 on each side
		// and 50 above and below; a 100×40 button at (200, 300) gives a 260×140 cutout at (120,
		// 250).
		Rect cutout = new RectOffset(80, 80, 50, 50).Add(m_Button.RectInWCS);

		UINode screen = CreateBlackScreenAround(UICamera.viewPort, cutout);
		// The dark panels and the selection frame ignore events, leaving touch handling to this
		// node's OnProcessEvent.
		screen.IgnoreEvents = true;

		UIImage inner = UIImage.Create(screen, "inner", cutout, UIRender.GetStyle("playnow_tutorial_selection"));
		inner.IgnoreEvents = true;

		// Starts fully transparent; ShowFingerCoroutine fades it up to 1.
		Alpha = 0f;

		// Unity cannot start a coroutine on an inactive object, so in that case DoEnable starts
		// the tutorial later.
		if (gameObject.activeInHierarchy) {
			StartTutorial();
		}
	}

	/// <summary>
	/// Any multiview change removes the tutorial, even in the middle of the animation; the slot
	/// argument is not used.
	/// </summary>
	private void HandleOnMultiviewChanged(MultiviewSlot _Slot) {
		if (this.IsNotNULL()) {
			Remove();
		}
	}

	private IEnumerator ShowFingerCoroutine(Vector2 _FromPos, Vector2 _TouchPos, Vector2 _ToPos) {
		// The finger is created only once, at the start position and with the sprite's own size.
		if (m_Finger.IsNULL()) {
			UIStyle fingerStyle = FingerStyle;
			m_Finger = UIImage.Create(this, "Finger", new Rect(_FromPos.x, _FromPos.y, fingerStyle.SpriteSize.width, fingerStyle.SpriteSize.height), fingerStyle);
			m_Finger.IgnoreEvents = true;
		}

		// Each step is awaited in turn: fade in 0.6 s, travel to the touch point 1.3 s, pause 0.2
		// s, press 1.1 s, pause 0.3 s, leave 0.6 s, fade out 0.6 s. That is about 4.7 s in all
		// before removal.
		yield return StartCoroutine(AnimateAlpha(this, ALPHA_DURATION, 1f));
		yield return StartCoroutine(MoveFingerToPoint(_TouchPos, 1.3f));
		yield return new WaitForSeconds(0.2f);
		yield return StartCoroutine(FingerTouch(0.4f, 0.3f, 0.4f));
		yield return new WaitForSeconds(0.3f);
		yield return StartCoroutine(MoveFingerToPoint(_ToPos, ALPHA_DURATION));
		yield return StartCoroutine(AnimateAlpha(this, ALPHA_DURATION, 0f));

		if (this.IsNotNULL()) {
			Remove();
		}
	}

	private IEnumerator FingerTouch(float _TouchDownDuration, float _Delay, float _TouchUpDuration) {
		// Runs alongside the press without being awaited. The button is hovered 0.22 s in (0.4 ×
		// 0.55) and released 0.7 s later, at 0.92 s of the 1.1 s press.
		StartCoroutine(ImitateButtonTouch(_TouchDownDuration * 0.55f, 0.7f));

		float time = 0f;
		while (time < _TouchDownDuration) {
			// Eases the scale from 1 to 0.9. The loop can stop one frame short of t = 1, so the
			// exact value is set after it.
			float newScale = Mathf.SmoothStep(1f, 0.9f, time / _TouchDownDuration);
			m_Finger.transform.localScale = new Vector3(newScale, newScale, m_Finger.transform.localScale.z);

			yield return new WaitForEndOfFrame();
			time += Time.deltaTime;
		}
		m_Finger.transform.localScale = new Vector3(0.9f, 0.9f, m_Finger.transform.localScale.z);

		// The finger is held down for _Delay, then eased back to 1 the same way.
		yield return new WaitForSeconds(_Delay);

		time = 0f;
		while (time < _TouchUpDuration) {
			float newScale = Mathf.SmoothStep(0.9f, 1f, time / _TouchUpDuration);
			m_Finger.transform.localScale = new Vector3(newScale, newScale, m_Finger.transform.localScale.z);

			yield return new WaitForEndOfFrame();
			time += Time.deltaTime;
		}
		m_Finger.transform.localScale = new Vector3(1f, 1f, m_Finger.transform.localScale.z);
	}

	private IEnumerator ImitateButtonTouch(float _Delay, float _TouchDelay) {
		yield return new WaitForSeconds(_Delay);

		m_Button.AreaHovered();

		yield return new WaitForSeconds(_TouchDelay);

		m_Button.AreaHoverEnded();
	}


	private IEnumerator MoveFingerToPoint(Vector2 _TargetPoint, float _Duration) {
		// The target is shifted by FingerOffset, and the move starts from wherever the finger
		// currently is.
		Vector2 targetPos = new Vector2(_TargetPoint.x + FingerOffset.x, _TargetPoint.y + FingerOffset.y);

		float time = 0f;
		Vector3 fromPos = m_Finger.transform.localPosition;
		while (time < _Duration) {
			// Each axis is eased with SmoothStep on the elapsed fraction; the assignment after the
			// loop snaps exactly onto the target.
			float newX = Mathf.SmoothStep(fromPos.x, targetPos.x, time / _Duration);
			float newY = Mathf.SmoothStep(fromPos.y, targetPos.y, time / _Duration);
			m_Finger.transform.localPosition = new Vector3(newX, newY, m_Finger.transform.localPosition.z);

			yield return new WaitForEndOfFrame();
			time += Time.deltaTime;
		}

		m_Finger.transform.localPosition = new Vector3(targetPos.x, targetPos.y, m_Finger.transform.localPosition.z);
	}

	private IEnumerator AnimateAlpha(UINode _Node, float _Delay, float _Alpha) {
		float startTime = Time.time;

		// Returns at once if the node already has the target alpha.
		if (_Node.Alpha.CompareTo(_Alpha) == 0) {
			yield break;
		}

		// Each frame adds a linear share of the difference, scaled by deltaTime. Going from 0 to 1
		// over 0.6 s at 60 fps adds about 0.028 per frame, and the final assignment removes any
		// overshoot or shortfall.
		float alphaDif = _Alpha - _Node.Alpha;
		while (Time.time < startTime + _Delay) {
			_Node.Alpha += (alphaDif * Time.deltaTime / _Delay);
			yield return new WaitForEndOfFrame();
			// Stops if this node was destroyed during the wait.
			if (this.IsNULL()) {yield break;}
		}
		_Node.Alpha = _Alpha;
	}


	private void StartTutorial() {
		m_Started = true;
		// The finger starts at 70% of the screen width, 10 units beyond the screen height. It
		// presses the center of the button's world rect, then leaves toward the right edge less
		// the finger offset.
		Vector2 fingerStartPos = new Vector2(UICamera.width * 0.7f, UICamera.height + 10f);

		Vector2 cutoutCenter = m_Button.RectInWCS.center;
		Vector2 touchPos = cutoutCenter;

		Vector2 fingerEndPos = new Vector2(UICamera.width - FingerOffset.x, UICamera.height * 1f);

		StartCoroutine(ShowFingerCoroutine(fingerStartPos, touchPos, fingerEndPos));
	}

	private UINode CreateBlackScreenAround(Rect _Rect, Rect _InnerRect) {
		UIStyle blackLayerStyle = UIRender.GetStyle("playnow_tutorial_bg");

		// The root spans _Rect and holds four dark panels placed around _InnerRect, which is left
		// uncovered.
		UINode root = UINode.Create(this, "background_root", _Rect, false);
		root.IgnoreEvents = true;

		Rect rootRect = root.Rect;
		UIImage.Create(root, "top_left", new Rect(0f, 0f, _InnerRect.xMin, _InnerRect.yMax), blackLayerStyle);
		UIImage.Create(root, "top_right", new Rect(_InnerRect.xMin, 0f, rootRect.width - _InnerRect.xMin, _InnerRect.yMin), blackLayerStyle);
		UIImage.Create(root, "down_right", new Rect(_InnerRect.xMax, _InnerRect.yMin, rootRect.width - _InnerRect.xMax, rootRect.height - _InnerRect.yMin), blackLayerStyle);
		UIImage.Create(root, "top_left", new Rect(0f, _InnerRect.yMax, _InnerRect.xMax, rootRect.height - _InnerRect.yMax), blackLayerStyle);

		return root;
	}

	private UIStyle FingerStyle { get { return UIRender.GetStyle("hand_one_finger"); } }
	/// <summary>
	/// x comes from the style's left padding and y from its right padding, read once and cached.
	/// </summary>
	private Vector2 FingerOffset {
		get {
			if (!m_FingerOffset.HasValue) {
				UIStyle fingerStyle = FingerStyle;
				m_FingerOffset = new Vector2(fingerStyle.Padding.left, fingerStyle.Padding.right);
			}
			return m_FingerOffset.Value;
		}
	}
}
