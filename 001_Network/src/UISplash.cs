/*
 * Singleton loading splash that shows a message and a company mark and keeps a progress value that
 * subclasses can read. Instantiate replaces any existing splash with a new GameObject that carries
 * the configured splash component. UpdateProgress sets the value at once, while SetProgressRange
 * makes DoUpdate move it toward a target at a set speed, optionally slowing near the target.
 * DestroyInstance either removes the splash at once, running the queued callbacks, or in finishing
 * mode first animates progress to 1 and removes it from DoUpdate. The splash consumes input events
 * while shown, survives scene loads and raises OnSplashRemoved when destroyed.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

[AddComponentMenu("UI/Windows/Splash")]
public abstract class UISplash : UINode
{
    #region types

    #endregion

    #region consts

    /// <summary>
    /// время, которое мы держим экран после каста прогресса
    /// </summary>
    private const float REST_TIME = 1.0f;

    #endregion

    #region static members & methods

    public static event Action OnSplashRemoved;

    public static UISplash instance;

    public static UISplash Instantiate()
    {
        return Instantiate(string.Empty);
    }

    public static UISplash Instantiate(string _Msg)
    {
        Print.Log("LoginSplash Instantiate");

        if (instance.IsNotNULL())
            DestroyInstance();

        GameObject go = new GameObject("Processing");
        // The component type comes from AppConfig. The as-cast yields null if that type is not a
        // UISplash.
        instance = go.AddComponent(AppConfig.SPLASH_TYPE) as UISplash;

        instance.m_Progress = 0.0f;
        instance.Message = _Msg;

        return instance;
    }

    public static void HardRemove()
    {
        if (instance.IsNULL())
            return;

        Print.Log("Splash HardRemove");
        DestroyImmediate(instance.gameObject);
    }

    public static void DestroyInstance( bool _Finishing = false, Action _Finished = null )
    {
        if (instance.IsNULL())
        {
            Print.LogWarning("Trying to remove null Splash");
            return;
        }

        Print.Log("Splash Remove");

        // Once finishing has started, later calls keep finishing mode and only queue their
        // callbacks.
        if(!instance.m_Finishing)
        {
            instance.m_Finishing = _Finishing;
            instance.m_FinalProgress = 1.0f;
        }
        
        if (_Finished != null)
            instance.m_Finished.Push(_Finished);

        // Immediate path: runs the queued callbacks, then removes the node.
        if (!instance.m_Finishing)
        {
            foreach(Action action in instance.m_Finished )
                action();

            instance.Remove();
        }
        else
        {
            // Finishing path: animates progress to the final value 1 over one second. DoUpdate
            // calls DestroyInstance again once that value is reached; by then m_Finishing has been
            // cleared, so the call takes the immediate path.
            SetProgressRange(instance.m_FinalProgress, 1.0f);
        }
    }

    public static void UpdateProgress( float _Progress )
    {
        if (instance.IsNULL())
            return;

        instance.m_Progress = _Progress;
        // A negative target turns off the animated move in DoUpdate.
        instance.m_TargetProgress = -1.0f;
    }

    public static void SetProgressRange( float _TargetPhase, float _TargetTime, float _SlowDownRange = -1.0f )
    {
        if (instance.IsNULL())
            return;

        instance.m_TargetProgress = _TargetPhase;
        instance.m_SlowDownRange = _SlowDownRange;
        // Speed is the progress per second needed to close the gap in _TargetTime. For example,
        // moving from 0.2 to 0.8 in 2 seconds gives 0.3 per second. A time of zero or less gives
        // speed 0, so the value stays where it is.
        instance.m_Speed = _TargetTime <= 0.0f ? 0.0f : Math.Abs(_TargetPhase - instance.m_Progress) / _TargetTime;
    }

    #endregion

    #region members

    protected float m_Progress;
    protected float m_TargetProgress = -1.0f;

    protected float m_Speed;
    protected float m_SlowDownRange;

    protected float m_FinalProgress;

    protected string m_Message = string.Empty;

    private bool m_Finishing = false;

    private Stack< Action > m_Finished = new Stack< Action >();

    #endregion

    #region properties

    private UISkin m_Skin;
    protected abstract string SkinPath { get; }
    /// <summary>
    /// Loads the skin on first access.
    /// </summary>
    protected UISkin Skin { get { return m_Skin ?? LoadSkin(); } }

    private UIText m_Label;

    protected string MarkLabel { get { return AppConfig.COMPANY_NAME; } }

    public string Message
    {
        get { return m_Message; }
        set
        {
            m_Message = value;

            if(m_Label.IsNotNULL())
            {
                UIStyle style = Skin.GetStyle("splash_label");
                Vector2 size = style.CalcSize(m_Message);
                // Places the label so it ends 20 units short of the node's width and 10 units
                // short of its height, sized to the measured text.
                m_Label.Rect = new Rect(RectInLCS.width - 20.0f - size.x, RectInLCS.height - 10.0f - size.y, size.x, size.y);
                m_Label.Text = m_Message;
            }
        }
    }

    #endregion

    #region new & override methods

    public override UIEventType SupportEvents
    {
        get
        {
            // Claims input, two-finger and scroll events; OnProcessEvent marks each of them used.
            return base.SupportEvents | UIEventType.Input | UIEventType.TwoFingerTap | UIEventType.TwoFingerSwipe | UIEventType.Scroll;
        }
    }
    
    #endregion


    #region MonoBehaviour

    private void Update()
    {
        DoUpdate();
    }

    protected virtual void DoUpdate()
    {
        if(m_TargetProgress >= 0.0f)
        {
            float delta = m_TargetProgress - m_Progress;
            float deltaPostEffect = Mathf.Sign(delta) * m_Speed;

            // Within m_SlowDownRange of the target, the speed scales down linearly with the
            // remaining gap. For example, speed 0.5, range 0.2 and a gap of 0.05 give 0.5*0.25 =
            // 0.125 per second.
            if(m_SlowDownRange > 0.0f && Mathf.Abs(delta) < m_SlowDownRange)
                deltaPostEffect = Mathf.Sign(delta) * Mathf.Lerp(0.0f, m_Speed, Mathf.Abs(delta) / m_SlowDownRange);

            // The clamp stops the step from overshooting: moving up, the value is capped at the
            // target; moving down, it cannot go below the target. In both cases it stays inside
            // 0..1.
            m_Progress = Mathf.Clamp(m_Progress + deltaPostEffect * Time.deltaTime,
                                     delta < 0.0f ? m_TargetProgress : 0.0f,
                                     delta > 0.0f ? m_TargetProgress : 1.0f);

            // Reaching the target clears it. In finishing mode this also clears the flag and calls
            // DestroyInstance, which runs the callbacks and removes the splash.
            if(m_Progress == m_TargetProgress || (m_Finishing && m_Progress == m_FinalProgress))
            {
                m_TargetProgress = -1.0f;
                if (m_Finishing)
                {
                    m_Finishing = false;
                    DestroyInstance();
                }
            }
        }
    }

    protected override void DoAwake()
    {
        base.DoAwake();

        // Persists across scene loads and registers a render group at splash priority over the
        // camera viewport before building the view.
        DontDestroyOnLoad(this);
        ResetHotControlAndFocusControl();

        UIRender.RegisterGroup(this, UICamera.viewPort, UIPriority.Splash);

        CreateView();
    }

    protected override void DoDestroy()
    {
        base.DoDestroy();

        // Drops the cached skin and unregisters the render group before notifying listeners.
        m_Skin = null;
        UIRender.UnregisterGroup(this);

        if(OnSplashRemoved != null)
            OnSplashRemoved();
    }

    public override void OnProcessEvent(UIEvent _Event)
    {
        if (_Event.Type == UIEventType.Input ||
            _Event.Type == UIEventType.TwoFingerTap ||
            _Event.Type == UIEventType.TwoFingerSwipe ||
            _Event.Type == UIEventType.Scroll)
            UseEvent(_Event);

        base.OnProcessEvent(_Event);
    }

    #endregion

    #region methods

    protected virtual void CreateView()
    {
        UIStyle label_style = Skin.GetStyle("splash_label");
        Vector2 size = label_style.CalcSize(m_Message);

        Vector2 mark_size = label_style.CalcSize(MarkLabel);

        m_Label = UIText.Create(this, "splash_label", 
                          new Rect(RectInLCS.width - 20.0f - size.x, RectInLCS.height - 10.0f - size.y, size.x, size.y),
                          m_Message, label_style);

        // The company mark goes 20 units in from the opposite side, with a fixed width of 400
        // units.
        UIText.Create(this, "splash_mark", new Rect(20.0f, RectInLCS.height - 10.0f - mark_size.y, 400.0f, mark_size.y),
                                 MarkLabel, label_style);
    }

    protected virtual UISkin LoadSkin()
    {
        if (m_Skin == null)
        {
            // Loads the skin from the Resources Skins folder using the subclass's SkinPath and
            // validates it on every call. A missing skin returns null.
            m_Skin = Resources.Load("Skins/" + SkinPath, typeof(UISkin)) as UISkin;
        }
        if (m_Skin != null)
        {
            UIRender.ValidateSkin(m_Skin, false);
        }
        return m_Skin;
    }
    #endregion
}
