/*
 * Runs a guided walk through the multiview feature as an overlay node that filters touches and
 * moves a hint balloon and an animated hand from step to step. StepsRoutine lazily produces step
 * records and also yields frame waits between them. BeginTutorialCoroutine drives those steps:
 * InitStep starts each one, the step stays active while its resolver returns true at its tap
 * coordinate, and then it is ended. While a step is active, OnProcessEvent swallows touches inside
 * the node except the step's own gesture at a point the resolver accepts. The current StepId is
 * static, so KillTutorial(true) followed by Restore rebuilds the node and resumes after the last
 * started step, while NONE shows an intro dialog first. Steps must be yielded in the same order as
 * this enum, because resuming compares ids by value.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using GameModes;

/************************************************************/

/**
 * UI Multiview Tutorial
 */

public class UIMultiviewTutorial : UINode
{

    /************************************************************/

    private enum StepId
    {
        /// <summary>
        /// Declaration order matters: BeginTutorialCoroutine skips every step whose id is less than
        /// or equal to the saved one, so a new step must be inserted here at the same position it
        /// is yielded in StepsRoutine.
        /// </summary>
        NONE,
        OPEN_SETTINGS,
        TOGGLE_ON,
        CLOSE_SETTINGS,
        UNLOCK,
        GOTO_MULTIVIEW,
        GOTO_TABLES,
        GOTOMULTI_DOUBLE,
        GOTO_TOURS,
        FINISH
    }

    // All step logic, UI changes, etc are concentred here
    // Order of steps is important !
    delegate bool TutorialStepPossibilityHandler(Vector2 _Crd);
    /// <summary>
    /// Describes one step: what the balloon says and where it goes, where the hand taps, which
    /// gesture is expected, and the resolver that both keeps the step alive and decides which input
    /// gets through.
    /// </summary>
    class TutorialStepData
    {
        /// <summary>
        /// Localized tip shown in the balloon by InitStep.
        /// </summary>
        public string Text;
        /// <summary>
        /// Chooses the accepted gesture in OnProcessEvent (TwoFingerTap instead of TouchDown) and
        /// is passed to the hand animation.
        /// </summary>
        public bool TwoFinger;
        /// <summary>
        /// Polled every frame with the tap coordinate: true keeps the step active, false ends it,
        /// and false on the first poll aborts the whole tutorial. OnProcessEvent also calls it with
        /// the event position to decide whether a touch may pass.
        /// </summary>
        public TutorialStepPossibilityHandler StepPossibilityResolver;
        /// <summary>
        /// Saved into the static CurrentStepId when the step starts, which is what Restore resumes
        /// from.
        /// </summary>
        public StepId StepId;
        /// <summary>
        /// Runs at the end of InitStep, after the hand and balloon are set up, so it can override
        /// them.
        /// </summary>
        public Action Begin;
        /// <summary>
        /// Runs once the step finishes, and from DoDestroy if the node dies mid-step; steps use it
        /// to drop event subscriptions taken in Begin.
        /// </summary>
        public Action End;
        // To return MultiviewRects, that change their rect all the time
        // Like ToursList etc
        public Func<Rect> BaloonRectResolver;
        // To return calculated every time Tour center
        public Func<Vector2> TapCrdResolver;

        /// <summary>
        /// Returns an empty, zero-width Rect when no resolver is set; otherwise the resolver is
        /// evaluated on each call so moving targets are followed.
        /// </summary>
        public Rect GetRectForBaloon()
        {
            if (BaloonRectResolver == null)
            {
                return new Rect();
            }

            return BaloonRectResolver();
        }

        /// <summary>
        /// Falls back to the zero vector without a resolver. BeginTutorialCoroutine calls this
        /// every frame, so the resolver tracks controls that move.
        /// </summary>
        public Vector2 GetTapCard()
        {
            if (TapCrdResolver == null)
            {
                return Vector2.zero;
            }

            return TapCrdResolver();
        }
    }

    /// <summary>
    /// Balloon slot size and margin in UI units, shared by the four corner rects below.
    /// </summary>
    const int SLOT_HEIGHT = 300, SLOT_WIDTH = 400, SLOT_PADDING = 10;

    /// <summary>
    /// Set in DoAwake; KillTutorial works through it because it is static.
    /// </summary>
    static UIMultiviewTutorial m_Instance;
    /// <summary>
    /// Static so the progress outlives this node, which lets KillTutorial(true) plus Restore resume
    /// instead of starting over.
    /// </summary>
    static StepId m_CurrentStepId = StepId.NONE;
    /// <summary>
    /// Builds a per-account key from the account ID, with an empty ID part when no account exists.
    /// </summary>
    static string TutorialStepKey {
        get {
            return string.Format (
                "TUTORIAL_STEP_{0}",
                Account.instance == null ? string.Empty : Account.instance.ID.ToString ()
            );
        }
    }

    /// <summary>
    /// All writes go through this setter: InitStep stores each started step, and
    /// KillTutorial(false) and Reset clear it to NONE.
    /// </summary>
    static StepId CurrentStepId
    {
        get { return m_CurrentStepId; }
        set
        {
            m_CurrentStepId = value;
        }
    }

    /// <summary>
    /// Bottom-left slot inset by the padding; with a view height of 768 it is (10, 458, 400, 300).
    /// </summary>
    Rect BottomLeftBaloonRect {
        get {
            float offset = SLOT_PADDING;
            float height = SLOT_HEIGHT;
            return new Rect (offset, UICamera.height - height - offset, SLOT_WIDTH, SLOT_HEIGHT);
        }
    }

    /// <summary>
    /// Mirrors the bottom-left slot on the right edge; with a width of 1024 its x is 1024 - 400 -
    /// 10 = 614.
    /// </summary>
    Rect BottomRightBaloonRect {
        get {
            float offset = SLOT_PADDING;
            float height = SLOT_HEIGHT;
            float width = SLOT_WIDTH;
            return new Rect (UICamera.width - width - offset, UICamera.height - height - offset, width, height);
        }
    }

    /// <summary>
    /// Unlike the bottom slots, the y here is height minus padding only, e.g. 768 - 10 = 758.
    /// </summary>
    Rect TopRightBaloonRect {
        get {
            float offset = SLOT_PADDING;
            float height = SLOT_HEIGHT;
            float width = SLOT_WIDTH;
            return new Rect (UICamera.width - width - offset, UICamera.height - offset, width, height);
        }
    }

    /// <summary>
    /// Same y rule as the top-right slot, x inset by the padding.
    /// </summary>
    Rect TopLeftBoloonRect {
        get {
            float offset = SLOT_PADDING;
            float height = SLOT_HEIGHT;
            float width = SLOT_WIDTH;
            return new Rect (offset, UICamera.height - offset, width, height);
        }
    }

    /// <summary>
    /// Tap coordinate used when a step's target control does not exist; with a 1024 x 768 view it
    /// is (1124, 868), 100 units past both edges.
    /// </summary>
    Vector2 OutPos {
        get {
            return new Vector2 (UICamera.width + 100, UICamera.height + 100);
        }
    }

    TutorialStepData m_CurrentStepData;
    UIHand m_Hand;
    GUIPokerTutorialBalloon m_Balloon;

    /************************************************************/

    public override UIEventType SupportEvents {
        get
        {
            return (UIEventType)((byte)base.SupportEvents | (byte)127);
        }
    }
    public UIMultiviewTutorial () {}

    /************************************************************/

    public static UIMultiviewTutorial Create () {
        // CreateObject runs DoAwake, which registers the instance; CreateView then chooses between
        // the intro and resuming.
        var _node = UITools.CreateObject <UIMultiviewTutorial> (null, "multiview_tutorial");
        _node.CreateView ();

        return _node;
    }

    /// <summary>
    /// Passing true keeps CurrentStepId so Restore can resume later; false resets it, so the next
    /// Create shows the intro again.
    /// </summary>
    public static void KillTutorial (bool _SaveState)
    {
        if (m_Instance.IsNotNULL ()) {
            if (!_SaveState) {
                CurrentStepId = StepId.NONE;
            }
            m_Instance.Remove ();
        }
    }

    /// <summary>
    /// Publishes the instance, renders it at the tutorial priority over the whole view port, keeps
    /// it across scene loads, and clears HotControl so no control keeps input captured from before.
    /// </summary>
    protected override void DoAwake () {
        base.DoAwake ();

        m_Instance = this;

        UIRender.RegisterGroup (this, UICamera.viewPort, UIPriority.MultiviewTutorial);

        DontDestroyOnLoad (this);

        UIRender.HotControl = 0;
    }

    /// <summary>
    /// Undoes the registration and clears HotControl so the control this node captured while
    /// filtering input does not stay captured.
    /// </summary>
    protected override void DoDestroy () {
        base.DoDestroy ();

        UIRender.UnregisterGroup (this);

        UIRender.HotControl = 0;

        // Stops the balloon tween first so UpdateBalloonRect is not driven after teardown.
        iTween.Stop (gameObject);
        // Gives an interrupted step a chance to unsubscribe, e.g. from OnMultiviewChanged.
        if (m_CurrentStepData != null && m_CurrentStepData.End != null)
        {
            m_CurrentStepData.End ();
        }
    }

    /// <summary>
    /// Decides which touches reach the rest of the UI while a step is active.
    /// </summary>
    public override void OnProcessEvent(UIEvent _Event) {

        if (this.IsNULL ()) { return; }

        // Check events are probes, as used by the step resolvers, so they go to the base
        // unfiltered.
        if (_Event.IsCheck) {
            base.OnProcessEvent (_Event);
            return;
        }

        // With an active step every event except TouchUp starts out blocked; with no step nothing
        // is blocked.
        bool _ignoreEvents = _Event.Type != UIEventType.TouchUp && m_CurrentStepData != null;

        if (m_CurrentStepData != null) {
            // A single-finger step lets its own TouchDown through when the resolver accepts that
            // position, e.g. a tap on the settings button.
            if (_Event.Type == UIEventType.TouchDown && !m_CurrentStepData.TwoFinger && m_CurrentStepData.StepPossibilityResolver (_Event.Position)) {
                _ignoreEvents = false;
            }
            // Two-finger steps accept only TwoFingerTap, again only where the resolver agrees.
            if (_Event.Type == UIEventType.TwoFingerTap && m_CurrentStepData.TwoFinger && m_CurrentStepData.StepPossibilityResolver (_Event.Position)) {
                _ignoreEvents = false;
            }
        }

        // Blocked events inside this node's rect are consumed, and the node takes HotControl so
        // nothing underneath reacts.
        if (_ignoreEvents) {
            Vector2 _lcs = _Event.GetLocalPosition (transform);
            if (RectInLCS.Contains (_lcs)) {
                UIRender.HotControl = UniqueID;
                UseEvent (_Event);
            }
        }

        // The base still runs for every event, blocked or not.
        base.OnProcessEvent (_Event);
    }

    /// <summary>
    /// Re-creates the node only when a step id was saved; CreateView then resumes after that step.
    /// </summary>
    public static void Restore()
    {
        if (TutorialInProgress ())
        {
            Create();
        }
    }

    public static bool TutorialInProgress()
    {
        return CurrentStepId != StepId.NONE;
    }

    /************************************************************/

    private void Reset()
    {
        CurrentStepId = StepId.NONE;
    }

    /// <summary>
    /// NONE means a first start, so the intro dialog comes first; any saved id goes straight to the
    /// steps.
    /// </summary>
    private void CreateView () {
        Create (UICamera.viewPort);

        if (CurrentStepId == StepId.NONE) {
            CreateIntro ();
        } else {
            StartCoroutine (BeginTutorialCoroutine ());
        }
    }

    private void CreateIntro () {

        // Centers the dialog: with a 1024 x 768 view the rect starts at (129.5, 141.5) and is 765
        // x 485.
        UISize introRectSize = AppConfig.IS_HD ? new UISize (765, 485) : new UISize (765, 485);
        Rect introRect = new Rect (
            0.5f * (UICamera.width - introRectSize.width),
            0.5f * (UICamera.height - introRectSize.height),
            introRectSize.width,
            introRectSize.height
        );

        // Declared before Instantiate so the lambdas can capture it; the balloon callback
        // null-checks it because it is only assigned when Instantiate returns.
        UIDialogModal _dialog = null;
        // Set by the balloon's button; cancel uses it to tell declining apart from accepting.
        bool gotoTutorial = false;
        // Shared by the dialog's cancel and the window's close: before the balloon's button is
        // pressed it removes both the dialog and this node, afterwards it starts the steps.
        Action cancel = () => {
            if (!gotoTutorial) {
                _dialog.Remove (false);
                Remove ();
            } else {
                StartCoroutine (BeginTutorialCoroutine ());
            }
        };

        _dialog = UIDialogModal.Instantiate (
            "intro_dialog",
            null,
            introRect,
            _Rect =>
            {
                return UIWindowFrame.Create(this, "window", introRect,
                    (_node, _windowRect) => {
                        var windowStyle = UIUtils.GetWindowFrameStyle (true);

                        var mainRect = _windowRect;
                        mainRect.height -= windowStyle.Border.bottom;

                        var innerRect = _windowRect;
                        UIUtils.CreateInnerFrame (_node, mainRect, (Rect _InnerRect) => {innerRect = _InnerRect;}, false);

                        {
                            UIStyle _Style = UIRender.GetStyle ("tutorial_girl");
                            UISize spriteSize = _Style.GetSpriteSize (UIStyleStateType.Normal);
                            // Anchors the girl sprite to the inner frame's bottom-right corner, 10
                            // units right and 70 units down minus the 34 applied below.
                            Rect rect = new Rect (innerRect.width - spriteSize.width + 10, innerRect.height - spriteSize.height + 70, spriteSize.width, spriteSize.height);

                            rect.y -= 34;

                            UIImage.Create (_node, "tutogirl", rect, _Style);
                            GUIPokerTutorialBalloon balloon = GUIPokerTutorialBalloon.Instantiate (
                                _node,
                                null,
                                () => {
                                    // Mark acceptance before removing the dialog so cancel, if
                                    // triggered, begins the tutorial instead of tearing it down.
                                    gotoTutorial = true;
                                    if (_dialog.IsNotNULL ()) {
                                        _dialog.Remove (true);
                                    }
                                },
                                false,
						        true
                            );
                            // The intro offers no way back.
                            balloon.SetBackButtonState (false);

                            float posX = innerRect.x + 10;
                            // Spans from the inner left edge to just left of the sprite's center,
                            // and is raised by 30% of its own height above the sprite's top.
                            Rect balloonRect = new Rect (posX, rect.y - .3f * balloon.Rect.height, rect.center.x - _Style.Padding.left - posX, balloon.Rect.height);

                            balloon.Rect = balloonRect;
                            balloon.SetTipText (Utility.StringFormat(Language.Get ("MULTI_TUTORIAL_INTRO_NAME"), Language.Get(AppConfig.TUTORIAL_NAME)));
                        }

                        return _windowRect;
                    },
                    () =>
                    {
                        cancel();
                    }
                );
            },
            (UIDialogModal.PropertyFlag.EnableRaycasts | UIDialogModal.PropertyFlag.HighlightForeground | UIDialogModal.PropertyFlag.UseLocalCoordinates),
            cancel
        );
    }

    /// <summary>
    /// Runs the steps produced by StepsRoutine one by one, then removes the tutorial and clears the
    /// saved progress.
    /// </summary>
    IEnumerator BeginTutorialCoroutine () {
        UIBlackScreen _Background = UIBlackScreen.Create (this, "background_tutorial", UICamera.viewPort);
        _Background.IgnoreEvents = true;

        // Captured before any InitStep overwrites CurrentStepId, so every step up to the saved one
        // can be skipped.
        StepId restoredStepId = CurrentStepId;

        // The balloon's done button ends the tutorial outright through OnDoneButtonPRessed.
        m_Balloon = GUIPokerTutorialBalloon.Instantiate (
            this,
            null,
            OnDoneButtonPRessed,
            true
        );

        m_Hand = UIHand.Create (this, "the_hand");

        // Both buttons stay hidden until the tours step switches the Next button on as a done
        // button.
        m_Balloon.SetBackButtonVisibility (false);
        m_Balloon.SetNextButtonVisibility (false);
        m_Balloon.Rect = BottomLeftBaloonRect;

        // StepsRoutine is lazy: each iteration runs it up to its next yield, so the code between
        // steps executes only after the previous step ends.
        foreach (var _step in StepsRoutine ()) {
            // A null item is a frame wait inside StepsRoutine; forwarding it keeps the wait tied
            // to real frames.
            if (_step == null) {
                yield return null;
                continue;
            }

            // Resume rule: with a saved TOGGLE_ON, both OPEN_SETTINGS and TOGGLE_ON are skipped
            // and CLOSE_SETTINGS is the first step run; skipped steps get neither Begin nor End.
            if (_step.StepId <= restoredStepId)
            {
                continue;
            }

            InitStep (_step);
            // A step that cannot start ends the whole loop, and the tutorial is killed below.
            if (!_step.StepPossibilityResolver (_step.GetTapCard ())) {
                break;
            }

            // The step stays active while its target is still reachable; once the user's action
            // changes the UI the resolver turns false.
            while (_step.StepPossibilityResolver (_step.GetTapCard ())) {
                yield return null;
            }

            // Cleared before End so OnProcessEvent stops filtering as soon as the step is over.
            m_CurrentStepData = null;

            if (_step.End != null) {
                _step.End ();
            }
        }

        KillTutorial (false);
    }

    /// <summary>
    /// Makes the step current, persists its id, points the hand and moves the balloon, then lets
    /// Begin adjust the result.
    /// </summary>
    void InitStep (TutorialStepData _Step) {
        m_CurrentStepData = _Step;
        CurrentStepId = _Step.StepId;

        m_Hand.ShowAnnoyingTap (m_CurrentStepData.GetTapCard (), m_CurrentStepData.TwoFinger);
        AnimateBallon (m_CurrentStepData.GetRectForBaloon ());
        m_Balloon.SetTipText (m_CurrentStepData.Text);

        if (m_CurrentStepData.Begin != null) {
            m_CurrentStepData.Begin ();
        }
    }

    bool TrueResolver (Vector2 _Crd) {
        return true;
    }

    /// <summary>
    /// True only when the settings toggle exists and a probe at its own center hits it, i.e. the
    /// settings screen is showing it.
    /// </summary>
    bool SwitchMultiviewToggleAvaible () {
        return UISettingsGeneral.MultiviewToggle.IsNotNULL () &&
            UISettingsGeneral.MultiviewToggle.Check (UISettingsGeneral.MultiviewToggle.RectInWCS.center);
    }

    IEnumerable<TutorialStepData> StepsRoutine () {

        // Open settings...
        if (!Account.instance.EnableMultiview && !SwitchMultiviewToggleAvaible ()) {
            // Captured once; if the top-left slot holds something other than MenuMain, the tap
            // goes to OutPos and the resolver is false, which aborts the tutorial.
            var menuMain = MultiviewManager.instance.GetViewInSlot (MultiviewSlot.TopLeft) as MenuMain;
            TutorialStepData stepOpenSettings = new TutorialStepData ();
            stepOpenSettings.BaloonRectResolver = () => { return BottomLeftBaloonRect; };
            stepOpenSettings.TapCrdResolver = () => {
                return menuMain.IsNotNULL () ? menuMain.SettingsButton.RectInWCS.center : OutPos;
            };
            stepOpenSettings.Text = Language.Get ("MULTI_TUTORIAL_STEP_GOTO_SETTINGS");
            // Stays active until the toggle becomes reachable, which signals that settings were
            // opened.
            stepOpenSettings.StepPossibilityResolver = (_Crd) => {
                if (menuMain.IsNULL () || menuMain.SettingsButton.IsNULL ()) {
                    return false;
                }

                if (SwitchMultiviewToggleAvaible ()) {
                    return false;
                }

                return menuMain.SettingsButton.Check (_Crd);
            };
            stepOpenSettings.StepId = StepId.OPEN_SETTINGS;

            yield return stepOpenSettings;
        }

        // Switch multiview on toggle
        TutorialStepData stepSwitchMultiview = new TutorialStepData ();
        stepSwitchMultiview.BaloonRectResolver = () => { return BottomLeftBaloonRect; };
        stepSwitchMultiview.TapCrdResolver = () => {
            return UISettingsGeneral.MultiviewToggle.IsNotNULL () ? UISettingsGeneral.MultiviewToggle.RectInWCS.center : OutPos;
        };
        stepSwitchMultiview.Text = Language.Get ("MULTI_TUTORIAL_STEP_TOGGLE_ON");
        // Ends as soon as multiview is enabled or the toggle disappears.
        stepSwitchMultiview.StepPossibilityResolver = (_Crd) => {
            if (!UISettingsGeneral.MultiviewToggle.IsNotNULL ()) {
                return false;
            }

            // Done once multiview is on (the switch stays there to be turned off again).
            if (Account.instance.EnableMultiview) {
                return false;
            }

            return UISettingsGeneral.MultiviewToggle.Check (_Crd);
        };
        stepSwitchMultiview.StepId = StepId.TOGGLE_ON;
        {
            // Yielded only while multiview is off, so an account that already has it enabled goes
            // straight to closing settings.
            TutorialStepData stepSwitchMultiviewTmp = stepSwitchMultiview;
            if (!Account.instance.EnableMultiview) {
                yield return stepSwitchMultiviewTmp;
            }
        }

        // Close settings
        TutorialStepData stepCloseSettings = new TutorialStepData ();
        stepCloseSettings.BaloonRectResolver = () => { return BottomLeftBaloonRect; };
        stepCloseSettings.TapCrdResolver = () => {
            return UISettings.SettingsMenuCloseButton.IsNotNULL () ? UISettings.SettingsMenuCloseButton.RectInWCS.center : OutPos;
        };
        stepCloseSettings.Text = Language.Get ("MULTI_TUTORIAL_STEP_CLOSE_SETTINGS");
        // Active while the close button exists and is hittable at the probed point.
        stepCloseSettings.StepPossibilityResolver = (_Crd) => {
            if (!UISettings.SettingsMenuCloseButton.IsNotNULL ()) {
                return false;
            }

            return UISettings.SettingsMenuCloseButton.Check (_Crd);
        };
        stepCloseSettings.StepId = StepId.CLOSE_SETTINGS;
        {
            TutorialStepData stepCloseSettingsTmp = stepCloseSettings;
            // Yielded only if settings are open at this moment, since skipped settings steps leave
            // it closed.
            if (UISettings.SettingsMenuCloseButton.IsNotNULL ()) {
            	yield return stepCloseSettingsTmp;
            }
        }

        // Hide hand, wait a bit for appear multiview switch
		m_Hand.gameObject.SetActive (false);
		// Read after settings are closed; it decides both which control to wait for next and
		// whether the unlock step or the go-to-multiview step follows.
		bool needUnlock = MultiviewManager.instance.IsNotNULL () && MultiviewManager.instance.Locked;
        {
            var menuMain = MultiviewManager.instance.GetViewInSlot (MultiviewSlot.TopLeft) as MenuMain;
            // Each loop below ends as soon as its control is hittable or missing, or after 2
            // seconds, so a control that never appears cannot stall the tutorial.
            var _start = Time.time;
            const float _WAIT_TIME = 2;
            if (!needUnlock) {
                while (menuMain.IsNotNULL () &&
                      menuMain.MultiviewButton.IsNotNULL () &&
                      !menuMain.MultiviewButton.Check (menuMain.MultiviewButton.RectInWCS.center) &&
                      ((Time.time - _start) < _WAIT_TIME)) {
                    yield return null;
                }
            } else {
                while (MultiviewManager.instance.LockButton.IsNotNULL () && MultiviewManager.instance.LockButton.Toggle.IsNotNULL () &&
                    !MultiviewManager.instance.LockButton.Toggle.Check (MultiviewManager.instance.LockButton.Toggle.RectInWCS.center) &&
                    ((Time.time - _start) < _WAIT_TIME)) {
                        yield return null;
                }
            }
        }
		// The hand is hidden only while waiting, so it does not point at controls that are still
		// appearing.
		m_Hand.gameObject.SetActive (true);

		// While a splash exists the walk pauses until the splash reports removal.
		bool needToWaitSlash = UISplash.instance.IsNotNULL ();
		Action onSplashRemoved = null;
		// Removes itself on the first call and clears the flag that the wait loop polls; it only
		// unsubscribes while the splash instance still exists.
		onSplashRemoved = () => {
			if (UISplash.instance.IsNotNULL ()) {
				UISplash.OnSplashRemoved -= onSplashRemoved;
			}
			needToWaitSlash = false;
		};
		if (needToWaitSlash) {
			UISplash.OnSplashRemoved += onSplashRemoved;
			while (needToWaitSlash) {
				yield return null;
			}
		}

        // Unlock current multiview
        if (needUnlock) {
            // Ends once the manager reports it is unlocked.
            TutorialStepData stepUnlock = new TutorialStepData ();
            stepUnlock.BaloonRectResolver = () => { return BottomLeftBaloonRect; };
            stepUnlock.TapCrdResolver = () => {
                return MultiviewManager.instance.LockButton.IsNotNULL () ? MultiviewManager.instance.LockButton.Toggle.RectInWCS.center : OutPos;
            };
            stepUnlock.Text = Language.Get ("MULTI_TUTORIAL_STEP_UNLOCK_BUTTON");
            stepUnlock.StepPossibilityResolver = (_Crd) => {
                if (MultiviewManager.instance.LockButton.IsNULL () || MultiviewManager.instance.LockButton.Toggle.IsNULL ()) {
                    return false;
                }

                if (!MultiviewManager.instance.Locked) {
                    return false;
                }

                // False while the settings close button is still hittable, so this step cannot
                // run, or aborts the tutorial at start, while settings cover the screen.
                if (UISettings.SettingsMenuCloseButton.IsNotNULL ()) {
                    if (UISettings.SettingsMenuCloseButton.Check (UISettings.SettingsMenuCloseButton.RectInWCS.center)) {
                        return false;
                    }
                }

                return MultiviewManager.instance.LockButton.Toggle.Check (_Crd);
            };
            stepUnlock.StepId = StepId.UNLOCK;

            TutorialStepData unlockStep = stepUnlock;
            // Only offered when the lock button currently exists.
            if (MultiviewManager.instance.LockButton.IsNotNULL ()) {
            	yield return unlockStep;
            }
        } else if (MultiviewManager.instance.CurrentSlot != MultiviewSlot.All) {
            // Go to multiview
            var menuMain = MultiviewManager.instance.GetViewInSlot (MultiviewSlot.TopLeft) as MenuMain;
            // Flipped by OnMultiviewChanged, so any slot change finishes this step even if the
            // button check would still pass.
            bool step2Done = false;
            Action<MultiviewSlot> onMultiviewChagnedDelegate = _Slot => { step2Done = true; };
            TutorialStepData stepGotoMultiview = new TutorialStepData ();
            stepGotoMultiview.BaloonRectResolver = () => { return BottomLeftBaloonRect; };
            stepGotoMultiview.TapCrdResolver = () => {
                return menuMain.IsNotNULL () && menuMain.MultiviewButton.IsNotNULL () ? menuMain.MultiviewButton.RectInWCS.center : OutPos;
            };
            stepGotoMultiview.Text = Language.Get ("MULTI_TUTORIAL_STEP_GOTO_MULTIVIEW");
            // Same guard order as unlock: done or missing button, locked manager and open settings
            // all end the step.
            stepGotoMultiview.StepPossibilityResolver = (_Crd) => {
                if (step2Done) {
                    return false;
                }

                if (menuMain.IsNULL () || menuMain.MultiviewButton.IsNULL ()) {
                    return false;
                }

                if (MultiviewManager.instance.Locked) {
                    return false;
                }

                if (UISettings.SettingsMenuCloseButton.IsNotNULL ()) {
                    if (UISettings.SettingsMenuCloseButton.Check (UISettings.SettingsMenuCloseButton.RectInWCS.center)) {
                        return false;
                    }
                }

                return menuMain.MultiviewButton.Check (_Crd);
            };
            stepGotoMultiview.StepId = StepId.GOTO_MULTIVIEW;
            // Subscribes only while the step is active; End unsubscribes, and DoDestroy calls End
            // if the node dies first.
            stepGotoMultiview.Begin = () => {
                if (MultiviewManager.instance.IsNotNULL () && MultiviewManager.instance.IsNotNULL ()) {
                    MultiviewManager.instance.OnMultiviewChanged += onMultiviewChagnedDelegate;
                }
            };
            stepGotoMultiview.End = () => {
                if (MultiviewManager.instance.IsNotNULL () && MultiviewManager.instance.IsNotNULL ()) {
                    MultiviewManager.instance.OnMultiviewChanged -= onMultiviewChagnedDelegate;
                }
            };
            yield return stepGotoMultiview;
        } else {
            // Already showing all slots: a half-second pause stands in for the navigation step.
            float closeTime = Time.time;
            const float _WAIT_TIME = .5f;
            while ((Time.time - closeTime) < _WAIT_TIME) {
                yield return null;
            }
        }

        // Waits out any transition so SlotCenter and CheckedSlot below read the settled layout.
        while (MultiviewManager.instance.IsNotNULL () && MultiviewManager.instance.IsSwitching) {
            yield return null;
        }

        MultiviewSlot tableSlot = AppConfig.IS_HD ? MultiviewSlot.Bottom : MultiviewSlot.BottomRight; // HD - 1 slot, SD - 4 slot
        TutorialStepData stepGotoTable = null;
        // Captured once so the comparison with the balloon rect below is against a fixed value.
        Rect tableRect = BottomLeftBaloonRect;
        TutorialStepData gotoTablesStep = new TutorialStepData ();
        gotoTablesStep.BaloonRectResolver = () => { return tableRect; };
        gotoTablesStep.TapCrdResolver = () => {
            return MultiviewManager.instance.SlotCenter (tableSlot);
        };
        gotoTablesStep.Text = Language.Get ("MULTI_TUTORIAL_STEP_GOTO_TABLES");
        // While switching or while the balloon is still moving, the step is held open regardless
        // of input.
        gotoTablesStep.StepPossibilityResolver = (_Crd) => {
            if (MultiviewManager.instance.IsNULL ()) {
                return false;
            }

            // Returning true here keeps the step alive across the transition instead of ending it
            // half-way.
            if (MultiviewManager.instance.IsSwitching) {
                return true;
            }

            if (MultiviewManager.instance.Locked) {
                return false;
            }

            // The balloon tweens for half a second; until it reaches tableRect the step is not
            // evaluated.
            if (m_Balloon.IsNotNULL () && m_Balloon.Rect != tableRect) {
                return true;
            }

            // Probe touch: the Check call is what updates HotControl, which the next line reads.
            UIRender.instance.Check (_Crd, UIEventType.TouchDown);

            // Active while a touch at the slot center would land on the manager's table slot; once
            // the view changes the probe fails and the step ends.
            return UIRender.HotControl == MultiviewManager.instance.UniqueID && MultiviewManager.instance.CheckedSlot == tableSlot;
        };
        gotoTablesStep.StepId = StepId.GOTO_TABLES;
        stepGotoTable = gotoTablesStep;

        yield return stepGotoTable;

        // Waits out the switch into the table slot before the next step measures it.
        while (MultiviewManager.instance.IsNotNULL () && MultiviewManager.instance.IsSwitching) {
            yield return null;
        }

        // Enter table
        bool step4Done = false;
        {
            TutorialStepData stepEnterTable = null;
            Action<MultiviewSlot> onMultiviewChagnedDelegate = (_Slot) => { step4Done = true; };
            TutorialStepData gotoMultiviewDoubleTap = new TutorialStepData ();
            gotoMultiviewDoubleTap.BaloonRectResolver = () => { return BottomLeftBaloonRect; };
            gotoMultiviewDoubleTap.TapCrdResolver = () => {
                return UICamera.viewPort.center;
            };
            gotoMultiviewDoubleTap.Text = Language.Get ("MULTI_TUTORIAL_STEP_GOTOMULTI_DOUBLE");
            // Makes OnProcessEvent accept only a two-finger tap while this step runs.
            gotoMultiviewDoubleTap.TwoFinger = true;
            gotoMultiviewDoubleTap.StepPossibilityResolver = (_Crd) => {
                if (step4Done) {
                    return false;
                }

                if (MultiviewManager.instance.IsNULL ()) {
                    return false;
                }

                if (MultiviewManager.instance.IsSwitching) {
                    return true;
                }

                if (MultiviewManager.instance.Locked) {
                    return false;
                }

                // Valid only while zoomed into the table slot chosen above.
                if (MultiviewManager.instance.CurrentSlot != tableSlot) {
                    return false;
                }

                // Two-finger probe at the view center; a HotControl held by the manager means the
                // gesture would reach it.
                UIRender.instance.Check (_Crd, UIEventType.TwoFingerTap);

                return UIRender.HotControl == MultiviewManager.instance.UniqueID;
            };
            gotoMultiviewDoubleTap.StepId = StepId.GOTOMULTI_DOUBLE;
            // Subscribes only while the step is active; End removes it again.
            gotoMultiviewDoubleTap.Begin = () => {
                if (MultiviewManager.instance.IsNotNULL ()) {
                    MultiviewManager.instance.OnMultiviewChanged += onMultiviewChagnedDelegate;
                }
            };
            gotoMultiviewDoubleTap.End = () => {
                if (MultiviewManager.instance.IsNotNULL ()) {
                    MultiviewManager.instance.OnMultiviewChanged -= onMultiviewChagnedDelegate;
                }
            };
            stepEnterTable = gotoMultiviewDoubleTap;

            yield return stepEnterTable;

            // If no switch started when the step ended, the routine stops here and the coroutine
            // kills the tutorial.
            if (MultiviewManager.instance.IsNotNULL () && !MultiviewManager.instance.IsSwitching) {
                yield break;
            }
        }

        // Waits for the transition back to all slots to finish.
        while (MultiviewManager.instance.IsNotNULL () && MultiviewManager.instance.IsSwitching) {
            yield return null;
        }

        // Go to tourney list
        // The balloon goes to the corner opposite the first slot that has tournaments, so it does
        // not cover the slot the hand points at. The order of checks here must match GetSlot.
        Func<Rect> BaloonRectResolver = () => {
            // Re-evaluated on every call, so the target follows tournament lists as they change.
            bool hasTourneyBotLeft = MenuUtils.HasTournaments (MultiviewSlot.BottomLeft);
            if (hasTourneyBotLeft) { return BottomRightBaloonRect; }
            bool hasTourneyBotRight = MenuUtils.HasTournaments (MultiviewSlot.BottomRight);
            if (hasTourneyBotRight) { return BottomLeftBaloonRect; }
            bool hasTourneyTopRight = MenuUtils.HasTournaments (MultiviewSlot.TopRight);
            if (hasTourneyTopRight) { return TopLeftBoloonRect; }
            bool hasTourneytopLeft = MenuUtils.HasTournaments (MultiviewSlot.TopLeft);
            if (hasTourneytopLeft) { return TopRightBaloonRect; }

            return BottomRightBaloonRect;
        };

        Func<MultiviewSlot> GetSlot = () => {
            bool hasTourneyBotLeft = MenuUtils.HasTournaments (MultiviewSlot.BottomLeft);
            if (hasTourneyBotLeft) { return MultiviewSlot.BottomLeft; }
            bool hasTourneyBotRight = MenuUtils.HasTournaments (MultiviewSlot.BottomRight);
            if (hasTourneyBotRight) { return MultiviewSlot.BottomRight; }
            bool hasTourneyTopRight = MenuUtils.HasTournaments (MultiviewSlot.TopRight);
            if (hasTourneyTopRight) { return MultiviewSlot.TopRight; }

            // Falls back to TopLeft without checking it; with no tournaments anywhere the hand
            // points at TopLeft while the balloon resolver returns BottomRight.
            return MultiviewSlot.TopLeft;
        };

        TutorialStepData goToTourneysStep = new TutorialStepData ();
        // Recomputed every frame so the hand follows whichever slot currently has tournaments.
        goToTourneysStep.TapCrdResolver = () => {
            return MultiviewManager.instance.SlotCenter (GetSlot ());
        };
        goToTourneysStep.Text = Language.Get ("MULT_TUTORIAL_STEP_GOTO_TOURS");
        goToTourneysStep.StepPossibilityResolver = (_Crd) => {
            if (MultiviewManager.instance.IsNULL ()) {
                return false;
            }

            if (MultiviewManager.instance.IsSwitching) {
                return true;
            }

            // Holds the step open while the balloon is still moving toward a target that is also
            // recomputed each frame.
            if (m_Balloon.IsNotNULL () && m_Balloon.Rect != BaloonRectResolver ()) {
                return true;
            }

            // Probe touch that sets HotControl for the check below.
            UIRender.instance.Check (_Crd, UIEventType.TouchDown);

            // Active while a touch at the slot center lands on that slot in the manager, as in the
            // go-to-tables step.
            return UIRender.HotControl == MultiviewManager.instance.UniqueID && MultiviewManager.instance.CheckedSlot == GetSlot ();
        };
        goToTourneysStep.StepId = StepId.GOTO_TOURS;
        goToTourneysStep.BaloonRectResolver = BaloonRectResolver;

        yield return goToTourneysStep;

        // Turns the balloon's Next button into the finish control; pressing it calls
        // OnDoneButtonPRessed.
        if (m_Balloon.IsNotNULL ()) {
            m_Balloon.SetNextButtonVisibility (true);
            m_Balloon.SetNextButtonCustomText (Language.Get ("MULT_TUTORIAL_BALLOON_DONE"));
        }

        // Close settings
        {
            TutorialStepData stepFinish = null;
            // Captured once as the fixed target that the resolver compares the balloon against.
            Rect baloonRect = BottomLeftBaloonRect;
            TutorialStepData finishStep = new TutorialStepData ();
            finishStep.BaloonRectResolver = () => { return baloonRect; };
            finishStep.TapCrdResolver = () => {
                return m_Balloon.IsNotNULL () && m_Balloon.NextButton.IsNotNULL () ? m_Balloon.NextButton.RectInWCS.center : OutPos;
            };
            finishStep.Text = Language.Get ("MULT_TUTORIAL_STEP_FINISH");
            finishStep.StepPossibilityResolver = (_Crd) => {
                // Assigned just before the step is yielded, so this guard only matters before
                // then.
                if (stepFinish == null) {
                    return false;
                }

                if (m_Balloon.IsNULL () || m_Balloon.NextButton.IsNULL ()) {
                    return false;
                }

                // True while the balloon is still moving.
                if (m_Balloon.Rect != baloonRect) {
                    return true;
                }

                // Without the tournaments' slot shown (the one the tours step pointed at) the tutorial ends here.
                if (MultiviewManager.instance.CurrentSlot != GetSlot ()) {
                    // Leaving the tournaments slot ends the step, and with it the tutorial.
                    return false;
                }

                // First poll after the balloon arrives: Begin hid the hand, so it is shown again
                // pointing at the Next button.
                if (m_Balloon.IsNotNULL () && m_Hand.IsNotNULL () && !m_Hand.gameObject.activeSelf) {
                    m_Hand.gameObject.SetActive (true);
                    m_Hand.ShowAnnoyingTap (m_Balloon.NextButton.RectInWCS.center);

                    Vector2 tapCrd = m_Balloon.NextButton.RectInWCS.center;
                    // Pins the tap coordinate to where the button was when the hand appeared.
                    stepFinish.TapCrdResolver = () => { return tapCrd; };

                    return true;
                }

                // Stays active while the Next button is hittable; pressing it ends the tutorial
                // through the balloon's callback.
                return m_Balloon.NextButton.Check (_Crd);
            };
            finishStep.StepId = StepId.FINISH;
            // Runs after InitStep has shown the hand, so the hand stays hidden until the balloon
            // settles.
            finishStep.Begin = () => {
                if (m_Hand.IsNotNULL ()) {
                    m_Hand.gameObject.SetActive (false);
                }
            };
            stepFinish = finishStep;

            yield return stepFinish;
        }
    }

    /// <summary>
    /// Tweens the balloon from its current rect to the target over half a second; UpdateBalloonRect
    /// receives each value.
    /// </summary>
    void AnimateBallon (Rect _Target) {
        var _name = "balloon_rect";
        // Stops a running balloon tween so a new step restarts from wherever the balloon is.
        iTween.StopByName (gameObject, _name);
        Hashtable args = new Hashtable ();
        args.Add ("name", _name);
        args.Add ("easetype", iTween.EaseType.linear);
        args.Add ("time", 0.5f);
        // Called by name on this object with each interpolated Rect.
        args.Add ("onupdate", "UpdateBalloonRect");
        args.Add ("from", m_Balloon.Rect);
        args.Add ("to", _Target);

        iTween.ValueTo (gameObject, args);
    }

    /// <summary>
    /// Applies tween values only while this node and the balloon still exist.
    /// </summary>
    void UpdateBalloonRect (Rect _Rect) {
        if (this.IsNotNULL ()) {
            if (m_Balloon.IsNotNULL ()) {
                // Values of zero width are not applied, such as the empty Rect from a step without
                // a balloon rect resolver.
                if (_Rect.width > 0) {
                	m_Balloon.Rect = _Rect;
                }
            }
        }
    }

    /// <summary>
    /// The balloon's done button ends the tutorial and clears the saved progress.
    /// </summary>
    private void OnDoneButtonPRessed() {
        KillTutorial (false);
    }
}
