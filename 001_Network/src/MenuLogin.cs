/*
 * Drives the login screen. The static entry points shut down the other menus, log the account out,
 * disconnect the client and attach a new instance of this view. When the view is attached, the
 * login workflow decides whether the UI is built by a coroutine, whether auto login starts, or
 * both. Every login route (credentials, guest, social, auto) goes through CommonLogin, which shows
 * a splash and hooks fail, cancel and success handlers onto the promise. On success the view
 * checks for an app update, replaces all views with the defaults and then joins a table. The
 * static m_StopDefaultLoginType flag outlives instances, so Relogin can attach a passive view
 * behind its dialog.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using static Network.Packets.Login;
using Promises;

[AddComponentMenu("Scripts/Menu/Login")]
public class MenuLogin : MultiviewNode
{
	/// <summary>
	/// Share of the splash progress bar used while the login request runs; loading the default
	/// views fills the rest. For example, a view-loading progress of 0.4 maps to 0.5 + 0.4 * 0.5 =
	/// 0.7.
	/// </summary>
	private const float LOGIN_PROGRESS_LIMIT = 0.5f;
    /// <summary>
    /// When LoginFailed receives this exact error string, it hides the error area instead of
    /// showing text.
    /// </summary>
    public const string USER_CANCELLED_LOGIN = "USER_CANCELLED_LOGIN";

	private UINode m_LoginGroup = null;
	private UIButton m_LoginSocial = null;
	private UIButton m_LoginGuest = null;
	private UITextField m_LoginTF = null;
	private UITextField m_PassTF = null;
	private UINode m_MoveGroup = null;
	private UIButton m_LoginPoker = null;
	private UINode m_ErrorGroup = null;
	private UIText m_ErrorText = null;
	private UISkin m_Skin = null;

	/// <summary>
	/// Set only when CreateView is started. Update and UpdateErrorMessage check it, so they do
	/// nothing in the OnlyAuto workflow, where no widgets exist.
	/// </summary>
	private bool m_ViewCreated = false;

    /// <summary>
    /// Filled only by the commit events of the text fields; m_Login is seeded from
    /// Account.instance.Login in CreateView. PokerLogin sends these last committed values, not text
    /// still being edited.
    /// </summary>
    protected string m_Login = string.Empty;
    protected string m_Password = string.Empty;

	/// <summary>
	/// Update sets its Phase target to 0 or 1 every frame. The smoothed phase drives the vertical
	/// offset of the credential group and the fade of the login buttons.
	/// </summary>
	private Smoother m_Shift = new Smoother(smooth: 6.0f, bUnscaledTime: false);
	/// <summary>
	/// Last out-of-focus state seen by CheckKb; it is compared each frame so that work runs only on
	/// transitions.
	/// </summary>
	private bool m_PrevOutOfFocus = true;
    /// <summary>
    /// Static so it survives the destroy and recreate done by Instantiate. While it is true,
    /// OnAttachView neither builds the UI nor starts auto login.
    /// </summary>
    private static bool m_StopDefaultLoginType = false;

	#region API

    /// <summary>
    /// First stops table loading and all multiview coroutines, then destroys the other menus, the
    /// tutorial and the overlays. Next it logs out, marks the account disconnected, disconnects the
    /// client and clears its requests. Only then is a fresh login view attached in the TopLeft
    /// slot.
    /// </summary>
    public static void Instantiate(bool _AutoLogin = true, bool _Quit = false)
    {
        TableManager.instance.StopLoadingTable();

        Print.Log("MenuLogin Instantiate: Autologin = " + _AutoLogin);
        MultiviewManager.instance.StopAllCoroutines();
        
        MenuMain.DestroyInstance();

        MenuStore.DestroyInstance();
        MenuFriends.DestroyInstance();
        MenuSignals.DestroyInstance();
        MenuHelp.DestroyInstance();
        MenuSettings.DestroyInstance();
        MenuProfile.DestroyInstance();
        MenuQuests.DestroyInstance();
        MenuTournaments.DestroyInstance();
        MenuLobby.DestroyInstance();

        UIMultiviewTutorial.KillTutorial(true);

        UIDialogShop.DestroyInstance();

        UIBlurredLoader.DestroyInstance();
        UIProcessing.DestroyInstance();

        // The &= means this call can switch auto login off but never back on: passing true keeps
        // the current value and passing false clears it.
        Account.AutoLogin &= _AutoLogin;
        Account.instance.DoLogout(_Quit);
        Account.instance.Status = AccountStatus.Disconnect;
        GameClient.instance.Disconnect(_Quit);
        GameClient.instance.ClearRequests(true);

        UISplash.HardRemove();
		MenuUtils.DetachAllAndAttachNew<MenuLogin>(MultiviewSlot.TopLeft);

        GoogleAnalitics.TrackScreen("MenuLogin");
    }

    /// <summary>
    /// Sets the static flag before Instantiate, so the new view's OnAttachView does nothing, then
    /// puts up a splash and a one-button dialog. The button clears the splash and the flag and
    /// calls Instantiate again, which attaches a normal, active login view. The error key is both
    /// localized for display and logged.
    /// </summary>
    public static void Relogin(string _Error = "MESSAGES_EVENT_CROSSLOGIN_TEXT")
    {
        m_StopDefaultLoginType = true;
        Instantiate(true, false);

        UISplash.Instantiate();

        System.Action onCrossLogin = () =>
        {
            UISplash.DestroyInstance(false);
            m_StopDefaultLoginType = false;
            Instantiate(true, false);
        };

        UIContentButton[] buttons = { new UIContentButton { Text = Language.Get("MESSAGES_EVENT_CROSSLOGIN_BUTTON"), Delegate = onCrossLogin } };

        UIDialogText.Instantiate("CROSSLOGIN", Language.Get("MESSAGES_EVENT_CROSSLOGIN_TITLE"), Language.Get(_Error), buttons, UIPriority.Splash);
        StatisticManager.LogErrorMessage(_Error);
    }

    /// <summary>
    /// Reuses the Relogin dialog with the cannot-connect message in place of the cross-login one.
    /// </summary>
    public static void ConnectionFailedDialog()
    {
        Relogin("ERROR_CANT_CONNECT_TO_SERVER");
    }

	#endregion

    #region Overrides of GameNode

    /// <summary>
    /// Lets subclasses read the shared static flag.
    /// </summary>
    protected bool StopDefaultLogin { get { return m_StopDefaultLoginType; } }

    public override UIEventType SupportEvents
	{
		get { return base.SupportEvents | UIEventType.ModalClick; }
	}

	/// <summary>
	/// Any workflow other than OnlyAuto builds the UI. Auto and OnlyAuto also show a splash and
	/// start auto login, so Auto does both and OnlyAuto logs in with no view. Nothing happens while
	/// the Relogin flag is set.
	/// </summary>
	public override void OnAttachView(MultiviewSlot _Slot, UINode _Group)
	{
		base.OnAttachView(_Slot, _Group);
		Print.Log("MenuLogin::OnAttachView");
        if (m_StopDefaultLoginType == false)
        {
            if (LoginManager.Instance.Workflow != LoginManager.LoginWorkflow.OnlyAuto)
            {
                m_ViewCreated = true;
                StartCoroutine(CreateView());
            }

            if (LoginManager.Instance.Workflow == LoginManager.LoginWorkflow.Auto ||
                LoginManager.Instance.Workflow == LoginManager.LoginWorkflow.OnlyAuto)
            {
                UISplash.Instantiate();

                CommonLogin(LoginManager.Instance.AutoLogin());
            }
        }
	}

	public override void OnDetachView()
	{
		base.OnDetachView();
		// The view is destroyed whenever it is detached, so every Instantiate works with a fresh
		// instance.
		Destroy(gameObject);
	}

	public override void OnProcessEvent(UIEvent _Event)
	{
		base.OnProcessEvent(_Event);

		// Escape asks the app to exit, and the event is then used so it goes no further.
		if (_Event.Type == UIEventType.Input && _Event.KeyCode == KeyCode.Escape)
		{
            Print.LogError("Catch escape");
			MenuUtils.TryExitFromApp();
		    UseEvent(_Event);
		}

		// A touch while this view has focus, owns the keyboard (or the keyboard has no owner) and
		// input is unfinished ends editing in both fields and hides the keyboard.
		if (_Event.Type == UIEventType.TouchDown && !OutOfFocusAndIsTopFocusController() && UIKeyboard.Instance.NodeIsOwnerOrKbOrphan(ControlFocusID) && !UIKeyboard.Instance.Done)
        {
            if (IsNotNULL(m_PassTF) && m_PassTF.IsEditing)
            {
                m_PassTF.StopEditing();
            }
            if (IsNotNULL(m_LoginTF) && m_LoginTF.IsEditing)
            {
                m_LoginTF.StopEditing();
            }

            UIKeyboard.Instance.Hide();
        }
    }

    #endregion

    #region Overrides of UIGroupNode
	protected override void DoAwake()
	{
		base.DoAwake ();
		Create (UICamera.viewPort);
	}

	protected override void DoDestroy()
	{
		base.DoDestroy ();

		// The text fields are not cleared here, so CheckKb below can still stop their editing if
		// the focus state changed.
		m_MoveGroup = null;
		m_LoginGroup = null;
		m_LoginPoker = null;
		m_LoginSocial = null;
        m_LoginGuest = null;
		m_ErrorGroup = null;
		m_ErrorText = null;
		m_Skin = null;

		// Runs after m_Skin is nulled, so the login skin loaded in CreateView is no longer
		// referenced from this view.
		Resources.UnloadUnusedAssets();
        CheckKb();
	}
    #endregion

    #region Unity Functions

    /// <summary>
    /// CheckKb runs every frame even without a view. The layout animation below is frozen while any
    /// dialog is active.
    /// </summary>
    void Update()
    {
        CheckKb();

        if (m_ViewCreated)
        {
            if (DialogManager.instance.IsAnyDialogActive)
            {
                return;
            }

            // The target is 1 while the keyboard is up, has height and belongs to this view. The
            // shift is 397 (the group's resting y) at phase 0. At phase 1 with a view height of
            // 768 it would be 397 - 384 = 13, clamped to 70. Phases in between blend the two.
            m_Shift.Phase = (!UIKeyboard.Instance.Done && UIKeyboard.Instance.Rect.height > 0 && UIKeyboard.Instance.NodeIsOwnerOrKbOrphan(ControlFocusID)) ? 1 : 0;
            float _Shift = Mathf.Max(70.0f, 397.0f - (m_Shift.Phase * RectInLCS.height * 0.5f));

            if (IsNotNULL(m_MoveGroup))
            {
                m_MoveGroup.Offset = new Vector2(0, _Shift);
            }
            if (IsNotNULL(m_LoginGroup))
            {
                // The login buttons fade out as the group rises. The social and guest buttons are
                // enabled only when the phase is exactly 0, so they stay disabled for the whole
                // animation.
                m_LoginGroup.Color = new Color(1.0f, 1.0f, 1.0f, 1.0f - m_Shift.Phase);
            }
            if (IsNotNULL(m_LoginSocial))
            {
                m_LoginSocial.Condition = (m_Shift.Phase == 0.0f);
            }
            if (IsNotNULL(m_LoginGuest))
            {
                m_LoginGuest.Condition = (m_Shift.Phase == 0.0f);
            }
        }
    }

    /// <summary>
    /// When this view goes from focused to out of focus, it stops editing in both fields and hides
    /// the keyboard if it still owns it. Separately, it hides the keyboard whenever the keyboard
    /// reports Done while this view is the top focus controller.
    /// </summary>
    private void CheckKb()
    {
        if(m_PrevOutOfFocus != OutOfFocusAndIsTopFocusController())
        {
            m_PrevOutOfFocus = OutOfFocusAndIsTopFocusController();
            if(m_PrevOutOfFocus)
            {
                if (IsNotNULL(m_LoginTF))
                {
                    m_LoginTF.StopEditing();
                }

                if (IsNotNULL(m_PassTF))
                {
                    m_PassTF.StopEditing();
                }

                if (IsTopFocusController() && UIKeyboard.Instance.NodeIsOwnerOrKbOrphan(ControlFocusID))
                {
                    UIKeyboard.Instance.Hide();
                }
            }
        }

        if (IsTopFocusController() && UIKeyboard.Instance.NodeIsOwnerOrKbOrphan(ControlFocusID) && UIKeyboard.Instance.Done)
        {
            UIKeyboard.Instance.Hide();
        }
    }

    #endregion

    #region Private Routine

    /// <summary>
    /// Has no effect until the view has been built. A non-empty error shows the group with that
    /// text; an empty one hides the group and leaves the old text in place.
    /// </summary>
    protected void UpdateErrorMessage(string _Error)
	{
        if (m_ViewCreated)
        {
            if (!string.IsNullOrEmpty(_Error))
            {
                if (IsNotNULL(m_ErrorGroup))
                {
                    m_ErrorGroup.gameObject.SetActive(true);
                }
                if (IsNotNULL(m_ErrorText))
                {
                    m_ErrorText.Text = _Error;
                }
            }
            else if (IsNotNULL(m_ErrorGroup))
            {
                m_ErrorGroup.gameObject.SetActive(false);
            }
        }
	}

    /// <summary>
    /// Caps splash progress at LOGIN_PROGRESS_LIMIT while the request runs;
    /// TryJoinTableOrOpenMainMenu later extends the range up to 1.
    /// </summary>
    protected void LoginSplash()
    {
        UISplash.Instantiate(Language.Get("GENERAL_CONNECT_TO_SERVER"));
        UISplash.SetProgressRange(LOGIN_PROGRESS_LIMIT, 3.0f, 0.1f);
    }

	protected void PokerLogin()
	{					
		CommonLogin(LoginManager.Instance.PokerLogin(m_Login, m_Password));
	}

	protected void GuestLogin()
	{
        CommonLogin(LoginManager.Instance.GuestLogin());
	}

	protected void SocialLogin()
	{
        CommonLogin(LoginManager.Instance.SocialLogin());
	}

    /// <summary>
    /// Handlers run in the order they are registered, so LoginCheckUpdate creates any update dialog
    /// before LoginSuccess switches the views. In OnlyAuto, fail and cancel leave the splash up,
    /// because LoginCancelled has already routed to ConnectionFailedDialog, which raises its own
    /// splash. The cancel handler returns early if this component is already gone.
    /// </summary>
    private void CommonLogin(Promise<ResponseArgs> _LoginPromise)
    {
        Print.Log("Common login");
        LoginSplash();
        _LoginPromise.OnFail(s =>
            {
                LoginFailed(s);
                if(LoginManager.Instance.Workflow != LoginManager.LoginWorkflow.OnlyAuto)
                    UISplash.DestroyInstance(false);
            });
        _LoginPromise.OnCancel(s =>
            {
                if (this.IsNULL())
                    return;
                LoginCancelled();
                if (LoginManager.Instance.Workflow != LoginManager.LoginWorkflow.OnlyAuto)
                    UISplash.DestroyInstance(false);
            });
        _LoginPromise.OnSuccess(LoginCheckUpdate);
        _LoginPromise.OnSuccess(LoginSuccess);
        _LoginPromise.OnSuccess(() => Print.Log("Login success"));
        _LoginPromise.OnFail((s) => Print.LogError("Login fail: " + s));
        _LoginPromise.OnCancel((s) => Print.LogError("Login cancel: " + s));
    }

    /// <summary>
    /// Acts only when the response carries an UpdatePath. For an essential update both buttons quit
    /// the app, and Update opens the URL first. For an optional update both buttons just close the
    /// dialog. The dialog variable is declared before the call so the button lambdas can reach the
    /// instance that gets assigned.
    /// </summary>
    protected void LoginCheckUpdate(ResponseArgs _Response)
    {
        if (_Response != null && !string.IsNullOrEmpty(_Response.UpdatePath))
        {
            UIDialogModal dialog = null;
            dialog = UIDialogText.Instantiate(
                UIDialogModal.DEFAULT_ID,
                Language.Get("LOGIN_NEW_VERSION_TITLE"),
                Utility.StringFormat(Language.Get(_Response.EssentialUpdate ? "LOGIN_NEW_VERSION_ESSENTIAL_TEXT" : "LOGIN_NEW_VERSION_TEXT"), AppConfig.LOCALIZED_TITLE_NAME),
                new[]
                {
                    new UIContentButton
                    {
                        Text = Language.Get("MENU_BASE_OPENURL_CANCEL"),
                        Delegate = () =>
                        {
                            if (_Response.EssentialUpdate)
                            {
                                Application.Quit();
                        }
                            else
                            {
                                dialog.Remove();
                            }
                        },
                    },
                    new UIContentButton
                    {
                        Text = Language.Get("UPDATE"),
                        Type = UIContentButton.ButtonType.Positive,
                        Delegate = () =>
                        {
                            Application.OpenURL(_Response.UpdatePath);
                            if (_Response.EssentialUpdate)
                            {
                                Application.Quit();
                            }
                            else
                            {
                                dialog.Remove();
                            }
                        },
                    }
                });
        }
    }

    /// <summary>
    /// Virtual so subclasses can change what happens after login. A null response or null Tables is
    /// only logged, which leaves the splash and this view in place. The table array is copied into
    /// a new list.
    /// </summary>
    protected virtual void LoginSuccess(ResponseArgs _Response)
    {
        if (_Response == null)
        {
            Print.LogError("LoginSuccess: _Response is null!");
            return;
        }
        if (_Response.Tables == null)
        {
            Print.LogError("LoginSuccess: _Response.Tables is null!");
            return;
        }

        TryJoinTableOrOpenMainMenu(new List<TableInfo>(_Response.Tables));
    }

    /// <summary>
    /// LoginCancelled runs first and sets the generic cannot-connect text, then the message is
    /// replaced. A null or empty error gives the generic text, USER_CANCELLED_LOGIN hides the error
    /// area, and any other error is shown as is. The metric always gets the raw error, or empty for
    /// null.
    /// </summary>
    protected void LoginFailed(string _Error)
	{
        LoginCancelled();
        UpdateErrorMessage(string.IsNullOrEmpty(_Error) ? Language.Get("ERROR_CANT_CONNECT_TO_SERVER") :
            _Error == USER_CANCELLED_LOGIN ? string.Empty : _Error);
        MetricsManager.instance.Send(MetricsEventType.LOGIN_ERROR, new Dictionary<string, string> { { "text", _Error ?? string.Empty } });
        StatisticManager.LogApplicationLoaded("login");
    }

    /// <summary>
    /// With no view built (OnlyAuto), a failure or cancel falls back to the Relogin dialog.
    /// Otherwise it only shows the generic error under the fields.
    /// </summary>
    private void LoginCancelled()
    {
        Print.Log("[MenuLogin] Login cancelled");
        if(m_ViewCreated == false)
        {
            MenuLogin.ConnectionFailedDialog();
        }

        UpdateErrorMessage(Language.Get("ERROR_CANT_CONNECT_TO_SERVER"));
    }

    /// <summary>
    /// Returns false only for an unsupported table. With full info, it plays the table when the
    /// account is seated there or the table is single, and otherwise observes it. Without full info
    /// (the launch table) it always observes, passing the extra true flag.
    /// </summary>
    private bool TryJoinTable(TableInfo _Table, bool _HasFullInfo)
    {
        if(TableManager.instance.IsSupport(_Table) == false)
        {
            return false;
        }

        if (_HasFullInfo)
        {
            if (_Table.HasPlayer(Account.instance.ID) || _Table.IsSingle)
            {
                TableManager.instance.Play(_Table, null, true);
            }
            else
            {
                TableManager.instance.Observe(_Table, null);
            }
        }
        else
        {
            TableManager.instance.Observe(_Table, null, true);
        }

        return true;
    }

	/// <summary>
	/// The launch table is read and cleared first, so it is used only once. DetachAllViews detaches
	/// this view too, so the rest of the work happens in the callbacks passed to
	/// InstantiateDefaultViews.
	/// </summary>
	private void TryJoinTableOrOpenMainMenu(List<TableInfo> _Tables)
	{
        TableInfo launchTable = GameManager.instance.LanuchTableInfo;
        GameManager.instance.ClearLaunchTable();

        Print.Log("Detach menu login");
        Print.Log("Find tables in login packet: " + (_Tables != null ? _Tables.Count : 0));
       
		MultiviewManager.instance.DetachAllViews ();

		MultiviewManager.instance.InstantiateDefaultViews(
			_Progress =>
			{
                // Maps view-loading progress from 0–1 onto 0.5–1 of the splash bar; each step then
                // waits 0.1 s.
                UISplash.SetProgressRange(LOGIN_PROGRESS_LIMIT + _Progress * (1.0f - LOGIN_PROGRESS_LIMIT), 1.0f);
				return new WaitForSeconds (0.1f);
			},
			() =>
			{
				// Runs once the splash is removed. The launch table is tried first, then each
				// table from the login packet until one join succeeds; every table after that is
				// left. For example, if the launch table is joined, every packet table is left. If
				// the first packet table is unsupported, the next one is tried.
				UISplash.DestroyInstance(true, () =>
                {
                    Print.Log("MenuLogin splash remove");
                    bool isSuccess = false;
                    if(launchTable != null)
                    {
                        isSuccess = TryJoinTable(launchTable, false);
                    }

                    foreach (TableInfo tableInfo in _Tables)
                    {
                        if (isSuccess == false)
                        {
                            isSuccess = TryJoinTable(tableInfo, true);
                        }
                        else
                        {
                            TableManager.instance.Leave(tableInfo, null);
                        }
                    }

                    // If nothing was joined and no tutorial is running, a pending lottery prize is
                    // shown only when the daily bonus is unavailable or missing. The prize is then
                    // reset to 0 so it is shown once. The account is marked Logged in every case.
                    if (!isSuccess && !UIMultiviewTutorial.TutorialInProgress())
                    {
                        if (RemoteConfig.DailyBonusUnavailable || Account.instance.DailyBonusInfo == null)
                        {
                            if (Account.instance.LotteryPrize > 0)
                            {
                                EventSink.InvokeEverydayLottery(new EverydayLotteryEventArgs(false, System.DateTime.Now, 0u, (long)Account.instance.LotteryPrize,
                                    Language.Get("MESSAGES_EVENT_EVERY_DAY_LOTTERY_TEXT")));
                                Account.instance.LotteryPrize = 0;
                            }
                    }
                    }

                    StatisticManager.LogApplicationLoaded("main_menu");
                    Account.instance.Status = AccountStatus.Logged;
                });
			});
	}

	/// <summary>
	/// Waits frame by frame until SocialManager.Instance exists, because the social button and
	/// bonus sticker read it. Then it builds the whole layout in this view's local coordinates.
	/// </summary>
	private IEnumerator CreateView()
	{
		while (SocialManager.Instance == null)
		{
			yield return new WaitForEndOfFrame();
		}

        UISplash.HardRemove();
		BecomeFocusController();

		m_Skin = (UISkin)Resources.Load("Skins/Login", typeof(UISkin));
		if (m_Skin == null)
		{
			Print.LogError("Cant load skin for login");
		}

		if (m_Skin != null)
		{
			UIRender.ValidateSkin(m_Skin);
		}

		m_Login = Account.instance.Login;

		UIUtils.CreateBackground(this, UIUtils.EBackroundType.Main).IgnoreEvents = true;

        Rect titleRect = new Rect (0, 12, RectInLCS.width, 70);
		UIText.Create(this, "title", titleRect, Language.Get("LOGIN_TITLE"), m_Skin.GetStyle("menu_login_title"));

		m_LoginGroup = UINode.Create (this, "login_buttons", new Rect (0, 67, RectInLCS.width, 324), false);

        // Both login labels are fitted into the button size minus the label padding, and the
        // smaller of the two fitted font sizes is used for both. For example, if social fits at 30
        // and guest at 36, both labels use 30.
        int buttonWidth = 231;
        int buttonHeight = 261;

        ILoginInterfaceProvider loginInterfaceProvider = SocialManager.Instance as ILoginInterfaceProvider;
        var socialButtonLabel = loginInterfaceProvider == null ? string.Empty : loginInterfaceProvider.LoginLabel;
        var guestButtonLabel = Language.Get("LOGIN_GUEST");
        UIStyle labelStyle = UIRender.GetStyle("button_login_label");
        RectOffset labelStylePadding = labelStyle.Padding;
        float fitStyleWidth = buttonWidth - labelStylePadding.horizontal;
        float fitStyleHeight = buttonHeight - labelStylePadding.vertical;
        UIStyle socialLabelFitStyle = labelStyle.GetFitStyle(socialButtonLabel, fitStyleWidth, fitStyleHeight);
        UIStyle guestLabelFitStyle = labelStyle.GetFitStyle(guestButtonLabel, fitStyleWidth, fitStyleHeight);
        labelStyle = (socialLabelFitStyle.FontSize < guestLabelFitStyle.FontSize) ? socialLabelFitStyle : guestLabelFitStyle;

        float yOffset = 45;

        float socialOffset = -262;
        const float socialExtraOffset = 6;
        const float socialCenterOffset = 15;

        // The social button sits at center - 262 + 6 + 15 = center - 241 and the guest button at
        // center - 9 + 6 + 15 = center + 12. With no social provider, the guest button moves to
        // their midpoint, center - 114.5.
        Rect socialButtonRect = new Rect(RectInLCS.width * 0.5f + socialOffset + socialExtraOffset + socialCenterOffset, yOffset, buttonWidth, buttonHeight);
        if (loginInterfaceProvider != null)
        {
            m_LoginSocial = UIButton.Create(
                m_LoginGroup,
                "button_social",
                socialButtonRect,
                true,
                true,
                false,
                string.Empty,
                _GroupNode =>
                {
                    UIImage.Create(_GroupNode, "button_social_icon", _GroupNode.RectInLCS, m_Skin.GetStyle(loginInterfaceProvider.LoginIcon));
                    UIText.Create(_GroupNode, "button_social_label", _GroupNode.RectInLCS, socialButtonLabel, labelStyle);
                },
                loginInterfaceProvider.LoginButton,
                SocialLogin,
                UIButtonHoverModificator.AppearingEffect);

            // The sticker appears only for a non-zero social bonus. It is placed at center - 262 -
            // 171 = center - 433, left of the social button, with three text lines at y 0, 56 and
            // 91 inside the sticker's padding.
            if (SocialManager.Instance.Bonus != 0)
            {
                UIStyle fbStikerStyle = m_Skin.GetStyle("facebook_bonus_sticker");
                UIStyle fbBonusText1Style = m_Skin.GetStyle("facebook_bonus_small_text");
                UIStyle fbBonusText2Style = m_Skin.GetStyle("facebook_bonus_big_text");
                UIStyle fbBonusTextStyle = m_Skin.GetStyle("facebook_bonus_bonus_text");

                string bonus = Utility.ToDisplayCurrencyString(SocialManager.Instance.Bonus, false, false,  false, true);
                UISize fbStikerSize = fbStikerStyle.SpriteSize;
                const float fbStickerOffset = -171;

                UIImage.Create(m_LoginGroup, "bonus_sticker", new Rect(RectInLCS.width * 0.5f + socialOffset + fbStickerOffset, 36, fbStikerSize.width, fbStikerSize.height), fbStikerStyle);
                UIText.Create(m_LoginGroup, "bonus_text1", fbStikerStyle.Padding.Remove(new Rect(RectInLCS.width * 0.5f + socialOffset + fbStickerOffset, 0, fbStikerSize.width, fbStikerSize.height)), Language.Get("LOGIN_FACEBOOK_BONUS_TEXT1"), fbBonusText1Style);
                UIText.Create(m_LoginGroup, "bonus_text2", fbStikerStyle.Padding.Remove(new Rect(RectInLCS.width * 0.5f + socialOffset + fbStickerOffset, 56, fbStikerSize.width, fbStikerSize.height)), bonus, fbBonusTextStyle);
                UIText.Create(m_LoginGroup, "bonus_text3", fbStikerStyle.Padding.Remove(new Rect(RectInLCS.width * 0.5f + socialOffset + fbStickerOffset, 91, fbStikerSize.width, fbStikerSize.height)), Language.Get("LOGIN_FACEBOOK_BONUS_TEXT2"), fbBonusText2Style);
            }
        }

        const int guestExtraOffset = 6;
        const float guestCenterOffset = 15;

        Rect guestButtonRect = new Rect(RectInLCS.width * 0.5f - 9 + guestExtraOffset + guestCenterOffset, yOffset, buttonWidth, buttonHeight);
		m_LoginGuest = UIButton.Create(
			m_LoginGroup,
			"button_guest",
			loginInterfaceProvider != null ? guestButtonRect : new Rect((guestButtonRect.x + socialButtonRect.x)/2, yOffset, buttonWidth, buttonHeight),
			true,
			true,
			false,
			string.Empty,
			_GroupNode =>
			{
				UIImage.Create(_GroupNode, "button_guest_icon", _GroupNode.RectInLCS, m_Skin.GetStyle("button_login_guest_icon"));
				UIText.Create(_GroupNode, "button_guest_label", _GroupNode.RectInLCS, guestButtonLabel, labelStyle);
			},
			UIRender.GetStyle("button_login_guest"),
			GuestLogin,
			UIButtonHoverModificator.AppearingEffect);

		// Starts at y 397, the same base value Update uses for its shift, so the first frame at
		// phase 0 does not jump.
		m_MoveGroup = UINode.Create(this, "move_group", new Rect(0, 397, RectInLCS.width, 230), false);

        // One 481x112 background covers both fields: login at y 18 and password at y 78, each 53
        // tall.
        UIImage.Create(m_MoveGroup, "fields_image", new Rect(RectInLCS.width * 0.5f - 242, 18, 481, 112), m_Skin.GetStyle("textfield_two_lines"));
		m_LoginTF = UITextField.Create(	m_MoveGroup, 
		                               "fields_login", 
		                               new Rect(RectInLCS.width * 0.5f - 242, 18, 480, 53), 
		                               m_Login, 
		                               Language.Get("LOGIN_EMAIL"), 
                                       UIRender.GetStyle("textfield_email"),
		                               _MaxLength: 255, 
		                               _Commit: true, 
		                               _KeyboardType: UIKeyboardType.Email);

		m_PassTF = UIPassField.Create(m_MoveGroup, 
		                              "fields_password", 
		                              new Rect(RectInLCS.width * 0.5f - 242, 78, 480, 53), 
		                              m_Password,
		                              Language.Get("LOGIN_PASSWORD"),
                                      UIRender.GetStyle("textfield_password"),
		                              maxSymbols: 255, 
		                              bSingleLine: true, 
		                              keyboardType: UIKeyboardType.Password);

		// Starting to edit one field stops editing in the other.
		m_LoginTF.BeginChanges += () => 
		{
            if (IsNotNULL(m_PassTF))
            {
                m_PassTF.StopEditing();
            }
		};
		
		m_PassTF.BeginChanges += () =>
		{
            if (IsNotNULL(m_LoginTF))
            {
                m_LoginTF.StopEditing();
            }
		};

        // Each commit stores the text and re-checks whether the login button is enabled.
        m_LoginTF.OnCommitChanges += (_Text) =>
        {
            m_Login = _Text;
            UpdateLoginCondition();
        };

        m_PassTF.OnCommitChanges += (_Text) =>
        {
            m_Password = _Text;
            UpdateLoginCondition();
        };

        // Confirming the login field moves to the password field. Confirming the password field
        // logs in only while the login button is enabled.
        m_LoginTF.ConfirmChanges += () =>
        {
            m_LoginTF.StopEditing();
            m_PassTF.BeginEditing();
        };

        m_PassTF.ConfirmChanges += () =>
        {
            m_PassTF.StopEditing();
            if (m_LoginPoker.Condition)
            {
                PokerLogin();
            }
        };

        // Reverting an edit resets the hot and focus controls only when this view is the top focus
        // controller and owns the keyboard.
        m_LoginTF.OnRevertChanges += (_Text) =>
        {
            if (IsTopFocusController() && UIKeyboard.Instance.NodeIsOwnerOrKbOrphan(ControlFocusID))
            {
                ResetHotControlAndFocusControl();
            }
        };
        m_PassTF.OnRevertChanges += (_Text) =>
        {
            if (IsTopFocusController() && UIKeyboard.Instance.NodeIsOwnerOrKbOrphan(ControlFocusID))
            {
                ResetHotControlAndFocusControl();
            }
        };

        // Next-control moves back and forth between the two fields.
        m_LoginTF.GotoNextControl += () =>
        {
            m_PassTF.BeginEditing();
        };
        m_PassTF.GotoNextControl += () =>
        {
            m_LoginTF.BeginEditing();
        };

        UIButton.Create(m_MoveGroup, "button_forgot", new Rect(RectInLCS.width * 0.5f + 259, 73, 202, 52), Language.Get("LOGIN_FORGOT_PASSWORD"), UIRender.GetStyle("button_forgot_password"), () =>
			{
				UIDialogResetPassword.Instantiate();
			}, 
			UIButtonHoverModificator.DarkeningEffect);

		// The login button runs from center - 238 to center - 10 and the register button starts at
		// center + 10, leaving a 20 px gap between the two 228-wide buttons.
		const int registerExtraOffset = 15;

        UIStyle btnRegisterBg = UIRender.GetStyle("dialog_button_neutral");

        UIButton.Create(
			m_MoveGroup,
			"button_register",
            new Rect(RectInLCS.width * 0.5f - 5 + registerExtraOffset, 154, 228, 51),
			true,
			false,
			false,
			Language.Get("LOGIN_REGISTER_BUTTON"),
            btnRegisterBg,
			() =>
			{
				MenuRegister.Instantiate();
			},
			UIButtonHoverModificator.AppearingEffect);

		m_LoginPoker = UIButton.Create(
			m_MoveGroup,
			"button_login",
            new Rect(RectInLCS.width * 0.5f - 248 - 5 + registerExtraOffset, 154, 228, 51),
			true,
			false,
			false,
			Language.Get("LOGIN_LOGIN_BUTTON"),
            UIRender.GetStyle("dialog_button_positive"),
			PokerLogin,
			UIButtonHoverModificator.AppearingEffect);

		// Placed at center - 473 and 227 wide, so it ends at center - 246, just left of the fields
		// at center - 242. The icon takes its sprite height at the top, and the label fills the
		// rest of the 142.
		m_ErrorGroup = UINode.Create(m_MoveGroup, "error_group", new Rect(RectInLCS.width * 0.5f - 473, 0, 227, 142), false);
        UIStyle iconError = m_Skin.GetStyle("error_icon");
        UIImage.Create(m_ErrorGroup, "error_icon", new Rect(0, 0, 227, iconError.SpriteSize.height), iconError);
        m_ErrorText = UIText.Create(m_ErrorGroup, "error_label", new Rect(0, iconError.SpriteSize.height, 227, 142 - iconError.SpriteSize.height), string.Empty, m_Skin.GetStyle("error_label"));

		// Starts with the login button evaluated against the prefilled login and an empty
		// password, so it begins disabled, and with the error area hidden.
		UpdateLoginCondition();
		UpdateErrorMessage(string.Empty);
	}
    #endregion

    #region Private functions

    /// <summary>
    /// Enabled only when both values are non-empty and the login passes the email check. A disabled
    /// button is drawn at 70% alpha.
    /// </summary>
    private void UpdateLoginCondition()
	{
        bool cond = !string.IsNullOrEmpty(m_Login) && !string.IsNullOrEmpty(m_Password) && Utility.IsEmailAddressValid(m_Login);

        if(IsNotNULL(m_LoginPoker))
        {
	        m_LoginPoker.Condition = cond;
	        m_LoginPoker.Color = cond ? Color.white : new Color(1f, 1f, 1f, 0.7f);
        }
	}

    #endregion
}
