using System;
using System.Linq;
using System.Xml.Linq;

// A game table (DESK or TABLE node). XmlSerializer-friendly: EventManager keeps tables inside its
// persisted events.
public class TableInfo
{
    public GameID GameID;
    public ulong ID;
    public string ServerID;
    public Buyin Buyin;
    public int Places;
    public PlayerInfo[] Players = new PlayerInfo[0];
    // This account's last buy-in at the table, 0 = none.
    public double YourBuyIn;
    public bool IsVip;

    // A one-seat table: the account plays alone there.
    public bool IsSingle { get { return Places == 1; } }

    public TableInfo()
    {
    }

    // The attributes every game's desk shares.
    protected TableInfo(XElement _Desk, GameID _GameID)
    {
        if (_Desk == null)
            throw new Exception("Error in XML-response format: Node DESK not found");

        GameID = _GameID;
        ID = _Desk.GetULongAttr("ID");
        ServerID = _Desk.GetStrAttr("SERVERID", string.Empty);
        Places = _Desk.GetIntAttr("PLACES", 0);
        Players = _Desk.SelectElements("PLAYERS/PLAYER").Select(_Player => PlayerInfo.Parse(_Player, _GameID)).ToArray();
        YourBuyIn = _Desk.GetDoubleAttr("YOUR_BUYIN", 0);
        IsVip = _Desk.GetBoolAttr("VIP", false);
        Buyin = new Buyin(_Desk.GetDoubleAttr("MIN_BUYIN", 0), _Desk.GetDoubleAttr("MAX_BUYIN", 0));
    }

    // Null for a missing or unreadable node. POKER gives PokerTableInfo (PokerTournamentTableInfo
    // for a tournament desk, one with TN_BUYIN), BLACKJACK BlackjackTableInfo, ROULETTE a plain
    // TableInfo; INVALID takes the game from the node's GAME_ID (poker when absent).
    public static TableInfo Parse(XElement _Desk, GameID _GameID)
    {
        if (_Desk == null)
            return null;

        try
        {
            if (_GameID == GameID.INVALID)
                _GameID = (GameID)_Desk.GetIntAttr("GAME_ID", (int)GameID.POKER);

            switch (_GameID)
            {
                case GameID.POKER:
                    if (_Desk.Attribute("TN_BUYIN") != null)
                        return new PokerTournamentTableInfo(_Desk);
                    return new PokerTableInfo(_Desk);
                case GameID.BLACKJACK:
                    return new BlackjackTableInfo(_Desk);
                default:
                    return new TableInfo(_Desk, _GameID);
            }
        }
        catch (Exception e)
        {
            Print.LogException(e);
            return null;
        }
    }

    public virtual string BlindsToString()
    {
        return Buyin != null ? Buyin.ToString() : string.Empty;
    }

    public bool HasPlayer(ulong _PlayerID)
    {
        return Players != null && Players.Any(_Player => _Player != null && _Player.ID == _PlayerID);
    }
}
