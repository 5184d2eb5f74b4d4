/// <summary>
/// Poker seat for tutorial play with no table link, chat view or event handling. Initialize casts
/// the info to PokerPlayerInfo, which throws InvalidCastException for other types. It then copies
/// seat, gift and money from the info and resets stake, dealer flag, state and DisplayWin, ignoring
/// _Table and _Created. Because nothing is registered, Unitialize only sets Leave.
/// </summary>
public class PlayerTutorialPoker : PlayerPoker
{
    private PokerPlayerInfo m_Info;

    public PlayerTutorialPoker()
    { }

    public override GUIChatView ChatView
    {
        get { return null; }
    }

    public override PlayerType Type
    {
        get { return PlayerType.Tutorial; }
    }

    public override PlayerInfo Info
    {
        get { return m_Info; }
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
        get;
        set;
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
        m_Info = (PokerPlayerInfo)_Info;

        Leave = false;
        PlaceIndex = m_Info.Place;
        Gift = _Info.Gift;
        DisplayWin = false;
        Stake = 0;
        IsDealer = false;
        State = string.Empty;
        Money = m_Info.DAmount;
    }
    public override void Unitialize()
    {
        Leave = true;
    }
}
