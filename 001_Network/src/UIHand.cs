using UnityEngine;

/// <summary>
/// Tutorial hand that keeps tapping a point until told otherwise: it glides to the point, presses,
/// releases, waits and presses again. Two-finger taps show a second finger beside the first. The
/// animation runs in Update, so it pauses while the hand is hidden and resumes when shown.
/// </summary>
public class UIHand : UINode
{
    private const float MOVE_TIME = 0.5f;
    private const float PRESS_TIME = 0.25f;
    private const float PAUSE_TIME = 0.6f;
    private const float TAP_SCALE = 0.9f;
    private const float SECOND_FINGER_OFFSET = 40f;

    private UIImage m_Finger;
    private UIImage m_SecondFinger;
    private Vector2 m_Target;
    private Vector2 m_From;
    private float m_Phase;

    public static UIHand Create(UINode _Group, string _ID)
    {
        UIHand result = UITools.CreateObject<UIHand>(_Group, _ID);
        result.Create();
        return result;
    }

    private UIStyle FingerStyle { get { return UIRender.GetStyle("hand_one_finger"); } }

    /// <summary>
    /// The point being tapped, in screen coordinates.
    /// </summary>
    public Vector2 Target { get { return m_Target; } }

    private void Create()
    {
        base.Create(new Rect(0, 0, 0, 0));
        IgnoreEvents = true;

        UIStyle style = FingerStyle;
        m_Finger = UIImage.Create(this, "finger", new Rect(0, 0, style.SpriteSize.width, style.SpriteSize.height), style);
        m_Finger.IgnoreEvents = true;
        m_SecondFinger = UIImage.Create(this, "second_finger", new Rect(SECOND_FINGER_OFFSET, 0, style.SpriteSize.width, style.SpriteSize.height), style);
        m_SecondFinger.IgnoreEvents = true;
        m_SecondFinger.gameObject.SetActive(false);

        m_From = m_Target = new Vector2(UICamera.halfWidth, UICamera.height + 10);
        SetPosition(m_From);
    }

    public void ShowAnnoyingTap(Vector2 _Target)
    {
        ShowAnnoyingTap(_Target, false);
    }

    /// <summary>
    /// Starts tapping the point from where the hand is now.
    /// </summary>
    public void ShowAnnoyingTap(Vector2 _Target, bool _TwoFinger)
    {
        m_From = CurrentPosition;
        m_Target = _Target;
        m_Phase = 0f;
        m_SecondFinger.gameObject.SetActive(_TwoFinger);
    }

    private Vector2 CurrentPosition
    {
        get { return new Vector2(transform.position.x, transform.position.y); }
    }

    private void SetPosition(Vector2 _Position)
    {
        transform.position = new Vector3(_Position.x, _Position.y, transform.position.z);
    }

    private void Update()
    {
        m_Phase += Time.deltaTime;

        if (m_Phase < MOVE_TIME)
        {
            SetPosition(Vector2.Lerp(m_From, m_Target, Mathf.SmoothStep(0f, 1f, m_Phase / MOVE_TIME)));
            SetScale(1f);
            return;
        }

        SetPosition(m_Target);
        float tap = (m_Phase - MOVE_TIME) % (2f * PRESS_TIME + PAUSE_TIME);
        if (tap < PRESS_TIME)
            SetScale(Mathf.Lerp(1f, TAP_SCALE, tap / PRESS_TIME));
        else if (tap < 2f * PRESS_TIME)
            SetScale(Mathf.Lerp(TAP_SCALE, 1f, (tap - PRESS_TIME) / PRESS_TIME));
        else
            SetScale(1f);
    }

    private void SetScale(float _Scale)
    {
        m_Finger.transform.localScale = new Vector3(_Scale, _Scale, 1f);
        m_SecondFinger.transform.localScale = new Vector3(_Scale, _Scale, 1f);
    }
}
