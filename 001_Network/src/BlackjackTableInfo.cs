/*
 * Reads a blackjack TABLE XML element into table data. This covers the id, category, number of
 * places, players, deal id, buy-in, the dealer's cards and hand state, and the current round. A
 * round's COUNTDOWN is turned into an absolute fire time when parsing. Countdown then works out
 * the seconds left from that time whenever it is read. The category is looked up in the account's
 * cached blackjack categories, and that lookup also supplies the buy-in and the bets label.
 */
using System;
using System.Xml.Linq;
using UnityEngine;

using NetUtils = Network.NetUtils;

public class BlackjackTableInfo : TableInfo
{
    public int CategoryID;

    public RoundType Round = RoundType.None;
    public long DealID;
    public float Timeout;
    public BlackjackHandState DealerHandState = BlackjackHandState.PLAYING;

    private DateTime FireTime;
    public CardInfo[] DealerCards;

    public enum RoundType
    {
        None = 0,
        Bets,
        Deal,
        Insurance,
        Decisions,
        CheckInsurance,
        Result,
    };


    public BlackjackTableInfo()
    {
    }

    public BlackjackTableInfo(XElement _Node)
    {
        // A missing TABLE node throws before any field is set.
        if(_Node == null)
            throw new Exception("Error in XML-response format: Node TABLE not found");

        GameID = global::GameID.BLACKJACK;
        ID = _Node.GetULongAttr("ID");
        CategoryID = _Node.GetIntAttr("CATEGORY");
        // Buyin is read through the Category property, so CategoryID has to be assigned first, on
        // the line above.
        Buyin = Category.Buyin;
        Places = _Node.GetIntAttr("PLACES");
        Players = NetUtils.ParseAllPlayers(_Node.SelectElements("PLAYERS/PLAYER"), global::GameID.BLACKJACK);
        DealID = _Node.GetLongAttr("DEAL_ID");
        YourBuyIn = _Node.GetDoubleAttr("YOUR_BUYIN");

        DealerCards = NetUtils.ParseAllCards(_Node.SelectElements("DEALER/HAND/CARDS/CARD"));
        DealerHandState = NetUtils.ParseHandState(_Node.SelectSingleElement("DEALER/HAND"));

        XElement round = _Node.SelectSingleElement("ROUND");
        if(round != null)
        {
            Round = ParseRoundType(round.GetStrAttr("TYPE"));
            // TIMEOUT arrives in milliseconds; for example, 15000 becomes 15 seconds.
            Timeout = round.GetIntAttr("TIMEOUT") / 1000f;
            // Storing an absolute time lets Countdown shrink as time passes. For example, a
            // COUNTDOWN of 5000 fires 5 seconds after this element was parsed.
            FireTime = DateTime.Now.AddSeconds(round.GetIntAttr("COUNTDOWN") / 1000f);
        }
    }

    public float Countdown
    {
        get
        {
            // Clamped so the value never goes below 0 once the fire time has passed.
            return Mathf.Max(0.0f, (float)(FireTime - DateTime.Now).TotalSeconds);
        }
    }

    /// <summary>
    /// Returns the cached category when the account has one for CategoryID. Otherwise it builds a
    /// new category from the id alone on every call.
    /// </summary>
    public BlackjackCategory Category
    {
        get
        {
            if(Account.instance.BlackjackCategories != null &&
                Account.instance.BlackjackCategories.Contains(CategoryID))
            {
                return (BlackjackCategory)Account.instance.BlackjackCategories[CategoryID];
            }
            else
            {
                return new BlackjackCategory(CategoryID);
            }
        }
    }

    public override string BlindsToString()
    {
        return Category.BetsString();
    }

    static private RoundType ParseRoundType(string _RoundType)
    {
        // Matching ignores case, and any string not listed here gives None.
        switch(_RoundType.ToLowerInvariant())
        {
        case "bets":
            return RoundType.Bets;
        case "deal":
            return RoundType.Deal;
        case "insurance":
            return RoundType.Insurance;
        case "decisions":
            return RoundType.Decisions;
        case "check_insurance":
            return RoundType.CheckInsurance;
        default:
            return RoundType.None;
        }
    }
}
