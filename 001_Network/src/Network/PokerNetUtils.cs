/*
 * Turns parsed server XML into poker data and into event delivery that runs later. The two Process
 * methods read the CODE attribute of one message element and build the matching event-argument
 * object right away. They then return a closure that puts that object on EventBuffer, so parsing
 * happens at call time and queuing happens whenever the caller runs the closure. The Parse methods
 * turn lists of pot, winner and stake elements into arrays. ParsePokerWinners hands each winner's
 * COST child to ParseWinnerCost and card lists to NetUtils.ParseAllCards.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace Network
{
    public class PokerNetUtils
    {
        public PokerNetUtils()
        {
        }

        static Dictionary<string, int> card_values_conversion;

        static Dictionary<string, int> card_suits_conversion;

        /// <summary>
        /// Returns an Action that enqueues the event built from the node, or null for any code
        /// without an event type, including the codes that only log a warning. Callers must check
        /// for null before invoking. For example, CODE "8" yields a PokerStageEventArgs built with
        /// PokerStage.Turn.
        /// </summary>
        public static Action ProcessCommonPokerEvents(XContainer _Node)
        {
            XElement mainEvent = _Node.SelectSingleElement("R/P/C/M");
            // Attribute returns null when CODE is absent, so reading Value then throws a
            // NullReferenceException instead of reaching the default case.
            switch (mainEvent.Attribute("CODE").Value)
            {
                // Each case builds its args outside the lambda, so the node is parsed once, now,
                // and the closure captures only the finished object.
                case "0": { var args = new GameEndedEventArgs(_Node); return () => { EventBuffer.Enqueue(args); }; }
                case "2": { var args = new GameStartedEventArgs(_Node); return () => { EventBuffer.Enqueue(args); }; }
                case "3": { var args = new NewHandEventArgs(_Node); return () => { EventBuffer.Enqueue(args); }; }
                case "4": { var args = new SmallBlindEventArgs(_Node); return () => { EventBuffer.Enqueue(args); }; }
                case "5": { var args = new BigBlindEventArgs(_Node); return () => { EventBuffer.Enqueue(args); }; }
                case "6": { var args = new CardsReadyEventArgs(_Node); return () => { EventBuffer.Enqueue(args); }; }
                case "7": { var args = new PokerStageEventArgs(_Node, PokerStage.Flop); return () => { EventBuffer.Enqueue(args); }; }
                case "8": { var args = new PokerStageEventArgs(_Node, PokerStage.Turn); return () => { EventBuffer.Enqueue(args); }; }
                case "9": { var args = new PokerStageEventArgs(_Node, PokerStage.River); return () => { EventBuffer.Enqueue(args); }; }
                case "10": { var args = new PlayerSitOutEventArgs(_Node); return () => { EventBuffer.Enqueue(args); }; }
                case "13": { var args = new PlayerReturnedEventArgs(_Node); return () => { EventBuffer.Enqueue(args); }; }
                case "15": { var args = new PlayerStakeEventArgs(_Node); return () => { EventBuffer.Enqueue(args); }; }
                case "16": { var args = new CallEventArgs(_Node); return () => { EventBuffer.Enqueue(args); }; }
                case "17": { var args = new RaiseEventArgs(_Node); return () => { EventBuffer.Enqueue(args); }; }
                case "18": { var args = new CheckEventArgs(_Node); return () => { EventBuffer.Enqueue(args); }; }
                case "19": { var args = new BetEventArgs(_Node); return () => { EventBuffer.Enqueue(args); }; }
                case "20": { var args = new FoldEventArgs(_Node); return () => { EventBuffer.Enqueue(args); }; }
                case "30": { var args = new PlayerLeaveGameEventArgs(_Node); return () => { EventBuffer.Enqueue(args); }; }
                case "40": { var args = new AnteEventArgs(_Node); return () => { EventBuffer.Enqueue(args); }; }
                case "60": { var args = new PlayerEnterGameEventArgs(_Node); return () => { EventBuffer.Enqueue(args); }; }
                // These codes are only logged; break leads to the null return, so no event reaches
                // the buffer.
                case "70": { Print.LogWarning("GS_SUSPENDED "); break; }
                case "153": { var args = new AmountChangedEventArgs(_Node); return () => { EventBuffer.Enqueue(args); }; }
                case "160": { Print.LogWarning("GS_RESERVED"); break; }
                case "161": { Print.LogWarning("GS_RESERVATION_CANCELLED"); break; }
                case "170": { var args = new TimeOutEventArgs(_Node); return () => { EventBuffer.Enqueue(args); }; }
                case "171": { var args = new CollectPotEventArgs(_Node); return () => { EventBuffer.Enqueue(args); }; }
                default: break;
            }
            return null;
        }

        /// <summary>
        /// Same pattern as ProcessCommonPokerEvents, but for the element under R/P/P/M. Codes 4, 5,
        /// 6, 15 and 40 repeat common codes yet produce the Private variants, and 154 exists only
        /// here.
        /// </summary>
        public static Action ProcessPrivatePokerEvents(XContainer _Node)
        {
            XElement mainEvent = _Node.SelectSingleElement("R/P/P/M");
            switch (mainEvent.Attribute("CODE").Value)
            {
                case "4": { var args = new SmallBlindEventArgsPrivate(_Node); return () => { EventBuffer.Enqueue(args); }; }
                case "5": { var args = new BigBlindEventArgsPrivate(_Node); return () => { EventBuffer.Enqueue(args); }; }
                case "6": { var args = new CardsReadyEventArgsPrivate(_Node); return () => { EventBuffer.Enqueue(args); }; }
                case "15": { var args = new PlayerStakeEventArgsPrivate(_Node); return () => { EventBuffer.Enqueue(args); }; }
                case "40": { var args = new AnteEventArgsPrivate(_Node); return () => { EventBuffer.Enqueue(args); }; }
                case "154": { var args = new CardsCombinationEventArgs(_Node); return () => { EventBuffer.Enqueue(args); }; }
                default: break;
            }
            return null;
        }

        /// <summary>
        /// Builds one Pot per element in input order; an empty sequence gives an empty array.
        /// </summary>
        public static Pot[] ParsePokerPots(IEnumerable<XElement> _Pots)
        {
            List<Pot> lPots = new List<Pot>();
            foreach (XElement item in _Pots)
            {
                Pot pot = new Pot
                {
                    Amount = item.GetDoubleAttr("AMOUNT"),
                    Id = item.GetIntAttr("ID")
                };
                lPots.Add(pot);
            }
            return lPots.ToArray();
        }

        /// <summary>
        /// Builds one Winner per element in input order. AMOUNT, T_S_AMOUNT and D_AMOUNT are read
        /// as longs into MoneyWon, TotalBet and MoneyLeft, and PID is read as an unsigned long.
        /// </summary>
        public static Winner[] ParsePokerWinners(IEnumerable<XElement> _Nodes)
        {
            List<Winner> lWinners = new List<Winner>();
            foreach (XElement node in _Nodes)
            {
                Winner winner = new Winner
                {
                    Place = node.GetIntAttr("PLACE"),
                    MoneyWon = node.GetLongAttr("AMOUNT"),
                    TotalBet = node.GetLongAttr("T_S_AMOUNT"),
                    MoneyLeft = node.GetLongAttr("D_AMOUNT"),
                    Nick = node.GetStrAttr("NICK"),
                    Pid = node.GetULongAttr("PID"),
                    Cards = NetUtils.ParseAllCards(node.SelectElements("/CARDS/CARD")),
                    Cost = ParseWinnerCost(node.SelectSingleElement("/COST"))
                };
                lWinners.Add(winner);
            }
            return lWinners.ToArray();
        }

        /// <summary>
        /// Returns null for a null element, so a winner with no cost data gets a null Cost instead
        /// of an exception.
        /// </summary>
        public static Cost ParseWinnerCost(XElement _Cost)
        {
            if (_Cost == null)
            {
                return null;
            }

            // The integer COMBINATION is cast straight to CardCombination. C# enum casts do not
            // validate, so an unknown number becomes an undefined enum value rather than failing.
            return new Cost
            {
                Combination = (CardCombination)_Cost.GetIntAttr("COMBINATION"),
                HighCard = _Cost.GetIntAttr("HCARD"),
                LowCard = _Cost.GetIntAttr("LCARD"),
                Suit = _Cost.GetIntAttr("SUIT"),
                Cards = NetUtils.ParseAllCards(_Cost.SelectElements("/CARD"))
            };
        }

        /// <summary>
        /// Builds one Stake per element in input order, tying a seat Place to a pot through POTID
        /// with a double VALUE; an empty sequence gives an empty array.
        /// </summary>
        public static Stake[] ParsePokerStakes(IEnumerable<XElement> _Stakes)
        {
            List<Stake> lStakes = new List<Stake>();
            foreach (XElement item in _Stakes)
            {
                Stake stake = new Stake
                {
                    Place = item.GetIntAttr("PLACE"),
                    PotId = item.GetIntAttr("POTID"),
                    Value = item.GetDoubleAttr("VALUE")
                };
                lStakes.Add(stake);
            }
            return lStakes.ToArray();
        }
    }
}
