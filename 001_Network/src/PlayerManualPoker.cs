/*
 * Drives the local user's own seat at an event-based poker table. Initialize binds the seat,
 * registers it with the animator, creates its chat view and subscribes to the private ante, blind,
 * cards and stake events; Unitialize undoes all of this. Private events make the client post antes
 * and blinds automatically, store dealt cards and open the user's turn. Each Do method stops any
 * pending vibration, sends a packet and moves Phase, whose setter raises the phase-changed event.
 * A DeferredAction chosen in advance is carried out and cleared when the next turn arrives.
 */
using Network.Packets;
using System.Collections;
using UnityEngine;

public class PlayerManualPoker : PlayerPoker
{
    private PokerPlayerInfo m_Info;
    private PokerEventBased m_Poker;
    private GUIPlayerChatView m_ChatView;
    private PokerPlayerPhase m_Phase;
    public int m_PlaceIndex;

    public PlayerManualPoker()
    { }

    public override GUIChatView ChatView
    {
        get
        {
            return m_ChatView;
        }
    }

    /// <summary>
    /// Only a real change is logged and announced through EventSink, with the old phase, the new
    /// phase and the table ID; assigning the current value does nothing.
    /// </summary>
    public PokerPlayerPhase Phase
    {
        get
        {
            return m_Phase;
        }
        set
        {
            if (m_Phase != value)
            {
                PokerPlayerPhase oldValue = m_Phase;
                m_Phase = value;
                m_Poker.Log("Phase: " + value);
                EventSink.InvokePlayerPhaseChanged(new PlayerPhaseChangedEventArgs(oldValue, m_Phase, m_Poker.Session.Table.ID, m_Poker.Replay));
            }
        }
    }

    /// <summary>
    /// Action the user picked before their turn. EventSink_PlayerStakePrivate performs it on the
    /// next stake request and resets it to None.
    /// </summary>
    public DeferredAction DeferredAction
    {
        get;
        private set;
    }

    /// <summary>
    /// The last stake request received; its Check flag decides whether the deferred check actions
    /// can check.
    /// </summary>
    public PlayerStakeEventArgsPrivate StakeConfig
    {
        get;
        set;
    }

    public override PlayerType Type
    {
        get
        {
            return PlayerType.Manual;
        }
    }

    public override PlayerInfo Info
    {
        get
        {
            return m_Info;
        }
    }

    public override double Money
    {
        get;
        set;
    }

    public override double LastWin
    {
        get;
        set;
    }

    public override int PlaceIndex
    {
        get { return m_PlaceIndex; }
        set
        {
            Print.Log("PlayerManualPoker place from " + m_PlaceIndex + " to " + value);
            m_PlaceIndex = value;
        }
    }

    public override bool Leave
    {
        get;
        set;
    }

    public override Property Gift
    {
        get;
        set;
    }

    public bool DisplayWin
    {
        get;
        set;
    }

    public override double Stake
    {
        get;
        set;
    }

    public override bool IsDealer
    {
        get;
        set;
    }

    public override string State
    {
        get;
        set;
    }

    public override bool Muted
    {
        get;
        set;
    }

    public CardInfo[] Cards
    {
        get;
        private set;
    }

    public override void Initialize(Table _Table, PlayerInfo _Info, bool _Created)
    {
        // Direct casts throw InvalidCastException when the table or info has the wrong type; there
        // is no logged early return here.
        m_Info = (PokerPlayerInfo)_Info;
        m_Poker = (PokerEventBased)_Table;

        Leave = false;
        PlaceIndex = m_Info.Place;
        Gift = _Info.Gift;
        DisplayWin = false;
        Stake = 0;
        IsDealer = false;
        State = string.Empty;
        Money = m_Info.DAmount;
        Phase = PokerPlayerPhase.None;
        this.DeferredAction = global::DeferredAction.None;

        m_Poker.PlayersAnimator.RegisterPlayer(this, _Created);

        m_ChatView = GUIPlayerChatView.Instantiate(m_Poker.UIRootForPlayerChat, m_Poker, this, GUIPlayerChatView.PlayerChatViewOrientation.ArrowOnTop);

        // Each of these five subscriptions must be matched by a removal in Unitialize, or the
        // handlers keep running for a seat that has left.
        EventSink.AntePrivate += new AntePrivateEventHandler(EventSink_AntePrivate);
        EventSink.SmallBlindPrivate += new SmallBlindPrivateEventHandler(EventSink_SmallBlindPrivate);
        EventSink.BigBlindPrivate += new BigBlindPrivateEventHandler(EventSink_BigBlindPrivate);
        EventSink.CardsReadyPrivate += new CardsReadyPrivateEventHandler(EventSink_CardsReadyPrivate);
        EventSink.PlayerStakePrivate += new PlayerStakePrivateEventHandler(EventSink_PlayerStakePrivate);
    }

    public override void Unitialize()
    {
        Leave = true;
        m_Poker.PlayersAnimator.UnregisterPlayer(this);

        m_ChatView.Remove();

        // Removing a newly created delegate works because delegates compare equal when their
        // target and method match.
        EventSink.AntePrivate -= new AntePrivateEventHandler(EventSink_AntePrivate);
        EventSink.SmallBlindPrivate -= new SmallBlindPrivateEventHandler(EventSink_SmallBlindPrivate);
        EventSink.BigBlindPrivate -= new BigBlindPrivateEventHandler(EventSink_BigBlindPrivate);
        EventSink.CardsReadyPrivate -= new CardsReadyPrivateEventHandler(EventSink_CardsReadyPrivate);
        EventSink.PlayerStakePrivate -= new PlayerStakePrivateEventHandler(EventSink_PlayerStakePrivate);
    }

    public void SetPhase(PokerPlayerPhase _NewPhase)
    {
        Phase = _NewPhase;
    }

    public void SetDeferredAction(DeferredAction _NewAction)
    {
        this.DeferredAction = _NewAction;
    }
    /// <summary>
    /// Seconds an unanswered turn waits before the device vibrates.
    /// </summary>
    private const float WAIT_BEFORE_VIBRATE = 5;
    /// <summary>
    /// With _SendServerState false, only local state changes and no packet is sent. A sitting-out
    /// player keeps the Sitout phase instead of becoming NotInGame.
    /// </summary>
    public void DoFold(bool _SendServerState = true)
    {
        DoStake();

        if (_SendServerState)
        {
            GameClient.instance.Send(new PokerFold(m_Poker.Session.Table.ID));
        }

        if (Phase != PokerPlayerPhase.Sitout)
        {
            Phase = PokerPlayerPhase.NotInGame;
        }
    }

    /// <summary>
    /// Same optional send as DoFold; afterwards the seat waits in StandBy.
    /// </summary>
    public void DoCheck(bool _SendServerState = true)
    {
        DoStake();

        if (_SendServerState)
        {
            GameClient.instance.Send(new PokerCheck(m_Poker.Session.Table.ID));
        }

        Phase = PokerPlayerPhase.StandBy;
    }

    public void DoCall()
    {
        DoStake();

        GameClient.instance.Send(new PokerCall(m_Poker.Session.Table.ID));

        Phase = PokerPlayerPhase.StandBy;
    }

    public void DoBet(ulong _Amount)
    {
        DoStake();
        GameClient.instance.Send(new PokerBet(m_Poker.Session.Table.ID, _Amount));

        Phase = PokerPlayerPhase.StandBy;
    }

    public void DoRaise(ulong _Amount)
    {
        DoStake();
        GameClient.instance.Send(new PokerRaise(m_Poker.Session.Table.ID, _Amount));

        Phase = PokerPlayerPhase.StandBy;
    }

    /// <summary>
    /// Once CheckEvent accepts the event, the ante is posted by sending the packet with no user
    /// input. The two blind handlers below follow the same pattern.
    /// </summary>
    private void EventSink_AntePrivate(AnteEventArgsPrivate _Args)
    {
        if (!m_Poker.CheckEvent(_Args))
        {
            return;
        }

        m_Poker.Log("ANTE_PRIVATE");

        GameClient.instance.Send(new PokerAnte(m_Poker.Session.Table.ID));
    }

    private void EventSink_SmallBlindPrivate(SmallBlindEventArgsPrivate _Args)
    {
        if (!m_Poker.CheckEvent(_Args))
        {
            return;
        }

        m_Poker.Log("SMALL_BLIND_PRIVATE");

        GameClient.instance.Send(new PokerSmallBlind(m_Poker.Session.Table.ID));
    }

    private void EventSink_BigBlindPrivate(BigBlindEventArgsPrivate _Args)
    {
        if (!m_Poker.CheckEvent(_Args))
        {
            return;
        }

        m_Poker.Log("BIG_BLIND_PRIVATE");

        GameClient.instance.Send(new PokerBigBlind(m_Poker.Session.Table.ID));
    }

    private void EventSink_CardsReadyPrivate(CardsReadyEventArgsPrivate _Args)
    {
        if (!m_Poker.CheckEvent(_Args))
        {
            return;
        }

        // The log reads Cards[0] and Cards[1], so the event must carry at least two cards.
        m_Poker.LogPokerEvent(_Args, string.Format("CARDS_READY_PRIVATE. Player cards: {0} and {1}", _Args.Cards[0], _Args.Cards[1]));

        SetCards(_Args.Cards);
    }

    /// <summary>
    /// Opens the user's turn: stores the request, switches to DoingStake, plays the looping turn
    /// sound and, if vibration is enabled, starts the delayed vibration that any Do method cancels.
    /// </summary>
    private void EventSink_PlayerStakePrivate(PlayerStakeEventArgsPrivate _Args)
    {
        if (!m_Poker.CheckEvent(_Args))
        {
            return;
        }

        m_Poker.Log("PLAYER_STAKE_PRIVATE");

        StakeConfig = _Args;

        Phase = PokerPlayerPhase.DoingStake;

        m_Poker.SoundStore.PlaySfx("PlayerTurn", loop: true);

        if (Account.instance.EnableVibration)
        {
            StartCoroutine("VibrationCoroutine");
        }
        // Example: with CheckFold and Check false, DoFold runs and sends a fold. With Check and
        // Check false, nothing is sent and the seat stays in DoingStake for manual input. The
        // deferred action is cleared in every case, so it applies to one turn only.
        if (DeferredAction != global::DeferredAction.None)
        {
            switch (DeferredAction)
            {
                case global::DeferredAction.Fold:
                    DoFold();
                    break;
                case global::DeferredAction.CheckFold:
                    if (StakeConfig.Check)
                    {
                        DoCheck();
                    }
                    else
                    {
                        DoFold();
                    }
                    break;
                case global::DeferredAction.Check:
                    if (StakeConfig.Check)
                    {
                        DoCheck();
                    }
                    break;
                case global::DeferredAction.CallAny:
                    if (StakeConfig.Check)
                    {
                        DoCheck();
                    }
                    else
                    {
                        DoCall();
                    }
                    break;
            }
            SetDeferredAction(global::DeferredAction.None);
        }
    }

    private void DoStake()
    {
        // StopCoroutine with a string stops coroutines started under that name, matching the
        // StartCoroutine call in the stake handler; if none is running, nothing happens.
        StopCoroutine("VibrationCoroutine");
    }

    IEnumerator VibrationCoroutine()
    {
        yield return new WaitForSeconds(WAIT_BEFORE_VIBRATE);
        Handheld.Vibrate();
    }

    /// <summary>
    /// Cards that arrive while Phase is None are neither stored nor dealt; they only move the seat
    /// to BeforeFirstGame. Later deals store the cards, show them on the view at PlaceIndex when
    /// one exists, and set StandBy.
    /// </summary>
    private void SetCards(CardInfo[] _Cards)
    {
        if (Phase == PokerPlayerPhase.None)
        {
            Phase = PokerPlayerPhase.BeforeFirstGame;
        }
        else
        {
            Cards = _Cards;
            GUIPlayersAnimatorPoker animator = m_Poker.PlayersAnimator;
            GUIPlayerViewPortraitPoker view = animator.GetPlayerView(PlaceIndex);
            if (view.IsNotNULL())
            {
                view.DealPlayerCards(Cards);
            }
            Phase = PokerPlayerPhase.StandBy;
        }
    }
}
