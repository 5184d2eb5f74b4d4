// The game's poker table as OBSERVE finds it: seats, players, board, pot and whose turn it is.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

using NetUtils = Network.NetUtils;

public class PokerTableState
{
    // _Node is the reply's P: STATE @PLACES(5 or 9) @DEALER @CURRENT(seat to act, -1 none) @TIME(seconds to act)
    // @POT @GAME_IN_PROGRESS, STATE/CARDS/CARD (board), STATE/PLAYERS/PLAYER (seated players).
    public PokerTableState(XElement _Node, ulong _DeskID)
    {
        XElement t_State = (_Node != null) ? _Node.SelectSingleElement("STATE") : null;
        if (t_State == null)
            throw new Exception("Error in XML-response format: Node STATE not found");

        DeskID = _DeskID;
        int t_Places = t_State.GetIntAttr("PLACES");
        SeatPlaces = Enumerable.Range(0, t_Places).ToArray();
        DealerPlace = t_State.GetIntAttr("DEALER", -1);
        Current = t_State.GetIntAttr("CURRENT", -1);
        Time = t_State.GetFloatAttr("TIME", 0.0f);
        TableMoney = t_State.GetDoubleAttr("POT", 0.0);
        GameInProgress = t_State.GetBoolAttr("GAME_IN_PROGRESS", false);
        Cards = NetUtils.ParseAllCards(t_State.SelectElements("CARDS/CARD"));
        Players = NetUtils.ParseAllPlayers(t_State.SelectElements("PLAYERS/PLAYER"), GameID.POKER).OfType<PokerPlayerInfo>().ToList();
    }

    public ulong DeskID { get; private set; }

    // Seat numbers of the table, 0..4 or 0..8.
    public int[] SeatPlaces { get; private set; }

    public List<PokerPlayerInfo> Players { get; private set; }

    // Board cards.
    public CardInfo[] Cards { get; set; }

    // The pot.
    public double TableMoney { get; set; }

    public int DealerPlace { get; set; }

    // Seat to act.
    public int Current { get; set; }

    // Seconds the seat to act has.
    public float Time { get; set; }

    public bool GameInProgress { get; private set; }
}
