/*
 * Moves this object's pose through a state graph. Awake wires the seats 0 to 2, their card and bet
 * views, and a spectator view into an FSMGraph, and each edge samples an animation clip onto this
 * GameObject. Update ticks the graph every frame. Each sample records phase, source and target
 * state, and duration, then raises SampleAnimation; the graph's start and finish notifications are
 * forwarded as StartChangeView and FinishChangeView. Clip names carry a suffix picked from HD mode
 * or screen aspect, and clips missing from the Animation component are skipped.
 */
using System;
using UnityEngine;

public class TableSetupAnimator : MonoBehaviour {

    /// <summary>
    /// Tolerance added to the aspect ratio before comparison, so ratios slightly below a threshold
    /// still pick the wider suffix.
    /// </summary>
    private const float ASPECT_DETECT_DELTA = 0.05f;

    /// <summary>
    /// Обновляет состояние анимации
    /// </summary>
    public delegate void InterpolateMethod(float _Phase, bool _Backward = false);

    /// <summary>
    /// Состояния стола
    /// </summary>
    public enum TableState {
        None,

        /// <summary>
        /// Spectate = 2 gives Place0 through BetPlace2 the values 3 to 11. The Place, TablePlace
        /// and BetPlace names are rebuilt as strings and parsed in Awake, so renaming them makes
        /// Enum.Parse throw there.
        /// </summary>
        Spectate = 2,
        Place0,
        Place1,
        Place2,

        TablePlace0,
        TablePlace1,
        TablePlace2,
        BetPlace0,
        BetPlace1,
        BetPlace2
    }

    private FSMGraph m_FSMGraph = new FSMGraph();

    /// <summary>
    /// Перейти в указанное состояние
    /// </summary>
    public void GotoState(TableState _State) {
        m_FSMGraph.Goto(_State);
    }

    /// <summary>
    /// Вызывается после обновления анимации
    /// </summary>
    public event Action SampleAnimation;

    /// <summary>
    /// Вызывается перед смена состояния
    /// </summary>
    public event Action<Enum> StartChangeView;

    /// <summary>
    /// Вызывается после смены состояния
    /// </summary>
    public event Action<Enum> FinishChangeView;

    /// <summary>
    /// Перемещение в состояние
    /// </summary>
    public bool IsStartedMove {
        get { return m_FSMGraph.IsChanging; }
    }

    /// <summary>
    /// Текущее состояние
    /// </summary>
    public virtual Enum State {
        // Reports the graph's destination state, so during a move it already shows the target.
        // Returns None when the graph has no destination.
        get { return (m_FSMGraph != null && m_FSMGraph.DestState != null) ? m_FSMGraph.DestState : TableState.None; }
    }

    /// <summary>
    /// Фаза анимации
    /// </summary>
    public float AnimationPhase { get; private set; }

    /// <summary>
    /// Исходное состояние стола
    /// </summary>
    public Enum TableStateFrom { get; private set; }
    
    /// <summary>
    /// Состояние стола, в которое переходим
    /// </summary>
    public Enum TableStateTo { get; private set; }

    /// <summary>
    /// Продолжительность анимации
    /// </summary>
    public float AnimationDuration { get; private set; }

    /// <summary>
    /// Срабатывает после того как анимация обновилась
    /// </summary>
    protected virtual void OnSampleAnimation() {
        if (SampleAnimation != null)
            SampleAnimation.Invoke();
    }

    /// <summary>
    /// Срабатывает перед сменой состояния
    /// </summary>
    protected virtual void OnStartChangeView(Enum _Obj) {
        if (StartChangeView != null)
            StartChangeView.Invoke(_Obj);
    }

    /// <summary>
    /// Срабатывает после смены состояния
    /// </summary>
    protected virtual void OnFinishChangeView(Enum _Obj) {
        if (FinishChangeView != null)
            FinishChangeView.Invoke(_Obj);
    }

    /// <summary>
    /// Обновляет состояние анимации
    /// </summary>
    protected void SampleTransition(InterpolateTransition _Transition, float _Time, float _Duration, InterpolateMethod _InterpolateMethod, bool _IsBackward) {
        // Phase is time over duration; for example, 0.2 of 0.5 s gives 0.4. A zero duration jumps
        // straight to 1 instead of dividing by zero. The phase always grows from 0 to 1, so the
        // interpolate method must apply the backward flag itself.
        float Timeout = Mathf.Approximately(_Duration, 0.0f) ? 1.0f : _Time / _Duration;
        _InterpolateMethod(Timeout, _IsBackward);
        AnimationPhase = Timeout;
        TableStateFrom = _Transition.SrcState;
        TableStateTo = _Transition.DstState;
        AnimationDuration = _Duration;
        OnSampleAnimation();
    }

    /// <summary>
    /// Обновляем состояние анимации
    /// </summary>
    protected void SampleTransition(Transition _Transition, AnimationState _State, AnimationClip _Clip) {
        gameObject.SampleAnimation(_Clip, _State.time);
        // Phase follows the clip's own clock. For example, 0.3 s into a 1.2 s clip is 0.25, and on
        // backward moves the phase falls from 1 to 0.
        AnimationPhase = _State.time / _Clip.length;
        TableStateFrom = _Transition.SrcState;
        TableStateTo = _Transition.DstState;
        AnimationDuration = _Clip.length;
        OnSampleAnimation();
    }

    /// <summary>
    /// Обновляем состояние анимации
    /// </summary>
    protected void SampleConfig(TableConfig _View, AnimationState _State, AnimationClip _Clip, float _Time) {
        gameObject.SampleAnimation(_Clip, _Time);
        // Unlike the two transition overloads, this does not write AnimationPhase, so it keeps its
        // last value.
        TableStateFrom = _View.SrcState;
        TableStateTo = _View.DstState;
        AnimationDuration = _Clip.length;
        OnSampleAnimation();
    }

    /// <summary>
    /// Трансформация заданная через параметр времени
    /// </summary>
    protected class InterpolateTransition : FSMTransition {
        private TableSetupAnimator m_Table;
        private InterpolateMethod m_InterpolateMethod;
        private float m_Duration;
        private float m_Time;

        public InterpolateTransition(TableState _From, TableState _To, TableSetupAnimator _Table, InterpolateMethod _InterpolateMethod, float _Duration)
            : base(_From, _To) {
            m_Table = _Table;
            m_Duration = _Duration;
            m_InterpolateMethod = _InterpolateMethod;
        }

        public override void OnStart(Enum _Target) {
            base.OnStart(_Target);
            m_Time = 0.0f;
            // Samples the starting pose at once, so the pose is set on the same frame the move
            // starts.
            m_Table.SampleTransition(this, m_Time, m_Duration, m_InterpolateMethod, IsBackward(_Target));
        }

        public override bool OnUpdate(Enum _Target) {
            m_Time += Time.deltaTime;
            // Time runs forward even for backward moves. With 0.5 s and 0.2 s frames it reads 0.2,
            // then 0.4, then 0.6. The 0.6 flags the end, is clamped to 0.5, and samples phase 1
            // before returning true.
            bool Timeout = m_Time < 0.0f || m_Time > m_Duration;
            m_Time = Mathf.Clamp(m_Time, 0.0f, m_Duration);
            m_Table.SampleTransition(this, m_Time, m_Duration, m_InterpolateMethod, IsBackward(_Target));
            return Timeout;
        }
    }

    /// <summary>
    /// Переход, трансформация заданная с помощью анимации
    /// </summary>
    protected class Transition : FSMTransition {
        private TableSetupAnimator m_Table;
        private Animation m_AnimationComponent;
        private Func<String> m_Request;
        private string m_Animation;

        public Transition(TableState _From, TableState _To, TableSetupAnimator _Table, Func<String> _Request)
            : base(_From, _To) {
            m_Table = _Table;
            m_Request = _Request;
            // Fetched once here. Awake only builds transitions after confirming the component
            // exists.
            m_AnimationComponent = m_Table.GetComponent<Animation>();
        }

        public override void OnStart(Enum _Target) {
            base.OnStart(_Target);
            // The clip name is requested on every start, not fixed at construction.
            m_Animation = m_Request();
            AnimationState __State = m_AnimationComponent[m_Animation];
            if (__State != null) {
                // Backward moves start at the clip's end and run its time down to 0.
                __State.time = IsBackward(_Target) ? __State.length : 0.0f;
                m_Table.SampleTransition(this, __State, m_AnimationComponent.GetClip(m_Animation));
            }
        }

        public override bool OnUpdate(Enum _Target) {
            AnimationState __State = m_AnimationComponent[m_Animation];
            if (__State == null) {
                // A missing clip ends the move immediately without sampling anything.
                return true;
            }

            if (IsBackward(_Target))
                __State.time -= Time.deltaTime;
            else
                __State.time += Time.deltaTime;

            // Checked before clamping, so the final call still samples exactly the first or last
            // frame and then reports the end.
            bool Timeout = __State.time < 0.0f || __State.time > __State.length;
            __State.time = Mathf.Clamp(__State.time, 0.0f, __State.length);
            m_Table.SampleTransition(this, __State, m_AnimationComponent.GetClip(m_Animation));
            return Timeout;
        }
    }

    /// <summary>
    /// Таблица положений фиксированное положение игрового стола
    /// </summary>
    protected class TableConfig : FSMTransition {
        private TableSetupAnimator m_Table;
        private Animation m_AnimationComponent;
        private Func<String> m_Request;
        private float m_Phase = 1.0f;

        /// <summary>
        /// Source and destination are the same state. The entry places the object at a fixed point
        /// of a clip rather than moving it.
        /// </summary>
        public TableConfig(Enum _State, TableSetupAnimator _Table, float _Phase, Func<String> _Request) : base(_State, _State) {
            m_Table = _Table;
            m_Request = _Request;
            m_Phase = _Phase;
            m_AnimationComponent = m_Table.GetComponent<Animation>();
        }

        public override void OnStart(Enum _Target) {
            base.OnStart(_Target);
            string __Animation = m_Request();
            AnimationState __State = m_AnimationComponent[__Animation];
            if (__State != null) {
                // Samples once at phase times clip length. For a 1.2 s clip, phase 1 is its last
                // frame at 1.2 s and phase 0 is its first.
                m_Table.SampleConfig(this, __State, m_AnimationComponent.GetClip(__Animation), m_Phase * __State.length);
            }
        }
    }

    /// <summary>
    /// The context menu entry lets Awake be rerun from the Inspector, which rebuilds the whole
    /// graph.
    /// </summary>
    [ContextMenu("Reinit")]
    private void Awake() {
        // Фикс к ситуации при объектная утечка при SetActive(false),SetActive(true)
        m_FSMGraph = new FSMGraph();
        Animation __AnimationComponent = gameObject.GetComponent<Animation>();
        // Without an Animation component the graph stays empty and the view-change events are
        // never forwarded.
        if (__AnimationComponent == null) {
            Print.LogError("Animation component not found for TableSetup game object");
            return;
        }

        // The spectator pose is the first frame of the Place1 clip. This lambda reads the suffix
        // on every start, while the loop below fixes its clip names once per Awake.
        m_FSMGraph.CreateSingleLine(new TableConfig(TableState.Spectate, this, 0.0f, () => {
            return string.Format("SitToTable1{0}", GetPostFixAnimName());
        }), false);

        for (int i = 0; i < 3; ++i) {
            // Names are built inside the loop body so each lambda captures its own strings. For i
            // = 1 this gives Place1 and the clip SitToTable1 plus suffix.
            string __TableState = String.Format("Place{0}", i);
            string __Clip = String.Format("SitToTable{0}{1}", i, GetPostFixAnimName());

            TableState __State = (TableState)Enum.Parse(typeof(TableState), __TableState);
            // Двусторонний переход карты в места
            m_FSMGraph.CreateDoubleLine(new Transition(TableState.Spectate, __State, this, () => __Clip));
            // Позиция для состояния na stole
            m_FSMGraph.CreateSingleLine(new TableConfig(__State, this, 1.0f, () => __Clip), false);
            // Переход с ракурсами для карт и для ставок
            for (int j = 0; j < 2; ++j) {
                // For i = 1, j = 0 yields TablePlace1 with ViewToCards1 and CardsToSpect1. j = 1
                // yields BetPlace1 with ViewToBet1 and BetToSpect1. Each name gets the suffix.
                string _TableState = String.Format("{0}Place{1}", (j == 0 ? "Table" : "Bet"), i);
                string _PlaceClip = String.Format("ViewTo{0}{1}{2}", (j == 0 ? "Cards" : "Bet"), i, GetPostFixAnimName());
                string _SpectateClip = String.Format("{0}ToSpect{1}{2}", (j == 0 ? "Cards" : "Bet"), i, GetPostFixAnimName());

                TableState _State = (TableState)Enum.Parse(typeof(TableState), _TableState);
                // Двусторонний переход в ракурсы
                m_FSMGraph.CreateDoubleLine(new Transition(__State, _State, this, () => _PlaceClip));
                // Переход с ракурсов на весь стол
                m_FSMGraph.CreateSingleLine(new Transition(_State, TableState.Spectate, this, () => _SpectateClip), false);
                // Позиция для ракурса 
                m_FSMGraph.CreateSingleLine(new TableConfig(_State, this, 1.0f, () => _PlaceClip), false);
            }
        }

        m_FSMGraph.Init(TableState.Spectate);
        m_FSMGraph.Goto(TableState.Spectate);
        // Forwarded through the virtual On methods so subclasses can intercept view changes.
        m_FSMGraph.OnStartChangeState += (_State) => OnStartChangeView(_State);
        m_FSMGraph.OnFinishChangeState += (_State) => OnFinishChangeView(_State);
    }

    private void Update() {
        m_FSMGraph.Update();
    }

    /// <summary>
    /// Инициализация
    /// </summary>
    public void Init() {
    }

    private String GetPostFixAnimName() {
        if (!AppConfig.IS_HD) {
            const String SUFFIX_16_9 = "";
            const String SUFFIX_3_2 = "_3d2";
            const String SUFFIX_4_3 = "_4d3";

            // At 16:9 (1.778) the padded value 1.828 picks no suffix. 16:10 (1.6) and 3:2 (1.5)
            // pick _3d2, and 4:3 (1.333) picks _4d3. HD builds always use _hd whatever the aspect.
            var Aspect = UICamera.aspect + ASPECT_DETECT_DELTA;
            if (Aspect > 1.775f)
                return SUFFIX_16_9;
            else if (Aspect > 1.5f)
                return SUFFIX_3_2;
            else
                return SUFFIX_4_3;
        } else {
            const String SUFFIX_HD = "_hd";
            return SUFFIX_HD;
        }
    }
}
