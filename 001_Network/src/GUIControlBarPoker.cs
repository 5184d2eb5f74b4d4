/*
 * Update polls the seat's PlayerManualPoker every frame, and SetMode switches between three
 * states: the turn buttons with the raise control from the base class, the deferred toggles, or
 * nothing. The amount to call arrives through PlayerStake events for the own seat and feeds the
 * call label, the raise range and the info bar. Every press goes through Act, which acts only in
 * Turn mode and then drops to None. Create runs Init right after creating the object; Init
 * subscribes to EventSink, and DoDestroy undoes that.
 */
using System;
using System.Linq;
using UnityEngine;

// The seated player's action bar at a poker table: on the player's turn fold, check or call and
// bet/raise (a tap raises the minimum, holding the button opens the slider); between turns the
// deferred actions (fold, check/fold, check, call any) that PlayerManualPoker runs on the next turn.
public class GUIControlBarPoker : GUIControlBarWithRaiseBase
{
    private const float BUTTON_WIDTH = 115f;
    private const float BUTTON_HEIGHT = 56f;
    private const float SPACING = 8f;
    private const float SLIDER_HEIGHT = 330f;

    private enum Mode
    {
        None,
        Turn,
        Waiting,
    }

    private PokerEventBased m_Table;
    private Mode m_Mode = Mode.None;
    private double m_ToCall;
    private UINode m_TurnNode;
    private UINode m_WaitNode;
    private UIButton m_ButtonFold;
    private UIButton m_ButtonCheck;
    private UIButton m_ButtonCall;
    private UIPokerActionInfoBar m_InfoBar;
    private UIToggle[] m_Deferred;

    private static readonly DeferredAction[] DeferredActions = { DeferredAction.Fold, DeferredAction.CheckFold, DeferredAction.Check, DeferredAction.CallAny };
    private static readonly string[] DeferredKeys = { "POKER_DEFERRED_FOLD", "POKER_DEFERRED_CHECK_FOLD", "POKER_DEFERRED_CHECK", "POKER_DEFERRED_CALL_ANY" };

    public static GUIControlBarPoker Create(PokerEventBased _Table)
    {
        GUIControlBarPoker bar = UITools.CreateObject<GUIControlBarPoker>(_Table, "ControlBar");
        bar.Init(_Table);
        return bar;
    }

    private void Init(PokerEventBased _Table)
    {
        m_Table = _Table;
        Rect table = _Table.RectInLCS;
        // Four button slots wide: 4 × 115 + 3 × 8 = 484, anchored one spacing in from the table's
        // bottom-right corner.
        float width = 4f * BUTTON_WIDTH + 3f * SPACING;
        base.Create(new Rect(table.xMax - width - SPACING, table.yMax - BUTTON_HEIGHT - SPACING, width, BUTTON_HEIGHT));

        m_TurnNode = UINode.Create(this, "turn", RectInLCS, false);
        m_ButtonFold = UIButton.Create(m_TurnNode, "button_fold", ButtonRect(1), Language.Get("POKER_PLAYER_FOLD"), UIRender.GetStyle("game_button_fold"),
            () => Act(player => player.DoFold()), UIButtonHoverModificator.AppearingEffect);
        m_ButtonCheck = UIButton.Create(m_TurnNode, "button_check", ButtonRect(2), Language.Get("POKER_PLAYER_CHECK"), UIRender.GetStyle("game_button_check"),
            () => Act(player => player.DoCheck()), UIButtonHoverModificator.AppearingEffect);
        // Check and call share slot 2. SetMode shows exactly one of them and fills in the call
        // text there.
        m_ButtonCall = UIButton.Create(m_TurnNode, "button_call", ButtonRect(2), string.Empty, UIRender.GetStyle("game_button_call"),
            () => Act(player => player.DoCall()), UIButtonHoverModificator.AppearingEffect);
        CreateScreenButtons();

        m_WaitNode = UINode.Create(this, "deferred", RectInLCS, false);
        m_Deferred = new UIToggle[DeferredActions.Length];
        for (int i = 0; i < DeferredActions.Length; i++)
        {
            DeferredAction action = DeferredActions[i];
            // Toggle i sits in slot i and maps to DeferredActions[i] and DeferredKeys[i], so both
            // arrays must keep the same length and order. The loop copies the action into a local
            // so that each lambda keeps its own value. Switching a toggle off sets the deferred
            // action back to None.
            m_Deferred[i] = UIToggle.Create(m_WaitNode, "deferred_" + action.ToString().ToLowerInvariant(), ButtonRect(i), false, Language.Get(DeferredKeys[i]),
                UIRender.GetStyle("game_button_deferred"), _On => SetDeferred(_On ? action : DeferredAction.None));
        }

        EventSink.PlayerStake += EventSink_PlayerStake;
        // Everything starts hidden until Update picks a mode.
        SetMode(Mode.None);
    }

    protected override void DoDestroy()
    {
        EventSink.PlayerStake -= EventSink_PlayerStake;
        if (m_InfoBar.IsNotNULL())
            m_InfoBar.Remove();
        base.DoDestroy();
    }

    private Rect ButtonRect(int _Index)
    {
        // Slot 0 starts at the bar's left edge; slot 3, the raise button, starts 3 × 123 = 369
        // units to the right.
        return new Rect(RectInLCS.x + _Index * (BUTTON_WIDTH + SPACING), RectInLCS.y, BUTTON_WIDTH, BUTTON_HEIGHT);
    }

    private PlayerManualPoker Player
    {
        // The first PlayerManualPoker at the table, or null when there is none or the table is
        // gone; it is looked up again on every access.
        get { return m_Table.IsNotNULL() ? m_Table.PokerPlayers.OfType<PlayerManualPoker>().FirstOrDefault() : null; }
    }

    // The seat's stake in this betting round and the highest one (what "raise to" amounts are counted from).
    private double MyStake { get { return Player != null ? Player.Stake : 0.0; } }
    /// <summary>
    /// For example, a stake of 20 with 30 still to call gives a current bet of 50.
    /// </summary>
    private double CurrentBet { get { return MyStake + m_ToCall; } }
    private double BigBlind
    {
        get
        {
            PokerTableInfo info = m_Table.Session != null ? m_Table.Session.Table as PokerTableInfo : null;
            // Falls back to 1 when the table info is missing or has no positive big blind, so Min
            // always adds a positive step.
            return info != null && info.BigBlind > 0 ? info.BigBlind : 1.0;
        }
    }

    private void EventSink_PlayerStake(PlayerStakeEventArgs _Args)
    {
        PlayerManualPoker player = Player;
        // Only status-1 events that CheckEvent accepts for this table and that concern the own
        // seat are used; their LastBet is stored as the amount to call.
        if (_Args.Status == 1 && m_Table.CheckEvent(_Args) && player != null && _Args.Who == player.PlaceIndex)
            m_ToCall = _Args.LastBet;
    }

    // The bar follows the seat: its turn shows the actions, a live hand between turns the deferred ones.
    private void Update()
    {
        PlayerManualPoker player = Player;
        Mode mode = Mode.None;
        // A spectator never gets either set of buttons.
        if (player != null && !m_Table.Session.Spectate)
        {
            // Turn needs both the DoingStake phase and the table state pointing at this seat.
            if (player.Phase == PokerPlayerPhase.DoingStake && m_Table.State != null && m_Table.State.Current == player.PlaceIndex)
                mode = Mode.Turn;
            else if (player.Phase == PokerPlayerPhase.StandBy && !m_Table.GameEndedPhase)
                mode = Mode.Waiting;
        }
        // SetMode runs only when the mode changes, because it rebuilds the info bar. While in
        // Waiting, the toggles are resynced every frame so that they follow deferred actions
        // changed outside the bar.
        if (mode != m_Mode)
            SetMode(mode);
        else if (mode == Mode.Waiting)
            ShowDeferred(player.DeferredAction);
    }

    private void SetMode(Mode _Mode)
    {
        m_Mode = _Mode;
        m_TurnNode.gameObject.SetActive(_Mode == Mode.Turn);
        RaiseMovingNode.gameObject.SetActive(_Mode == Mode.Turn);
        m_WaitNode.gameObject.SetActive(_Mode == Mode.Waiting);
        // Leaving Turn disables the raise control; entering Turn enables it again below.
        if (_Mode != Mode.Turn)
            DisableRaiseControl = true;
        // The info bar is recreated each time Turn is entered and removed in every other mode.
        if (m_InfoBar.IsNotNULL())
            m_InfoBar.Remove();

        if (_Mode == Mode.Turn)
        {
            DisableRaiseControl = false;
            PlayerManualPoker player = Player;
            // Check is offered only when the player's StakeConfig allows it; otherwise the call
            // button is shown.
            bool check = player.StakeConfig != null && player.StakeConfig.Check;
            // The call is capped by the money left: with 80 to call and 50 in hand, the label
            // shows 50.
            double call = Math.Min(m_ToCall, player.Money);
            m_ButtonCheck.gameObject.SetActive(check);
            m_ButtonCall.gameObject.SetActive(!check);
            m_ButtonCall.Text = Utility.StringFormat(Language.Get("POKER_CALL"), Utility.ToDisplayCurrencyString(call));
            // The label says bet when the current bet is 0 and raise otherwise.
            ButtonRaise.Text = Language.Get(CurrentBet > 0 ? "POKER_PLAYER_RAISE" : "POKER_PLAYER_BET");
            ButtonRaise.gameObject.SetActive(RaiseButtonIsActive());
            // The info bar gets the minimum raise only when raising is possible, otherwise 0.
            m_InfoBar = UIPokerActionInfoBar.Instantiate(m_Table, check, (ulong)call, RaiseButtonIsActive() ? (ulong)Min : 0UL);
        }
        else if (_Mode == Mode.Waiting)
            ShowDeferred(Player.DeferredAction);
    }

    private void ShowDeferred(DeferredAction _Action)
    {
        for (int i = 0; i < m_Deferred.Length; i++)
        {
            // Only toggles whose state differs are written, and each ends up on exactly when its
            // action matches.
            if (m_Deferred[i].Toggled != (DeferredActions[i] == _Action))
                m_Deferred[i].Toggled = DeferredActions[i] == _Action;
        }
    }

    private void SetDeferred(DeferredAction _Action)
    {
        PlayerManualPoker player = Player;
        if (player == null)
            return;
        // Showing the new action right away switches the other toggles off, so at most one stays
        // on.
        player.SetDeferredAction(_Action);
        ShowDeferred(_Action);
    }

    private void Act(Action<PlayerManualPoker> _Action)
    {
        PlayerManualPoker player = Player;
        // Once a press has acted the mode is None, so further presses before the next turn do
        // nothing.
        if (player == null || m_Mode != Mode.Turn)
            return;
        _Action(player);
        SetMode(Mode.None);
    }

    #region GUIControlBarWithRaiseBase

    // "Raise to" amounts: at least one big blind (or the last raise the server then asks for) over the current bet, at most all in.
    protected override double Min { get { return Math.Min(CurrentBet + BigBlind, Max); } }

    /// <summary>
    /// Max is the all-in amount as a raise-to total: a stake of 20 plus 40 in money gives 60. With
    /// 30 to call and a big blind of 10, Min is min(20 + 30 + 10, 60) = 60.
    /// </summary>
    protected override double Max { get { return MyStake + (Player != null ? Player.Money : 0.0); } }

    public override Rect RaiseControlRect
    {
        // The slider stands above the raise button, 40 units wider on each side, with one spacing
        // as the gap.
        get { Rect button = RaiseRect; return new Rect(button.x - 40f, button.y - SLIDER_HEIGHT - SPACING, button.width + 80f, SLIDER_HEIGHT); }
    }

    public override UINode RaiseButtonNode { get { return m_TurnNode; } }

    /// <summary>
    /// Raise takes slot 3, the last one.
    /// </summary>
    protected override Rect RaiseRect { get { return ButtonRect(3); } }

    protected override UIButton CreateCustomRaiseButton(Rect _ButtonRect, UINode _Node)
    {
        UIButton button = UIButton.Create(_Node, "button_raise", _ButtonRect, Language.Get("POKER_PLAYER_RAISE"), UIRender.GetStyle("game_button_raise"), null, UIButtonHoverModificator.AppearingEffect);
        // The bar takes the touches of the raise button itself (tap, hold and slide onto the slider).
        button.IgnoreEvents = true;
        return button;
    }

    protected override void RaiseOrBet(double _Amount)
    {
        base.RaiseOrBet(_Amount);
        // Bet or raise is decided from the current bet before acting. The amount is rounded to a
        // whole number before it is passed to DoBet or DoRaise.
        bool bet = CurrentBet <= 0;
        ulong amount = (ulong)Math.Round(_Amount);
        Act(player =>
        {
            if (bet)
                player.DoBet(amount);
            else
                player.DoRaise(amount);
        });
    }

    protected override bool RaiseButtonIsActive()
    {
        PlayerManualPoker player = Player;
        // Raising needs money beyond the call. With money equal to or below m_ToCall, only the
        // call is left.
        return m_Mode == Mode.Turn && player != null && player.Money > m_ToCall;
    }

    // The raise tutorial takes time from the turn: ask the server for more.
    protected override void TimeoutForTutorial()
    {
        GameClient.instance.Send(new Network.Packets.NeedTimeout(m_Table.Session.Table.ID));
    }

    #endregion
}
