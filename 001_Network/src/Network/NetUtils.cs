/*
 * Static helpers that turn elements of the server's XML replies into model objects and arrays.
 * Most list parsers run every element through a per-item parser and materialize the result with
 * ToArray, so the caller gets a fixed snapshot rather than a lazy query. The player and table
 * lists drop null results; the card, hand, achievement, quest and tournament lists keep whatever
 * the per-item parser returns. Some single-item parsers throw on a missing node while others hand
 * it straight to the model's own Parse. The only shared state is the read-only epoch constant used
 * for timestamps.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Network
{
    // Parsers of the server's XML shared by the packets and the push handlers (the push events are in NetUtils.Events.cs).
    public static partial class NetUtils
    {
        /// <summary>
        /// Marked as UTC, so that ToLocalTime in ParseDate shifts the result from UTC into the
        /// device's zone.
        /// </summary>
        private static readonly DateTime UNIX_EPOCH = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        // Unparsable players (null) are skipped; never null.
        public static PlayerInfo[] ParseAllPlayers(IEnumerable<XElement> _Players, GameID _GameID)
        {
            // PlayerInfo.Parse returns null only for a null element, so the filter removes null
            // entries in the input sequence. An empty input gives an empty array.
            return _Players.Select(_Player => PlayerInfo.Parse(_Player, _GameID)).Where(_Player => _Player != null).ToArray();
        }

        // Unparsable tables (null) are skipped; never null.
        public static TableInfo[] ParseAllTables(IEnumerable<XElement> _Tables, GameID _GameID)
        {
            return _Tables.Select(_Table => TableInfo.Parse(_Table, _GameID)).Where(_Table => _Table != null).ToArray();
        }

        public static CardInfo[] ParseAllCards(IEnumerable<XElement> _Cards)
        {
            // No null filter here: each element's result from CardInfo.Parse goes into the array
            // as is.
            return _Cards.Select(_Card => CardInfo.Parse(_Card)).ToArray();
        }

        public static BlackjackHandInfo[] ParseHands(IEnumerable<XElement> _Hands)
        {
            return _Hands.Select(_Hand => new BlackjackHandInfo(_Hand)).ToArray();
        }

        // HAND @STATE: a BlackjackHandState name; absent = PLAYING, no hand = NONE.
        public static BlackjackHandState ParseHandState(XElement _Hand)
        {
            // A missing hand element maps to NONE, which is kept apart from a present hand with no
            // state.
            if (_Hand == null)
                return BlackjackHandState.NONE;

            BlackjackHandState state;
            // Case is ignored, so "busted" and "BUSTED" parse alike. An empty or unmatched STATE
            // fails TryParse and falls through to PLAYING. Enum.TryParse also accepts a numeric
            // string such as "2" as that underlying value.
            if (Enum.TryParse(_Hand.GetStrAttr("STATE", string.Empty), true, out state))
                return state;
            return BlackjackHandState.PLAYING;
        }

        // ACHIEVEMENT @ID @NAME @ICON @DESCR @PROGRESS @MAX @ACHIEVED @GAME_ID
        public static Achievement ParseAchievement(XElement _Node)
        {
            // Unlike the null-tolerant parsers above, a missing ACHIEVEMENT node is treated as a
            // malformed reply and throws.
            if (_Node == null)
                throw new Exception("Error in XML-response format: Node ACHIEVEMENT not found");

            return new Achievement
            {
                ID = _Node.GetULongAttr("ID"),
                DefName = _Node.GetStrAttr("NAME", string.Empty),
                Icon = _Node.GetULongAttr("ICON", 0),
                DefDescr = _Node.GetStrAttr("DESCR", string.Empty),
                Progress = _Node.GetIntAttr("PROGRESS", 0),
                DesiredProgress = _Node.GetIntAttr("MAX", 0),
                Achieved = _Node.GetBoolAttr("ACHIEVED", false),
                GameID = (GameID)_Node.GetIntAttr("GAME_ID", (int)GameID.POKER)
            };
        }

        public static Achievement[] ParseAllAchives(IEnumerable<XElement> _Nodes)
        {
            return _Nodes.Select(ParseAchievement).ToArray();
        }

        public static QuestInfo ParseQuest(XElement _Node)
        {
            return QuestInfo.Parse(_Node);
        }

        public static QuestInfo[] ParseAllQuests(IEnumerable<XElement> _Nodes)
        {
            return _Nodes.Select(QuestInfo.Parse).ToArray();
        }

        // GIFT @TYPEID @DAILY_BONUS
        public static Property ParseGift(XElement _Node)
        {
            // As with ACHIEVEMENT, a missing GIFT node throws instead of returning null.
            if (_Node == null)
                throw new Exception("Error in XML-response format: Node GIFT not found");

            return new Property
            {
                TypeID = _Node.GetStrAttr("TYPEID"),
                IsDailyBonus = _Node.GetBoolAttr("DAILY_BONUS", false)
            };
        }

        public static LotteryDesc ParseLottery(XElement _Node)
        {
            return LotteryDesc.Parse(_Node);
        }

        public static MessageThread ParseMessageThread(XElement _Node)
        {
            return MessageThread.Parse(_Node);
        }

        // SERVER @SERVERID @HOST @PORT
        public static ServerInfo ParseServer(XElement _Node)
        {
            // Missing attributes give empty strings and port 0, not an exception.
            return new ServerInfo
            {
                ID = _Node.GetStrAttr("SERVERID", string.Empty),
                ServerHost = _Node.GetStrAttr("HOST", string.Empty),
                ServerPort = _Node.GetIntAttr("PORT", 0)
            };
        }

        public static SitNGoTournamentDeskType[] ParseSitNGoTournaments(IEnumerable<XElement> _Nodes)
        {
            return _Nodes.Select(_Node => new SitNGoTournamentDeskType(_Node)).ToArray();
        }

        public static ShootoutTournamentDeskType[] ParseShootoutTournaments(IEnumerable<XElement> _Nodes)
        {
            return _Nodes.Select(_Node => new ShootoutTournamentDeskType(_Node)).ToArray();
        }

        // Seconds since 1970 UTC, shown in local time; a missing attribute gives now.
        private static DateTime ParseDate(XElement _Node, string _Name)
        {
            // Only a completely absent attribute falls back to the current local time; a present
            // value is always converted.
            if (_Node.Attribute(_Name) == null)
                return DateTime.Now;
            // Example: a value of 86400 gives 2 January 1970 00:00 UTC, which is then shifted into
            // local time.
            return UNIX_EPOCH.AddSeconds(_Node.GetLongAttr(_Name)).ToLocalTime();
        }
    }
}
