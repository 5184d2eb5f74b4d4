/*
 * Represents a host-type poker seat at an event-based table. Initialize must run first and
 * succeed: it binds the player to its info and table, resets per-hand values, registers with the
 * table's players animator and creates a chat bubble view. Unitialize reverses the registration
 * and removes that view.
 */
using UnityEngine;

public class PlayerHostPoker : PlayerPoker
{
    private PokerPlayerInfo m_Info;
    private PokerEventBased m_Poker;
    private GUIPlayerChatView m_ChatView;
    public int m_PlaceIndex;

    public PlayerHostPoker()
    {
    }

    public override GUIChatView ChatView
    {
        get
        {
            return m_ChatView;
        }
    }

    public override PlayerType Type
    {
        get
        {
            return PlayerType.Host;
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

    /// <summary>
    /// The setter logs the old and new seat number before storing it, which leaves a trace of every
    /// seat move.
    /// </summary>
    public override int PlaceIndex
    {
        get
        {
            return m_PlaceIndex;
        }
        set
        {
            Print.Log("PlayerHostPoker place from " + m_PlaceIndex + " to " + value);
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

    public override void Initialize(Table _Table, PlayerInfo _Info, bool _Created)
    {
        // On a wrong info or table type the method logs and returns early, leaving m_Poker and
        // m_ChatView unset. Unitialize uses both, so it should only follow an Initialize that got
        // past these checks.
        if (!(_Info is PokerPlayerInfo))
        {
            Print.LogError("PlayerHostPoker was expecting _Info as PokerPlayerInfo!");
            return;
        }
        m_Info = (PokerPlayerInfo)_Info;

        if (!(_Table is PokerEventBased))
        {
            Print.LogError("PlayerHostPoker was expecting _Table as PokerEventBased!");
            return;
        }
        m_Poker = (PokerEventBased)_Table;

        Leave = false;
        PlaceIndex = m_Info.Place;
        Gift = _Info.Gift;
        DisplayWin = false;
        Stake = 0;
        IsDealer = false;
        State = string.Empty;
        // Money starts from the info's DAmount.
        Money = m_Info.DAmount;

        m_Poker.PlayersAnimator.RegisterPlayer(this, _Created);

        m_ChatView = GUIPlayerChatView.Instantiate(m_Poker.UIRootForPlayerChat, m_Poker, this, GUIPlayerChatView.PlayerChatViewOrientation.ArrowOnTop);
    }

    public override void Unitialize()
    {
        Leave = true;
        m_Poker.PlayersAnimator.UnregisterPlayer(this);

        m_ChatView.Remove();
    }
}
