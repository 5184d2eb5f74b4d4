/*
 * Animates a tutorial finger sprite with coroutines that move it, press it down by shrinking it,
 * and release it by restoring its scale. The small steps are chained into sequences such as
 * move-and-tap, click, swipe and move away off screen, and each step waits for the one before it
 * through nested StartCoroutine calls. Move targets are shifted by an offset read from the style
 * padding, so callers pass the point to be touched and not the sprite's corner.
 */
using System.Collections;
using UnityEngine;

public class UIFinger : UINode
{
	private UINode m_Finger;
	private Vector2? m_FingerOffset;

	/// <summary>
	/// Horizontally centred and 10 units below the camera height, which is also where Create places
	/// the sprite.
	/// </summary>
	private static readonly Vector2 DEFAULT_FINGER_POS = new Vector2(UICamera.halfWidth, UICamera.height + 10);
	private static readonly float TAP_SCALEFACTOR = 0.9f;
	public static readonly float TAP_DURATION = 0.5f;

	public UIFinger(){}

	public static UIFinger Instantiate(UINode _Group)
	{
		UIFinger finger = UITools.CreateObject<UIFinger>(_Group, "Finger");
		finger.Create();
		return finger;
	}

	private UIStyle FingerStyle { get { return UIRender.GetStyle(AppConfig.IS_HD ? "tutorial_finger_hd" : "tutorial_finger"); } }

	/// <summary>
	/// Read once from the style's left and top padding, then cached for later calls.
	/// </summary>
	private Vector2 FingerOffset 
	{ 
		get 
		{ 
			if (!m_FingerOffset.HasValue)
			{
				UIStyle style = FingerStyle;
				m_FingerOffset = new Vector2( style.Padding.left, style.Padding.top );
			}
			return m_FingerOffset.Value; 
		} 
	}

	private void Create()
	{
		m_Finger = UIImage.Create(this, "Finger", new Rect (UICamera.halfWidth, UICamera.height + 10, 
															FingerStyle.SpriteSize.width, FingerStyle.SpriteSize.height), 
															FingerStyle);
	}

	public IEnumerator Move(Vector2 _TargetPoint, float _duration)
	{
		Vector2 targetPos = new Vector2(_TargetPoint.x + FingerOffset.x, _TargetPoint.y + FingerOffset.y);
		Vector3 initialPos = m_Finger.transform.localPosition;

		// A duration of zero or less skips the loop and snaps straight to the target with no
		// yield, which is what MoveInstant relies on.
		if (_duration > 0)
		{
			float time = 0;
			while( time < _duration )
			{
				float newX = Mathf.SmoothStep( initialPos.x, targetPos.x, time / _duration );
				float newY = Mathf.SmoothStep( initialPos.y, targetPos.y, time / _duration );
				m_Finger.transform.localPosition = new Vector3( newX, newY, m_Finger.transform.localPosition.z);
				yield return new WaitForEndOfFrame();
				// Time advances after the yield, so the first frame is sampled at 0, and the final
				// assignment after the loop puts the sprite exactly on the target.
				time += Time.deltaTime;
			}	
		}
		
		m_Finger.transform.localPosition = new Vector3( targetPos.x, targetPos.y, m_Finger.transform.localPosition.z);
	}

	public IEnumerator TouchDown( float _duration )
	{
		// With a zero duration the scale is left unchanged, unlike Move, which still snaps.
		if (_duration > 0)
		{
			float time = 0;
			while( time < _duration )
			{
				float newScale = Mathf.SmoothStep( 1.0f, TAP_SCALEFACTOR, time / _duration );
				m_Finger.transform.localScale = new Vector3( newScale, newScale, m_Finger.transform.localScale.z);
				yield return new WaitForEndOfFrame();
				time += Time.deltaTime;
			}
			m_Finger.transform.localScale = new Vector3( TAP_SCALEFACTOR, TAP_SCALEFACTOR, m_Finger.transform.localScale.z);
		}
	}

	public IEnumerator TouchUp(float _duration)
	{
		if (_duration > 0)
		{
			float time = 0;
			while( time < _duration )
			{
				float newScale = Mathf.SmoothStep( TAP_SCALEFACTOR, 1.0f, time / _duration );
				m_Finger.transform.localScale = new Vector3( newScale, newScale, m_Finger.transform.localScale.z);
				yield return new WaitForEndOfFrame();
				time += Time.deltaTime;
			}
			m_Finger.transform.localScale = new Vector3( 1.0f, 1.0f, m_Finger.transform.localScale.z);
		}
	}

	/// <summary>
	/// Sets the position directly, without the touch offset and without resetting the scale.
	/// </summary>
	public void Reset()
	{
		m_Finger.transform.localPosition = new Vector3( DEFAULT_FINGER_POS.x, DEFAULT_FINGER_POS.y, m_Finger.transform.localPosition.z);
	}

	public IEnumerator MoveAndTouch(Vector2 _TargetPoint, float _moveduration, float _pause)
	{
		yield return StartCoroutine(Move(_TargetPoint, _moveduration));
		yield return new WaitForSeconds(_pause);
		yield return StartCoroutine(TouchDown(TAP_DURATION));
	}

	public IEnumerator MoveAndClick( Vector2 _TargetPoint, float _moveduration, float _pause )
	{
		// _pause is used twice: once before the press inside MoveAndTouch, and again before the
		// release.
		yield return StartCoroutine( MoveAndTouch(_TargetPoint, _moveduration, _pause) );
		yield return new WaitForSeconds(_pause);
		yield return StartCoroutine(TouchUp(TAP_DURATION));
	}

	public IEnumerator UntouchAndRemove(float _pause, float _moveduration )
	{
		yield return StartCoroutine(TouchUp(TAP_DURATION));
		yield return new WaitForSeconds(_pause);
		// Subtracting the offset cancels the offset Move adds, so the sprite ends at
		// DEFAULT_FINGER_POS.
		yield return StartCoroutine(Move(new Vector2(DEFAULT_FINGER_POS.x - FingerOffset.x, DEFAULT_FINGER_POS.y - FingerOffset.y), _moveduration));
	}

	public IEnumerator SwipeTo(Vector2 _TargetPoint, float _moveduration)
	{
		yield return StartCoroutine(TouchDown(TAP_DURATION));
		yield return StartCoroutine(Move(_TargetPoint, _moveduration));
		yield return StartCoroutine(TouchUp(TAP_DURATION));
	}


	public IEnumerator MoveTouchRemove(Vector2 _TargetPoint, float _moveduration = 1f, float _pause = 0.3f, float _removeduration = 1f)
	{
		yield return StartCoroutine(MoveAndTouch(_TargetPoint, _moveduration, _pause));
		yield return new WaitForSeconds(_pause);
		yield return StartCoroutine(UntouchAndRemove(_pause, _removeduration));
	}

	public void MoveInstant(Vector2 _TargetPoint)
	{
		StartCoroutine(Move(_TargetPoint, 0));
	}
}
