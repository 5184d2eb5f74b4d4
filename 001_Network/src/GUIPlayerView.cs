/*
 * Base for a seated player's panel. It builds a child view holding background, avatar, nick, money
 * text, profile button, winner-frame holder, friend star and gift button, and keeps it in sync on
 * Update. Update eases the shown money toward a target chosen by CurrDisplayMoneyMode, then runs
 * any forced fade, counter-scales the gift when the scale changes and advances the join or leave
 * flip on the x scale. Create centres the node on its rect and subscribes to friend list updates,
 * which DoDestroy undoes. Subclasses supply the name, avatar and money rects and the gift offset.
 * The view is built only for a valid player, and for the own account only when ShowOwnPlayer is
 * set.
 */
using UnityEngine;

public abstract class GUIPlayerView : UINode {

    public abstract Table Table { get; protected set; }

	/// <summary>
	/// True while ShowCoroutine or HideCoroutine animate the x scale; Update skips OnScaleChanged
	/// during that time.
	/// </summary>
	public bool AppearingEffectInProgress { get { return m_AppearingScale; } }

	public enum AppearanceState {
		NONE,
		JOIN,
		LEAVE,
	}

	/// <summary>
	/// Side of the square gift button; the rects offset it by 29, half of this size.
	/// </summary>
	private const float GIFT_VIEW_SIZE = 58.0f;
	/// <summary>
	/// FADE_TIME is the length of a forced fade and FLIP_TIME the length of the join and leave
	/// flips, both measured with Time.time.
	/// </summary>
	private const float FADE_TIME = 0.5f;
	private const float FLIP_TIME = 0.32f;
	
	protected UINode m_PlayerView;
	protected UIPlayerNick m_NameView;
	protected UINode m_ContentNode;
	/// <summary>
	/// Colour applied to the money text on the next UpdateMoneyView; UpdateMoneyValue resets it
	/// from the display mode each refresh.
	/// </summary>
	protected Color m_MoneyViewColor = Color.white;
	private UIText m_MoneyView;
	protected UINode m_WinnerFrame;
	private UINode m_FriendStar;
	
	protected UINode m_GiftView;
	protected UIPlayerGift m_Gift;
	
	/// <summary>
	/// Invoked once when a forced fade finishes; the next ForcedFadeOut replaces it.
	/// </summary>
	private System.Action m_ForceFadeOutFinishCallback;
	
	private bool m_Visible = true;
	/// <summary>
	/// While set, view rebuilds, money refreshes and manual fades are suspended so the timed fade
	/// runs undisturbed.
	/// </summary>
	private bool m_ForcedFading;
	private bool m_Appear;
	/// <summary>
	/// -1 means no cap; otherwise the phase of a forced fade never exceeds this value.
	/// </summary>
	private float m_ManualFadeLimit = -1.0f;
	
	private float m_StatTime;
	/// <summary>
	/// UpdateView redraws the money text only when DisplayMoneyValue differs from this last drawn
	/// value.
	/// </summary>
	private double m_PrevMoneyAmount = -1.0;
	private Vector3 m_PrevScale = Vector3.one;
	
	protected UIStyle m_BackgroundStyle;
	
	protected float m_DefaultWidth;
	protected float m_DefaultHeight;
	protected float m_DefaultAvatarOffset;   
	
	private CurrentDisplayMoneyMode m_DisplayMoneyMode;
	
	protected bool m_AppearingScale;
	private bool m_EnableGiftButton;

	private float m_AppearanceStateChangedTime;
	private AppearanceState m_AppearanceState;
	
	public enum CurrentDisplayMoneyMode {
		InGame,
		LastWin,
		TotalBet,
	}

	/// <summary>
	/// Colour of the money text in LastWin mode.
	/// </summary>
	protected Color WinColor { get { return new Color (1.0f, 0.7058824f, 0.0f); } }
	protected Color DefaultColor { get { return Color.white; } }

	public CurrentDisplayMoneyMode CurrDisplayMoneyMode { 
		get { return m_DisplayMoneyMode; } 
		set { 
			m_DisplayMoneyMode = value;
		} 
	}
	
	/// <summary>
	/// Ratio of the current width to the subclass default width; for example, 240 wide with a
	/// default of 120 gives 2.
	/// </summary>
	protected float Scale { get { return RectInLCS.width / m_DefaultWidth; } }
	
	protected float ScaledAvatarOffset { get { return Scale * m_DefaultAvatarOffset; } }
	
	public PlayerBase Player { get; private set; }
	public PlayerViewOrientation Orientation { get; protected set; }
	
	protected Rect ViewRect { 
		get { 
			return ExtensionUINode.IsNotNULL(m_PlayerView) ? m_PlayerView.RectInLCS : new Rect();
					} 
			}
	
	/// <summary>
	/// Left-oriented views put the gift at the left edge and others at ViewRect's right edge, both
	/// at GiftViewOffs vertically.
	/// </summary>
	protected Rect GiftViewRect { 
		get { 
			Rect rt = Orientation == PlayerViewOrientation.Left 
					? new Rect(-29.0f, GiftViewOffs - 29.0f, GIFT_VIEW_SIZE, GIFT_VIEW_SIZE) 
					: new Rect(ViewRect.xMax - 29.0f, GiftViewOffs - 29.0f, GIFT_VIEW_SIZE, GIFT_VIEW_SIZE);
					return rt;
					} 
			}
	
	protected abstract Rect NameRect { get; }
	
	protected abstract Rect AvatarRect { get; }
	
	protected abstract Rect MoneyRect { get; }
	
	protected abstract float GiftViewOffs { get; }

	/// <summary>
	/// Only a change triggers a refresh; UpdateView then applies the flag as the player view's
	/// active state.
	/// </summary>
	public bool Visibility { 
		set {
			if (m_Visible != value) {
				m_Visible = value;
				InvokeUpdateView();
			}
		} 
	}

	protected double DisplayMoneyValue { get; set; }
	protected double DynamicMoneyValue { get; set; }

	public bool Winner { get; set; }
	
	public UINode GiftView { get { return m_GiftView; } }
	
	public float FadePhase { get; set; }
	
	public bool ShowOwnPlayer { get; protected set; }

    /// <summary>
    /// Creation and refresh return early unless a player is set and has not left.
    /// </summary>
    public bool IsValid {
		get {
				return Player != null && !Player.Leave;
			}
	}
	
	protected virtual void Update () {
		InvokeUpdateView();
		UpdateForcedFade();
		
		// Scale changes made by the flip animation are ignored, so the gift is not counter-scaled
		// mid-flip.
		if (m_PrevScale != transform.localScale && !m_AppearingScale) {
			OnScaleChanged();
		}
		
		UpdateAppearanceState();
	}
	
	/// <summary>
	/// A size change rebuilds the child view so every sub-rect is recomputed from the new
	/// RectInLCS.
	/// </summary>
	protected override void UpdateSizes (Rect _Prev, Rect _New) {
		base.UpdateSizes (_Prev, _New);
		if (ExtensionUINode.IsNotNULL(m_PlayerView)) {
			RecreateView();
		}
	}
		
	// вызывается когда деньги пристепенно увеличиваются/уменьшаются
	public void SetDisplayMoneyStartPoint(double _Value) {
		m_PrevMoneyAmount = DisplayMoneyValue;
	}

	/// <summary>
	/// Ignored during a forced fade; the clamped phase also caps later forced fades through
	/// m_ManualFadeLimit.
	/// </summary>
	public void ManualFade (float _Phase) {
		if (IsValid && !m_ForcedFading) {
			m_ManualFadeLimit = Mathf.Clamp01(_Phase);
			Fade(_Phase);
		}
	}

	public void EndWinnerEffectWithFade() {
		Table.WinnerFrame.EndAnimationWithFade();
	}

	/// <summary>
	/// Winner stays true until the frame's end callback clears it; CheckRemoveWinnerFrame relies on
	/// this flag.
	/// </summary>
	public virtual void EnableWinnerEffect (string _Text = null, float _ShowTime = -1.0f) {
		Winner = true;
		Table.WinnerFrame.StartAnimation (
			this, m_WinnerFrame,
			() => { 
				Winner = false; 
			}, _Text, _ShowTime);
	}

	/// <summary>
	/// Starts a timed fade that UpdateForcedFade drives: with _Appear the phase goes from 0 to 1
	/// over FADE_TIME, otherwise from 1 to 0.
	/// </summary>
	public void ForcedFadeOut (bool _Appear, System.Action _OnAnimationFinished) {
		m_ForceFadeOutFinishCallback = _OnAnimationFinished;
		m_ForcedFading = true;
		m_StatTime = Time.time;
		m_Appear = _Appear;
	}

	/// <summary>
	/// The base Create runs first so RectInLCS exists. The rect is then recentred on the origin and
	/// Offset shifted by half its size. Example: 120x168 becomes (-60, -84, 120, 168) with Offset
	/// moved by (60, 84).
	/// </summary>
	protected virtual void Create (Rect _Rect, Table _Table, PlayerBase _Player, bool _ShowOwnPlayer, PlayerViewOrientation _Orientation, bool _EnableGiftButton = true) {
		Create(_Rect);
		
		m_EnableGiftButton = _EnableGiftButton;

		Table = _Table;
		Player = _Player;
		Orientation = _Orientation;
		ShowOwnPlayer = _ShowOwnPlayer;
		
		RectInLCS = new Rect(-0.5f * RectInLCS.width, -0.5f * RectInLCS.height, RectInLCS.width, RectInLCS.height);
		Offset += new Vector2(0.5f * RectInLCS.width, 0.5f * RectInLCS.height);
		
		// Touch area extends 29 units beyond each edge, the same margin by which the gift button
		// sticks out.
		TouchOffset = new RectOffs(-29.0f, 29.0f, -29.0f, 29.0f);
		
		// true requests the join flip after the view is built.
		InvokeCreateView(true);
		
		FriendManager.OnUpdateList += OnUpdateFriends;
	}
	
	/// <summary>
	/// Unsubscribing keeps FriendManager from calling back into a destroyed node; a winner frame
	/// owned by this view is ended too.
	/// </summary>
	protected override void DoDestroy () {
		FriendManager.OnUpdateList -= OnUpdateFriends;
		CheckRemoveWinnerFrame();
		base.DoDestroy ();
	}

	/// <summary>
	/// Ends the shared winner animation only when this view is the winner and the frame belongs to
	/// it, leaving another player's frame alone.
	/// </summary>
	private void CheckRemoveWinnerFrame() {
		if (Winner && ExtensionUINode.IsNotNULL(Table) && ExtensionUINode.IsNotNULL(Table.WinnerFrame) && ExtensionUINode.IsEqual(Table.WinnerFrame.Player, this)) {
			Table.WinnerFrame.EndAnimation();
		}
	}

	private void UpdateAppearanceState() {
		switch (m_AppearanceState)
		{
			case AppearanceState.JOIN:
					ShowCoroutine();
				break;
			case AppearanceState.LEAVE:
					HideCoroutine();
				break;
		}
	}

	private void UpdateForcedFade() {
		if (m_ForcedFading) {
			// Normalised elapsed time, 0 at start and 1 after FADE_TIME. Example: 0.25 s in gives
			// 0.5; fading out then gives phase 0.5, or 0.3 with a manual limit of 0.3.
			float time = Mathf.Clamp01((Time.time - m_StatTime) / FADE_TIME);
			float phase = 1.0f; 
			
			if (m_ManualFadeLimit == -1.0f) {
				phase = Mathf.Clamp01(m_Appear ? time : 1.0f - time);
			} else {
				phase = Mathf.Clamp01(m_Appear ? Mathf.Min(m_ManualFadeLimit, time) : Mathf.Min(m_ManualFadeLimit, 1.0f - time));
			}
			
			Fade(phase);
			
			// The flag is cleared first because RecreateView skips work while fading; the view is
			// then rebuilt and refreshed, and the callback fired.
			if (time >= 1.0f) {
				m_ForcedFading = false;
				RecreateView();
				UpdateView();
				if (m_ForceFadeOutFinishCallback != null) {
					m_ForceFadeOutFinishCallback();
				}
			}
		}
	}

	/// <summary>
	/// Changes only the alpha of the player view's colour and records the phase in FadePhase.
	/// </summary>
	private void Fade (float _Phase) {
		if (ExtensionUINode.IsNotNULL(m_PlayerView)) {
			m_PlayerView.Color = new Color (m_PlayerView.Color.r, m_PlayerView.Color.g, m_PlayerView.Color.b, _Phase);
		}
				
		FadePhase = _Phase;
	}

	/// <summary>
	/// Skipped during a forced fade, whose end calls it again. The winner frame is ended first
	/// because it lives inside the view being removed.
	/// </summary>
	private void RecreateView () {
		if (!m_ForcedFading) {
			CheckRemoveWinnerFrame();
			
			if (ExtensionUINode.IsNotNULL(m_PlayerView)) {
				m_PlayerView.Remove();
			}
			
			// false: a rebuild does not replay the join flip.
			InvokeCreateView(false);
		}
	}

	/// <summary>
	/// Removes any existing view, then builds a new one only for a present player who has not left,
	/// and for the own account only with ShowOwnPlayer.
	/// </summary>
	private void InvokeCreateView (bool _Animate) {
		if (!IsValid) {
			return;
		}

		if (ExtensionUINode.IsNotNULL(m_PlayerView)) {
			m_PlayerView.Remove();
		}
		
		if (Player == null || Player.Leave) {
			return;
		}
		
		if (!ShowOwnPlayer && Player.Info.IsAccount) {
			return;
		}
		
		CreateView();
		
		if (_Animate) {
			m_AppearanceState = AppearanceState.JOIN;
			m_AppearanceStateChangedTime = Time.time;
		}
	}

	/// <summary>
	/// All parts are children of m_PlayerView, so removing it drops them together; tutorial players
	/// get neither the profile button nor the gift view.
	/// </summary>
	protected virtual void CreateView () {
		m_PlayerView = UINode.Create(this, "player", RectInLCS);
		m_PlayerView.TouchOffset = new RectOffs(-29.0f, 29.0f, -29.0f, 29.0f);

		UIImage.Create(m_PlayerView, "background", ViewRect, m_BackgroundStyle);
		UIPlayerAvatar.Create(m_PlayerView, "avatar", AvatarRect, Player.Info, false); 
		m_NameView = UIPlayerNick.Create(m_PlayerView, "name", NameRect, Player.Info, UIRender.GetStyle("game_opponent_name"), false, 10);
		m_MoneyView = UIText.Create(m_PlayerView, "amount", MoneyRect, string.Empty, UIRender.GetStyle("game_opponent_amount"));
		UpdateMoneyView();
		
		m_ContentNode = UINode.Create(m_PlayerView, "content_node", ViewRect);

		if (Player.Type != PlayerType.Tutorial) {
			UIButton.Create(m_PlayerView, "show_profile", ViewRect, string.Empty, UIStyle.none, 
				() => {
					// For the own account the profile shows Account.instance.Info instead of the
					// seat's info.
					UIDialogProfile.Instantiate(Table, Player.Info.IsAccount ? Account.instance.Info : Player.Info);
				},
				null
			);
		}

		m_WinnerFrame = UINode.Create(m_PlayerView, "winnerview", ViewRect);
		
		// Star is offset by (-10, 20) from the view's corner; it ignores input, is shown only for
		// friends, and OnUpdateFriends toggles it later.
		m_FriendStar = UIImage.Create (m_PlayerView, "friendstar", 
			new Rect(
				m_PlayerView.RectInLCS.x - 10.0f, 
				m_PlayerView.RectInLCS.y + 20.0f, 
				20.0f, 20.0f), 
			AppConfig.IS_HD ? UIRender.GetStyle("game_opponent_friend_hd") : UIRender.GetStyle("game_opponent_friend"));
		m_FriendStar.IgnoreEvents = true;
		m_FriendStar.gameObject.SetActive(Player.Info.IsFriend);

		if (Player.Type != PlayerType.Tutorial) {
			m_GiftView = UINode.Create(m_PlayerView, "gift", GiftViewRect, true);

			m_Gift = UIPlayerGift.Create(
				m_GiftView, "view", new Rect(-29.0f, -29.0f, GIFT_VIEW_SIZE, GIFT_VIEW_SIZE), 
				() => {
					// Reads Player on each call, so later changes to the player's gift are picked
					// up.
					if (Player != null) { return Player.Gift; }
					return null;
				}, 
				() => { 
					Print.Log("GUIPlayerView gift delegate");
					if (ExtensionUINode.IsNotNULL(Table)) {
						Table.GiftDialogForPlayer(Player);
					} else {
						Print.LogError("The Table is null!");
					}
				}, 
				Orientation == PlayerViewOrientation.Right, m_EnableGiftButton
			);
		}
		FadePhase = 1.0f;

		InvokeUpdateView();
	}

	/// <summary>
	/// Skips the refresh while a forced fade runs and for invalid players, players who left or a
	/// hidden own account, the same checks as InvokeCreateView.
	/// </summary>
	private void InvokeUpdateView () {
		if (!m_ForcedFading) {
			if (!IsValid) {
				return;
			}

			if (Player == null || Player.Leave) {
				return;
			}
			
			if (!ShowOwnPlayer && Player.Info.IsAccount) {
				return;
			}
			
			UpdateMoneyValue();
			UpdateView();
		}
	}

	/// <summary>
	/// Moves DisplayMoneyValue toward the target by ten times the remaining gap per second and
	/// snaps once within 5. A frame of 0.1 s or longer closes the whole gap at once. Example:
	/// target 1000, shown 0 and deltaTime 0.02 add 200; the next frame adds 160.
	/// </summary>
	protected virtual void UpdateMoneyValue() {
		double targetValue = GetDisplayMoneyTargetValue();
		m_MoneyViewColor = GetDisplayMoneyColor();
		
		double diff = targetValue - DisplayMoneyValue;
		
		if (System.Math.Abs(diff) > 5.0) {
			if (10f * Time.deltaTime < 1f) {
				diff = ((long)diff * 10L) * (double)Time.deltaTime;
			}
			DisplayMoneyValue += diff;
		} else {
			DisplayMoneyValue = targetValue;
		}
	}

	/// <summary>
	/// Redraws the money text only when the value changed since the last draw, then applies
	/// m_Visible to the view.
	/// </summary>
	protected virtual void UpdateView () {
		if (m_PrevMoneyAmount != DisplayMoneyValue) {
			UpdateMoneyView();
		}
		
		if (ExtensionUINode.IsNotNULL(m_PlayerView)) {
			m_PlayerView.gameObject.SetActive(m_Visible);
		}
	}

    private void UpdateMoneyView() {
        if (ExtensionUINode.IsNotNULL(m_MoneyView))
        {
            m_PrevMoneyAmount = DisplayMoneyValue;
            m_MoneyView.Color = m_MoneyViewColor;
            // Currency format from Utility.CurrencyFormatInfo.
            m_MoneyView.Text = DisplayMoneyValue.ToString("C", Utility.CurrencyFormatInfo);
        }
	}

	/// <summary>
	/// Counter-scales the gift so it keeps its size while the panel is scaled; subclasses add their
	/// own nodes.
	/// </summary>
	protected virtual void OnScaleChanged() {
		UnscaleNode(m_GiftView);		
	}
	
	/// <summary>
	/// Inverts each axis of this node's local scale, mapping a zero axis to 1 to avoid dividing by
	/// zero. Example: scale 0.8 gives 1.25.
	/// </summary>
	protected void UnscaleNode(UINode _Node) {
		Vector3 unscale = new Vector3(
			GetUnscaledFactor(transform.localScale.x), 
			GetUnscaledFactor(transform.localScale.y), 
			GetUnscaledFactor(transform.localScale.z));
		
		if (ExtensionUINode.IsNotNULL(_Node)) {
			_Node.transform.localScale = unscale;
		}
	}
		
	private float GetUnscaledFactor(float _Crd) {
		return Mathf.Approximately (0.0f, _Crd) ? 1.0f : 1.0f / _Crd;
	}
	
	/// <summary>
	/// Hook for subclasses; HideCoroutine calls it on every frame of the leave flip.
	/// </summary>
	public virtual void HideContent() {
		
	}
	
	public virtual void ShowContent() {
		
	}
	
	/// <summary>
	/// Immediate removal goes straight to the base; otherwise the leave flip starts, and
	/// HideCoroutine removes the node when it ends.
	/// </summary>
	public void Remove(bool _Immediate = false) {
		if (_Immediate) {
			base.Remove(-1.0f);
		} else {
			m_AppearanceState = AppearanceState.LEAVE;
			m_AppearanceStateChangedTime = Time.time;
		}
	}

    /// <summary>
    /// Join flip eases the x scale from 0.01 to 1 over FLIP_TIME, then sets exactly 1 and returns
    /// to NONE.
    /// </summary>
    private void ShowCoroutine()
    {
        if (ExtensionUINode.IsNULL(this))
        {
            return;
        }

        float dt = Time.time - m_AppearanceStateChangedTime;

        if (dt < FLIP_TIME)
        {
            m_AppearingScale = true;
            Vector3 ls = transform.localScale;
            ls.x = Utility.EaseOutQuadFunc(0.01f, 1.0f, dt / FLIP_TIME);
            transform.localScale = ls;
        }
        else
        {
            Vector3 ls = transform.localScale;
            ls.x = 1.0f;
            transform.localScale = ls;
            m_AppearingScale = false;
            m_AppearanceState = AppearanceState.NONE;
        }
    }

    /// <summary>
    /// Leave flip eases the x scale from 1 to 0, hiding content each frame, then removes the node
    /// immediately.
    /// </summary>
    private void HideCoroutine()
    {
        if (ExtensionUINode.IsNULL(this))
        {
            return;
        }

        m_AppearingScale = true;
        HideContent();

        float dt = Time.time - m_AppearanceStateChangedTime;

        if (dt < FLIP_TIME)
        {
            Vector3 ls = transform.localScale;
            ls.x = Utility.EaseOutQuadFunc(1.0f, 0.0f, dt / FLIP_TIME);
            transform.localScale = ls;
        }
        else
        {
            Remove(true);
            m_AppearingScale = false;
            m_AppearanceState = AppearanceState.NONE;
        }
    }

    /// <summary>
    /// InGame shows money minus DynamicMoneyValue, LastWin the last win, and TotalBet the plain
    /// money; without a player, or after the player leaves, it yields 0.
    /// </summary>
    protected virtual double GetDisplayMoneyTargetValue()
    {
        if (Player != null && !Player.Leave) {
			switch (CurrDisplayMoneyMode) {
				case CurrentDisplayMoneyMode.InGame:
						return Player.Money - DynamicMoneyValue;
				case CurrentDisplayMoneyMode.LastWin:
						return Player.LastWin;
			}
			return Player.Money;
		}
			
		return 0;
	}

	/// <summary>
	/// Only LastWin uses WinColor; every other case is white.
	/// </summary>
	protected virtual Color GetDisplayMoneyColor()
    {
        if (Player != null && !Player.Leave) {
			switch (CurrDisplayMoneyMode) {
				case CurrentDisplayMoneyMode.InGame:
						return DefaultColor;
				case CurrentDisplayMoneyMode.LastWin:
						return WinColor;
			}
			return DefaultColor;
		}
		
		return DefaultColor;
	}

	/// <summary>
	/// FriendManager calls this when the friend list changes; it refreshes the star for the current
	/// player.
	/// </summary>
	private void OnUpdateFriends() {
		if (ExtensionUINode.IsNotNULL(m_FriendStar)) {
			m_FriendStar.gameObject.SetActive (Player.Info.IsFriend);
		}
	}
}
