using System;
using System.Xml.Linq;

// Base of the seat actions (blinds, ante, stake, call, raise, bet, check, fold) read from R/P/C/M.
// PLACE is required; the other attributes are sent only by the actions that have them.
public abstract class CommonActionEventArgs : PokerEventArgs {
    public CommonActionEventArgs(XContainer _Node) : base(_Node) {
        XElement common = _Node.SelectSingleElement(COMMON);
        Who = common.GetIntAttr("PLACE");
        Nick = common.GetStrAttr("NICK", string.Empty);
        LastBet = common.GetDoubleAttr("BET", 0.0);
        TotalBetAmount = common.GetDoubleAttr("T_S_AMOUNT", 0.0);
        MoneyLeft = common.GetDoubleAttr("D_AMOUNT", 0.0);
        Status = common.GetIntAttr("STATUS", 0);
        Time = common.GetFloatAttr("TIME", 0f);
    }

    public CommonActionEventArgs(CommonActionEventArgs _Original) : base(_Original) {
        Who = _Original.Who;
        Nick = _Original.Nick;
        LastBet = _Original.LastBet;
        TotalBetAmount = _Original.TotalBetAmount;
        MoneyLeft = _Original.MoneyLeft;
        Status = _Original.Status;
        Time = _Original.Time;
    }

    // Seat (place index) of the acting player
    public int Who { get; private set; }

    public string Nick { get; private set; }

    // The amount of this action
    public double LastBet { get; private set; }

    // All the player has put in during this betting round
    public double TotalBetAmount { get; private set; }

    // Money left in front of the player
    public double MoneyLeft { get; private set; }

    // 1 = the action starts (the turn timer runs), 2 = the action is done
    public int Status { get; private set; }

    // Seconds the player has for the action (with status 1)
    public float Time { get; private set; }
}
