using System.Collections;
using UnityEngine;

/// <summary>
/// One-time raise hint: opens the raise slider and shows a finger pressing the raise button and
/// sliding up the slider, then closes the slider and removes itself. Only one runs at a time.
/// </summary>
public class UIRaiseTutorial : UINode
{
    private const float MOVE_TIME = 0.8f;
    private const float SWIPE_TIME = 1.2f;
    private const float PAUSE_TIME = 0.3f;

    private static UIRaiseTutorial m_Instance;

    private UIRaiseBet m_Slider;
    private UIFinger m_Finger;

    public static bool InProgress
    {
        get { return m_Instance.IsNotNULL(); }
    }

    public static UIRaiseTutorial Create(UIRaiseBet _Slider, double _Bet, double _Max, Rect _ButtonRect)
    {
        KillTutorial();
        UIRaiseTutorial result = UITools.CreateObject<UIRaiseTutorial>(null, "raise_tutorial");
        result.Init(_Slider, _Bet, _Max, _ButtonRect);
        return result;
    }

    public static void KillTutorial()
    {
        if (m_Instance.IsNotNULL())
            m_Instance.Remove();
        m_Instance = null;
    }

    protected override void DoAwake()
    {
        base.DoAwake();
        m_Instance = this;
    }

    protected override void DoDestroy()
    {
        base.DoDestroy();
        UIRender.UnregisterGroup(this);
        // The slider opened for the demonstration is closed with the tutorial.
        if (m_Slider.IsNotNULL() && m_Slider.IsActiveSelf)
            m_Slider.Hide();
        if (m_Instance == this)
            m_Instance = null;
    }

    private void Init(UIRaiseBet _Slider, double _Bet, double _Max, Rect _ButtonRect)
    {
        Create(UICamera.viewPort);
        IgnoreEvents = true;
        UIRender.RegisterGroup(this, UICamera.viewPort, UIPriority.Popup);

        m_Slider = _Slider;
        m_Slider.Show(_Bet, _Max, _Bet);
        m_Finger = UIFinger.Instantiate(this);
        StartCoroutine(Animate(_ButtonRect.center, new Vector2(m_Slider.RectInWCS.center.x, m_Slider.RectInWCS.yMin)));
    }

    private IEnumerator Animate(Vector2 _Button, Vector2 _SliderTop)
    {
        yield return StartCoroutine(m_Finger.MoveAndTouch(_Button, MOVE_TIME, PAUSE_TIME));
        yield return StartCoroutine(m_Finger.Move(_SliderTop, SWIPE_TIME));
        yield return StartCoroutine(m_Finger.UntouchAndRemove(PAUSE_TIME, MOVE_TIME));
        Remove();
    }
}
