/*
 * Animates a pointing finger with a shadow that fades in over a tap point. It presses and releases
 * a given number of times, can glide to new points, then fades out or stays visible, and reports
 * touch, move start and finish through callbacks. Tap resets the counters, stores the callbacks
 * and builds a fresh FSMGraph of nested transitions, each declared with a from and a to TapSteps
 * value. Unity's Update advances the graph every frame while the finger node is active.
 * Transitions read the tap point through the CurrentTargetPos delegate, so CheckTapTarget and
 * ReTap can redirect a move already under way.
 */
using UnityEngine;
using System;

public class GUIFinger : UINode
{
    /// <summary>
    /// Steps of the tap animation; every transition below is declared with a pair of these values,
    /// and each Goto target names one of them.
    /// </summary>
    private enum TapSteps
    {
        INIT,
        APPEAR_AND_MOVE_TO_TAP_POINT,
        TOUCH_DOWN,
        TOUCH_UP,
        TAP,
        MOVE_NEW_POSITION,
        DISAPPEAR,
        FINISH,
    }

    /// <summary>
    /// Pressed scale of the finger image; TouchDown applies it together with
    /// TAP_SHADOW_SCALE_FACTOR and TouchUp undoes both.
    /// </summary>
    private const float TAP_FINGER_SCALE_FACTOR = 0.90f;
    private const float TAP_SHADOW_SCALE_FACTOR = 0.70f;
    /// <summary>
    /// Used both as the press and release duration in seconds and as the shadow's pressed alpha in
    /// TouchDown and TouchUp.
    /// </summary>
    private const float TOUCH_DOWN_SPEED = 0.30f;
    /// <summary>
    /// TouchDown shifts the shadow by the negation of these offsets, +32 on x, and TouchUp shifts
    /// it back by them.
    /// </summary>
    private const float SHADOW_OFFSET_X = -32;
    private const float SHADOW_OFFSET_Y = 0;
    /// <summary>
    /// TouchDown and TouchUp look up these child names with FindChild, so they must match the names
    /// Create gives the images.
    /// </summary>
    private const string FINGER_IMG_NODE_ID = "finger_img";
    private const string FINGER_SHADOW_NODE_ID = "finger_shadow";

    private UIImage m_FingerNode = null;

    private FSMGraph m_Graph = null;
    /// <summary>
    /// Taps requested; minus m_TapCounter, the completed taps, it gives the remaining taps tested
    /// by CheckTapTarget, ReTap and OnTapCompletion.
    /// </summary>
    private int m_TapCount = 0;
    private Action m_OnTouchDownCallback = null;
    private Action m_MoveStartCallback = null;
    private Action m_OnAnimationFinished = null;
    /// <summary>
    /// Current tap point, read by the transitions through CurrentTargetPos; CheckTapTarget and
    /// ReTap may change it mid-animation.
    /// </summary>
    private Vector2 m_TapCrd = new Vector2(0, 0);
    private int m_TapCounter = 0;
    private bool m_LeftHand = false;

    /// <summary>
    /// Creates the component under _Group and builds its child images; the finger stays hidden
    /// until Tap.
    /// </summary>
    public static GUIFinger Instantiate(UINode _Group)
    {
        GUIFinger result = UITools.CreateObject<GUIFinger>(_Group, "Finger"); 
        result.Create(); 
        return result;
    }

    private UIStyle FingerStyle
    {
        get
        {
            return UIRender.GetStyle("tutorial_roulette_finger");
        }
    }

    private UIStyle ShadowStyle
    {
        get
        {
            return UIRender.GetStyle("tutorial_finger_shadow");
        }
    }

    /// <summary>
    /// Evaluates to the finger sprite's width and height, because width / height * height returns
    /// the width; a 100 by 120 sprite gives (100, 120).
    /// </summary>
    private Vector2 Size
    {
        get
        {
            return new Vector2(FingerStyle.SpriteSize.width /  FingerStyle.SpriteSize.height * FingerStyle.SpriteSize.height, FingerStyle.SpriteSize.height);
        }
    }

    /// <summary>
    /// True only after Tap has built a graph and while the finger node is active; Hide, or
    /// FinishTrans when hiding, makes it false.
    /// </summary>
    public bool InProgress
    {
        get
        {
            return m_Graph != null && m_FingerNode.gameObject.activeSelf;
        }
    }

    public Vector2 CurrentTarget
    {
        get
        {
            return CurrentTargetPos();
        }
    }

    /// <summary>
    /// Shifts both child images by -0.25 and -0.05 of the finger width on x and y; a width of 100
    /// gives (-25, -5).
    /// </summary>
    public Vector2 FingerImageOffset
    {
        get
        {
            return new Vector2(-Size.x * 0.25f, -Size.x * 0.05f);
        }
    }

    public bool LeftHand
    {
        get { return m_LeftHand; }
        set
        {
            if (m_LeftHand == value)
                return;

            m_LeftHand = value;
            Vector3 current_scale = m_FingerNode.transform.localScale;
            // Sets the sign of the x scale from its absolute value, so setting the same hand twice
            // never flips it back: x 1 becomes -1 for the left hand, and -1 returns to 1 for the
            // right.
            current_scale = new Vector3(Mathf.Abs(current_scale.x) * (m_LeftHand ? -1 : 1), current_scale.y, current_scale.z);
            m_FingerNode.transform.localScale = current_scale;
        }
    }

    /// <summary>
    /// Redirects the finger to _TapCrd only while an animation runs, taps remain and the point
    /// moved more than one unit; m_TapCount 3 with m_TapCounter 1 leaves 2. A moving transition
    /// then retargets on its next update.
    /// </summary>
    public void CheckTapTarget(Vector2 _TapCrd)
    {
        int tap_counter = m_TapCount - m_TapCounter;
        if (InProgress)
        {
            if ((m_TapCrd - _TapCrd).magnitude > 1.0f && tap_counter > 0)
            {
                m_TapCrd = _TapCrd;
            }
        }
    }

    /// <summary>
    /// Repeats at the current point; the distance test in the overload is then zero, so it never
    /// picks MOVE_NEW_POSITION.
    /// </summary>
    public void ReTap()
    {
        ReTap(CurrentTarget);
    }

    public void ReTap(Vector2 _NewTapCrd)
    {
        if (InProgress)
        {
            // Adds one tap, then steers the graph: with one tap or fewer left it goes to FINISH,
            // otherwise to MOVE_NEW_POSITION when the point is over one unit away, else to TAP.
            // For example, m_TapCount 2 and m_TapCounter 1 become 3 and 1, leaving 2 taps.
            m_TapCount++;
            int tap_counter = m_TapCount - m_TapCounter;
            // Compared before m_TapCrd is overwritten, because CurrentTarget reads m_TapCrd.
            bool is_target_new = (CurrentTarget - _NewTapCrd).magnitude > 1.0f;
            m_TapCrd = _NewTapCrd;
            m_Graph.Goto(tap_counter <= 1 ? TapSteps.FINISH : is_target_new ? TapSteps.MOVE_NEW_POSITION : TapSteps.TAP);
        }
    }

    /// <summary>
    /// Starts a sequence of _TapCount taps at _TapCrd, replacing any earlier graph. _Appear chooses
    /// between a fade-in from INIT and a glide from the current offset through MOVE_NEW_POSITION.
    /// _Disappear chooses whether the finger fades out and hides at the end.
    /// </summary>
    public void Tap(Action _OnTouchDown, Action _MoveStartCallback, Action _OnAnimationFinished, Vector2 _TapCrd, int _TapCount, bool _Appear = true, bool _Disappear = true)
    {
        // Stops any coroutines on the finger node before it is reused.
        m_FingerNode.StopAllCoroutines();
        m_FingerNode.gameObject.SetActive(true);
        m_TapCount = _TapCount;
        m_TapCounter = 0;
        // The callbacks must be stored before InitGraphMap, which passes the current
        // m_MoveStartCallback and m_OnAnimationFinished values into the transitions it builds.
        m_OnTouchDownCallback = _OnTouchDown;
        m_OnAnimationFinished = _OnAnimationFinished;
        m_MoveStartCallback = _MoveStartCallback;
        m_TapCrd = _TapCrd;
        InitGraphMap(_Disappear);
        m_Graph.Init(_Appear ? TapSteps.INIT : TapSteps.MOVE_NEW_POSITION);
        // A single tap heads straight for FINISH; more taps head for TAP.
        m_Graph.Goto(m_TapCount <= 1 ? TapSteps.FINISH : TapSteps.TAP);
        // Runs one graph step now rather than waiting for the next frame's Update.
        m_Graph.Update();
    }

    public void Hide()
    {
        m_FingerNode.gameObject.SetActive(false);
    }

    public void Disappear()
    {
        if (m_Graph != null)
        {
            m_Graph.Goto(TapSteps.FINISH);
        }
    }

    /// <summary>
    /// Unity calls this every frame; the graph advances only while an animation is in progress, so
    /// a hidden finger stays frozen.
    /// </summary>
    private void Update()
    {
        if (m_Graph != null && InProgress)
        {   
            m_Graph.Update();
        }
    }

    private Vector2 CurrentTargetPos()
    {
        return m_TapCrd;
    }

    /// <summary>
    /// Builds the transition graph for one Tap call. Three transitions leave TAP: one back to
    /// TOUCH_DOWN for another press, one to DISAPPEAR or straight to FINISH depending on
    /// _Disappear, and one to MOVE_NEW_POSITION. Each runs OnTapCompletion when it starts.
    /// </summary>
    private void InitGraphMap(bool _Disappear)
    {
        m_Graph = new FSMGraph();

        m_Graph.CreateSingleLine(new InitTrans(m_FingerNode));
        // CurrentTargetPos is passed as a delegate rather than a value, so later changes to
        // m_TapCrd reach a running move.
        m_Graph.CreateSingleLine(new MoveAndAppearTrans(m_FingerNode, CurrentTargetPos));
        m_Graph.CreateSingleLine(new TouchDown(m_FingerNode));
        m_Graph.CreateSingleLine(new TouchUp(m_FingerNode, OnTouchDown));
        m_Graph.CreateSingleLine(new MoveNewPositionTrans(m_FingerNode, CurrentTargetPos, m_MoveStartCallback));
        m_Graph.CreateSingleLine(new TapCompletedTransaction(m_FingerNode, TapSteps.TOUCH_DOWN, OnTapCompletion));
        m_Graph.CreateSingleLine(new TapCompletedTransaction(m_FingerNode, _Disappear ? TapSteps.DISAPPEAR : TapSteps.FINISH, OnTapCompletion));
        m_Graph.CreateSingleLine(new TapCompletedTransaction(m_FingerNode, TapSteps.MOVE_NEW_POSITION, OnTapCompletion));

        // Without _Disappear no fade-out transition exists, and FinishTrans leaves the finger
        // visible.
        if (_Disappear)
        {
            m_Graph.CreateSingleLine(new DisappearTrans(m_FingerNode));
        }
        m_Graph.CreateSingleLine(new FinishTrans(m_FingerNode, _Disappear, m_OnAnimationFinished));
    }

    /// <summary>
    /// Builds an unstyled container node holding a shadow and a finger image. Both are offset by
    /// FingerImageOffset and turned about the container position, the image by -45 degrees and the
    /// shadow by -25. The container starts inactive, so InProgress stays false until Tap.
    /// </summary>
    private void Create()
    {
        base.Create(new Rect(0, 0, Size.x, Size.y));
        m_FingerNode = UIImage.Create(this, "finger_node", new Rect(0, 0, 0, 0), UIStyle.none);
        UIImage finger_shadow = UIImage.Create(m_FingerNode, FINGER_SHADOW_NODE_ID, new Rect(0, 0, Size.x, Size.y), ShadowStyle);
        UIImage finger_img = UIImage.Create(m_FingerNode, FINGER_IMG_NODE_ID, new Rect(0, 0, Size.x, Size.y), FingerStyle);
        finger_shadow.Offset = FingerImageOffset;
        finger_img.Offset = FingerImageOffset;
        float degrees = -45;
        finger_shadow.transform.RotateAround(m_FingerNode.transform.position, new Vector3(0, 0, 1), degrees + 20);
        finger_img.transform.RotateAround(m_FingerNode.transform.position, new Vector3(0, 0, 1), degrees);
        m_FingerNode.gameObject.SetActive(false);
    }

    /// <summary>
    /// TouchUp forwards this at the start of the release, so the caller's touch-down callback fires
    /// as the finger lifts.
    /// </summary>
    private void OnTouchDown()
    {
        if (m_OnTouchDownCallback != null)
        {
            m_OnTouchDownCallback();
        }
    }

    /// <summary>
    /// Counts a finished tap and picks the next step while taps remain. With m_TapCount 3, the
    /// first call sets the counter to 1 and goes to TAP; the second sets 2, which equals 3 - 1, and
    /// goes to FINISH. Once the counter reaches m_TapCount it sets no new target.
    /// </summary>
    private void OnTapCompletion()
    {
        m_TapCounter++;
        if (m_TapCounter < m_TapCount)
        {
            if (m_TapCounter == m_TapCount - 1)
            {
                m_Graph.Goto(TapSteps.FINISH);
            }
            else
            {
                m_Graph.Goto(TapSteps.TAP);
            }
        }
    }

    /// <summary>
    /// Base for the transitions; it stores the finger node they animate along with their from and
    /// to steps.
    /// </summary>
    private class FingerTransition : FSMTransition
    {
        protected UIImage m_FingerNode;

        protected FingerTransition(TapSteps _From, TapSteps _To, UIImage _FingerNode) : base(_From, _To)
        {
            m_FingerNode = _FingerNode;
        }
    }

    private class InitTrans : FingerTransition
    {
        public InitTrans(UIImage _FingerNode) : base(TapSteps.INIT, TapSteps.APPEAR_AND_MOVE_TO_TAP_POINT, _FingerNode)
        {
        }

        /// <summary>
        /// Makes the finger fully transparent so the next fade-in starts from zero.
        /// </summary>
        public override void OnStart(System.Enum _Target) 
        {
            m_FingerNode.SetAlpha(0.0f);
        }
    }

    /// <summary>
    /// Slides the finger onto the tap point from 40 units away on y while fading it in, both over
    /// 0.4 seconds.
    /// </summary>
    private class MoveAndAppearTrans : FingerTransition
    {
        public delegate Vector2 TargetCrdDelegate();

        private const float MOVE_TIME = 0.4f;

        private TargetCrdDelegate m_TargetHandler = null;

        private MoveTransactionController m_Move = null;
        private FadeTransactionController m_Fade = null;
        private Vector2 m_From = new Vector2();
        private Vector2 m_CurrentTarget = new Vector2();
        private float m_StartTime = 0.0f;

        public MoveAndAppearTrans(UIImage _FingerNode, TargetCrdDelegate _TargetHandler) : base(TapSteps.APPEAR_AND_MOVE_TO_TAP_POINT, TapSteps.TOUCH_DOWN, _FingerNode)
        {
            m_TargetHandler = _TargetHandler;
        }

        public override void OnStart(System.Enum _Target)
        {
            m_CurrentTarget = m_TargetHandler();
            m_From = m_CurrentTarget + new Vector2(0, 40);
            m_Move = new MoveTransactionController(m_FingerNode, m_From, m_CurrentTarget, MOVE_TIME);
            m_Fade = new FadeTransactionController(m_FingerNode, 0.0f, 1.0f, MOVE_TIME);
            m_StartTime = Time.time;
            m_Move.OnStart();
            m_Fade.OnStart();
        }

        /// <summary>
        /// When the tap point moves more than one unit, the move restarts from the current offset
        /// with only the time left, so the slide still ends at 0.4 seconds; 0.1 seconds in, the new
        /// move gets 0.3. With no time left the controller jumps straight to the target, and the
        /// fade keeps its own timing.
        /// </summary>
        public override bool OnUpdate(System.Enum _Target)
        {
            if ((m_TargetHandler() - m_CurrentTarget).magnitude > 1.0f)
            {
                m_Move.OnUpdate();
                m_CurrentTarget = m_TargetHandler();
                m_From = m_FingerNode.Offset;
                float time = MOVE_TIME - (Time.time - m_StartTime);
                m_FingerNode.StopAllCoroutines();
                m_Move = new MoveTransactionController(m_FingerNode, m_From, m_CurrentTarget, time);
                m_Move.OnStart();
            }

            bool moving_finished = m_Move.OnUpdate();
            bool fade_finished = m_Fade.OnUpdate();

            // The step counts as done only when both the move and the fade have reached their
            // ends.
            return moving_finished && fade_finished;
        }
    }

    /// <summary>
    /// Presses the finger over 0.3 seconds: the image shrinks to 0.9, and the shadow shrinks to
    /// 0.7, slides +32 on x and fades from alpha 1 to 0.3.
    /// </summary>
    private class TouchDown : FingerTransition
    {
        private ScaleTransactionController m_FingerImgScale;
        private ScaleTransactionController m_FingerShadowScale;
        private MoveTransactionController m_ShadowMove;
        private FadeTransactionController m_FadeShadow;
        private UINode m_Img;
        private UINode m_Shadow;

        public TouchDown(UIImage _FingerNode) : base(TapSteps.TOUCH_DOWN, TapSteps.TOUCH_UP, _FingerNode)
        {

        }

        public override void OnStart(System.Enum _Target)
        {
            // The children are looked up by name each time the step starts.
            m_Img = m_FingerNode.transform.FindChild(FINGER_IMG_NODE_ID).GetComponent<UINode>();
            m_Shadow = m_FingerNode.transform.FindChild(FINGER_SHADOW_NODE_ID).GetComponent<UINode>();
            m_FingerImgScale = new ScaleTransactionController(m_Img, Vector2.one, TAP_FINGER_SCALE_FACTOR * Vector2.one, TOUCH_DOWN_SPEED);
            m_FingerShadowScale = new ScaleTransactionController(m_Shadow, Vector2.one, TAP_SHADOW_SCALE_FACTOR* Vector2.one, TOUCH_DOWN_SPEED);
            m_ShadowMove = new MoveTransactionController(m_Shadow, m_Shadow.Offset, m_Shadow.Offset + new Vector2(-SHADOW_OFFSET_X, -SHADOW_OFFSET_Y), TOUCH_DOWN_SPEED);
            m_FadeShadow = new FadeTransactionController(m_Shadow, 1.0f, TOUCH_DOWN_SPEED, TOUCH_DOWN_SPEED);
            m_FingerImgScale.OnStart();
            m_FingerShadowScale.OnStart();
            m_ShadowMove.OnStart();
            m_FadeShadow.OnStart();
        }

        public override bool OnUpdate(System.Enum _Target)
        {
            bool img_scale = m_FingerImgScale.OnUpdate();
            bool shadow_scale = m_FingerShadowScale.OnUpdate();
            bool shadow_move = m_ShadowMove.OnUpdate();
            bool shadow_fade = m_FadeShadow.OnUpdate();
            return img_scale && shadow_scale && shadow_move && shadow_fade;  
        }
    }

    /// <summary>
    /// Reverses TouchDown over the same 0.3 seconds: scale returns to 1, and the shadow slides -32
    /// on x and fades from 0.3 back to 1.
    /// </summary>
    private class TouchUp : FingerTransition
    {
        private ScaleTransactionController m_FingerImgScale;
        private ScaleTransactionController m_FingerShadowScale;
        private MoveTransactionController m_ShadowMove;
        private FadeTransactionController m_FadeShadow;
        private UINode m_Img;
        private UINode m_Shadow;
        private System.Action m_Callback;

        public TouchUp(UIImage _FingerNode, System.Action _Callback) : base(TapSteps.TOUCH_UP, TapSteps.TAP, _FingerNode)
        {
            m_Callback = _Callback;
        }

        public override void OnStart(System.Enum _Target)
        {
            m_Img = m_FingerNode.transform.FindChild(FINGER_IMG_NODE_ID).GetComponent<UINode>();
            m_Shadow = m_FingerNode.transform.FindChild(FINGER_SHADOW_NODE_ID).GetComponent<UINode>();
            m_FingerImgScale = new ScaleTransactionController(m_Img, TAP_FINGER_SCALE_FACTOR * Vector2.one, Vector2.one, TOUCH_DOWN_SPEED);
            m_FingerShadowScale = new ScaleTransactionController(m_Shadow, TAP_SHADOW_SCALE_FACTOR * Vector2.one, Vector2.one, TOUCH_DOWN_SPEED);
            m_ShadowMove = new MoveTransactionController(m_Shadow, m_Shadow.Offset, m_Shadow.Offset + new Vector2(SHADOW_OFFSET_X, SHADOW_OFFSET_Y), TOUCH_DOWN_SPEED);
            m_FadeShadow = new FadeTransactionController(m_Shadow, TOUCH_DOWN_SPEED, 1.0f, TOUCH_DOWN_SPEED);
            m_FingerImgScale.OnStart();
            m_FingerShadowScale.OnStart();
            m_ShadowMove.OnStart();
            m_FadeShadow.OnStart();
            // The callback runs once, at the start of the release, not when the release finishes.
            if (m_Callback != null)
            {
                m_Callback();
            }
        }

        public override bool OnUpdate(System.Enum _Target)
        {
            bool img_scale = m_FingerImgScale.OnUpdate();
            bool shadow_scale = m_FingerShadowScale.OnUpdate();
            bool shadow_move = m_ShadowMove.OnUpdate();
            bool shadow_fade = m_FadeShadow.OnUpdate();
            return img_scale && shadow_scale && shadow_move && shadow_fade;
        }
    }

    /// <summary>
    /// Leaves TAP toward the given step. Its only work is to run the callback on start; in
    /// GUIFinger that is OnTapCompletion, which may set a new Goto target.
    /// </summary>
    private class TapCompletedTransaction : FingerTransition
    {
        private Action m_Callback;

        public TapCompletedTransaction(UIImage _FingerNode, TapSteps _To, Action _Callback)
            : base(TapSteps.TAP, _To, _FingerNode)
        {
            m_Callback = _Callback;
        }

        public override void OnStart(System.Enum _Target)
        {
            if (m_Callback != null)
            {
                m_Callback();
            }
        }
    }

    /// <summary>
    /// Glides the finger from its current offset to the tap point at a fixed speed, and calls the
    /// move-start callback once the move is set up.
    /// </summary>
    private class MoveNewPositionTrans : FingerTransition
    {
        public delegate Vector2 TargetCrdDelegate();

        private const float MOVE_SPEED = 350.0f;

        private TargetCrdDelegate m_TargetHandler;
        private Action m_MoveStartCallback = null;

        private MoveTransactionController m_Move;
        private Vector2 m_From = new Vector2();
        private Vector2 m_CurrentTarget = new Vector2();

        public MoveNewPositionTrans(UIImage _FingerNode, TargetCrdDelegate _TargetHandler, Action _MoveStartCallback)
            : base(TapSteps.MOVE_NEW_POSITION, TapSteps.TOUCH_DOWN, _FingerNode)
        {
            m_TargetHandler = _TargetHandler;
            m_MoveStartCallback = _MoveStartCallback;
        }

        public override void OnStart(System.Enum _Target)
        {
            m_From = m_FingerNode.Offset;
            m_CurrentTarget = m_TargetHandler();
            // Duration is distance over 350 units per second, so 175 units take 0.5 seconds. Zero
            // distance gives zero time, which the controller finishes at once.
            float time = (m_CurrentTarget - m_From).magnitude / MOVE_SPEED;
            m_Move = new MoveTransactionController(m_FingerNode, m_From, m_CurrentTarget, time);
            m_Move.OnStart();

            if (m_MoveStartCallback != null)
                m_MoveStartCallback();
        }

        public override bool OnUpdate(System.Enum _Target)
        {
            // If the target moved more than one unit, the glide restarts from where the finger is,
            // with the time recomputed from the new distance.
            if ((m_TargetHandler() - m_CurrentTarget).magnitude > 1.0f)
            {
                m_Move.OnUpdate();
                m_CurrentTarget = m_TargetHandler();
                m_From = m_FingerNode.Offset;
                float time = (m_CurrentTarget - m_From).magnitude / MOVE_SPEED;
                m_FingerNode.StopAllCoroutines();
                m_Move = new MoveTransactionController(m_FingerNode, m_From, m_CurrentTarget, time);
                m_Move.OnStart();
            }

            return m_Move.OnUpdate();
        }
    }

    /// <summary>
    /// Fades the whole finger from alpha 1 to 0 over 0.5 seconds.
    /// </summary>
    private class DisappearTrans : FingerTransition
    {
        private FadeTransactionController m_Fade;


        public DisappearTrans(UIImage _FingerNode)
            : base(TapSteps.DISAPPEAR, TapSteps.FINISH, _FingerNode)
        {
            // The controller is made once, but OnStart resets its start time, so each run fades
            // from the beginning.
            m_Fade = new FadeTransactionController(_FingerNode, 1.0f, 0, 0.5f);
        }

        public override void OnStart(System.Enum _Target)
        {
            m_Fade.OnStart();
        }

        public override void OnFinish(System.Enum _Target)
        {
        }

        public override bool OnUpdate(System.Enum _Target)
        {
            return m_Fade.OnUpdate();
        }
    }

    /// <summary>
    /// Terminal step, from FINISH to FINISH. m_Hide takes InitGraphMap's _Disappear, so the finger
    /// is deactivated only when it was set to fade out; the finish callback runs afterwards either
    /// way.
    /// </summary>
    private class FinishTrans : FingerTransition
    {
        private Action m_OnFinishedCallback = null;
        private bool m_Hide = true;

        public FinishTrans(UIImage _FingerNode, bool _Hide, Action _OnFinishedCallback)
            : base(TapSteps.FINISH, TapSteps.FINISH, _FingerNode)
        {
            m_OnFinishedCallback = _OnFinishedCallback;
            m_Hide = _Hide;
        }

        public override void OnStart(System.Enum _Target)
        {
            if (m_Hide)
            {
                // Deactivating the node also makes InProgress false, which stops Update from
                // advancing the graph.
                m_FingerNode.gameObject.SetActive(false);
            }

            if (m_OnFinishedCallback != null)
            {
                m_OnFinishedCallback();
            }
        }
    }

    /// <summary>
    /// Moves a node's alpha linearly from one value to another, over a duration measured from
    /// OnStart with Time.time.
    /// </summary>
    private class FadeTransactionController
    {
        private float m_FromAlpha;
        private float m_ToAlpha;
        private float m_CurrAlpha;
        private float m_Time;
        private float m_StartTime;
        private UINode m_FingerImg;

        public FadeTransactionController(UINode _FingerImg, float _FromAlpha, float _ToAlpha, float _Time)
        {
            m_FromAlpha = _FromAlpha;
            m_ToAlpha = _ToAlpha;
            m_CurrAlpha = m_FromAlpha;
            m_Time = _Time;
            m_FingerImg = _FingerImg;
        }

        public void OnStart()
        {
            m_StartTime = Time.time;
            m_FingerImg.SetAlpha(m_FromAlpha);
        }

        public bool OnUpdate()
        {
            float diff = Time.time - m_StartTime;
            // A zero duration, or elapsed time past the end, snaps to the target. Otherwise the
            // elapsed fraction picks the alpha: 1 to 0.3 over 0.3 seconds gives 0.65 at 0.15
            // seconds.
            if (!Mathf.Approximately(0, m_Time) && diff < m_Time)
            {
                m_CurrAlpha = Mathf.Lerp(m_FromAlpha, m_ToAlpha, Mathf.Lerp(0, 1, diff / m_Time));
            }
            else
            {
                m_CurrAlpha = m_ToAlpha;
            }

            m_FingerImg.SetAlpha(m_CurrAlpha);
            // Becomes true once the target value has been applied, which the snap branch ensures
            // after the duration ends.
            return m_CurrAlpha == m_ToAlpha;
        }
    }

    /// <summary>
    /// Same timing as the fade controller, applied to the node's Offset; OnStart puts the node at
    /// the start point at once.
    /// </summary>
    private class MoveTransactionController
    {
        private Vector2 m_FromPos;
        private Vector2 m_ToPos;
        private Vector2 m_CurrPos;
        private float m_Time;
        private float m_StartTime;
        private UINode m_FingerImg;

        public MoveTransactionController(UINode _FingerImg, Vector2 _FromPos, Vector2 _ToPos, float _Time)
        {
            m_FromPos = _FromPos;
            m_ToPos = _ToPos;
            m_CurrPos = m_FromPos;
            m_Time = _Time;
            m_FingerImg = _FingerImg;
        }

        public void OnStart()
        {
            m_StartTime = Time.time;
            m_FingerImg.Offset = m_FromPos;
        }

        public bool OnUpdate()
        {
            float diff = Time.time - m_StartTime;
            if (!Mathf.Approximately(0, m_Time) && diff < m_Time)
            {
                m_CurrPos = Vector2.Lerp(m_FromPos, m_ToPos, Mathf.Lerp(0, 1, diff / m_Time));
            }
            else
            {
                m_CurrPos = m_ToPos;
            }

            m_FingerImg.Offset = m_CurrPos;
            return m_CurrPos == m_ToPos;
        }
    }

    /// <summary>
    /// Same timing applied to localScale; the 2D scales are widened with z fixed at 1.
    /// </summary>
    private class ScaleTransactionController
    {
        private Vector3 m_FromScale;
        private Vector3 m_ToScale;
        private float m_Time;
        private float m_StartTime;
        private UINode m_FingerImg;

        public ScaleTransactionController(UINode _FingerImg, Vector2 _FromScale, Vector2 _ToScale, float _Time)
        {
            m_FromScale = new Vector3(_FromScale.x, _FromScale.y, 1);
            m_ToScale = new Vector3(_ToScale.x, _ToScale.y, 1);
            m_Time = _Time;
            m_FingerImg = _FingerImg;
        }

        public void OnStart()
        {
            m_FingerImg.transform.localScale = m_FromScale;
            m_StartTime = Time.time;
        }

        public bool OnUpdate()
        {
            Vector3 curr_scale;
            float diff = Time.time - m_StartTime;
            if (!Mathf.Approximately(0, m_Time) && diff < m_Time)
            {
                curr_scale = Vector3.Lerp(m_FromScale, m_ToScale, Mathf.Lerp(0, 1, diff / m_Time));
            }
            else
            {
                curr_scale = m_ToScale;
            }

            m_FingerImg.transform.localScale = curr_scale;
            return curr_scale == m_ToScale;
        }
    }
}
