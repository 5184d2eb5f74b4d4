/*
 * Turns a server notification XML document into a deferred action. ParseEvent reads the NOTIFY
 * attribute of the /R/R element and picks the matching payload node under /R/P. It parses that
 * node into event arguments and returns a closure that raises the matching EventSink event only
 * when the caller runs it. Parsing and validation happen now and firing happens later, so the
 * argument objects are built before any handler sees them. A missing /R/R or NOTIFY, an unknown
 * notify type or any thrown exception all give null. Two cases and the desk case hand the work to
 * NetUtils, which supplies the action itself.
 */
using System;
using System.Xml.Linq;

namespace Network
{
    public class EventNotify : NetEvent
    {
        /// <summary>
        /// Callers must check for null before invoking the result. _Time is only forwarded to the
        /// desk handler; no other case reads it.
        /// </summary>
        public Action ParseEvent(long _Time, XContainer _Node)
        {
            try
            {
                XElement _R2 = _Node.SelectSingleElement("/R/R");
                if (_R2 != null)
                {
                    XAttribute attr = _R2.Attribute("NOTIFY");
                    if (attr != null)
                    {
                        // NOTIFY is lowercased with the invariant culture, so "Balance" and
                        // "BALANCE" both reach the "balance" case. The element paths below are
                        // still matched exactly as written.
                        switch (attr.Value.ToLowerInvariant())
                        {
                            case "balance":
                                {
                                    XElement _BALANCE = TryGetContentNode(_Node, "balance", "/R/P/BALANCE");
                        
                                    // The amount is read here, and the lambda captures the value.
                                    // An unreadable attribute throws now, inside the try, rather
                                    // than when the action runs.
                                    double CoinAmount = _BALANCE.GetDoubleAttr("AMOUNT");
                                    return () => EventSink.InvokeBalanceUpdate(new BalanceUpdateEventsArgs(CoinAmount));
                                }
                            case "profile":
                                {
                                    XElement _PLAYER = TryGetContentNode(_Node, "profile", "/R/P/PLAYER");
                        
                                    // Profile and invitation payloads are parsed for the
                                    // configured AppConfig.GAME_ID, whereas playnow always parses
                                    // its desk as GameID.POKER.
                                    PlayerInfo Player = PlayerInfo.Parse(_PLAYER, AppConfig.GAME_ID);
                        
                                    var args = new ProfileUpdateEventsArgs(Player);
                                    return () => EventSink.InvokeProfileUpdate(args);
                                }
                            case "reconnect":
                                {
                                    XElement _SERVER = TryGetContentNode(_Node, "reconnect", "/R/P/SERVER");
                        
                                    ServerInfo server = NetUtils.ParseServer(_SERVER);
                                    
                                    var args = new ReconnectEventArgs(server.ID);
                                    return () => EventSink.InvokeReconnect(args);
                                }
                            case "event":
                                {
                                    // Unlike most cases, the EVENT node is looked up without
                                    // TryGetContentNode, so no required-node check runs here. The
                                    // action NetUtils.ParseEvent builds is returned unchanged.
                                    var _E = _Node.SelectSingleElement("/R/P/EVENT");
                                    return NetUtils.ParseEvent(false, _E);
                                }
                            case "desk":
                                {
                                    // The desk case hands the whole document and the timestamp to
                                    // NetUtils.ProcessDesk and returns its action as is.
                                    return NetUtils.ProcessDesk(_Time, _Node);
                                }
                            case "playnow":
                                {
                                    XElement _PLAYNOW = _Node.SelectSingleElement("/R/P/PLAYNOW");
                                    // Only a STATUS present with a value other than "OK" counts as
                                    // failure, and an absent STATUS is treated as success. For
                                    // example, STATUS="FULL" raises PlayNowFailed, while a PLAYNOW
                                    // without STATUS goes on to parse its DESK child.
                                    if (_PLAYNOW.Attribute("STATUS") != null && _PLAYNOW.Attribute("STATUS").Value != "OK")
                                    {
                                        return () => EventSink.InvokePlayNowFailed(new EventArgs());
                                    }
                        
                                    // DESK is looked up relative to the PLAYNOW element, not from
                                    // the document root.
                                    XElement _Desk = _PLAYNOW.SelectSingleElement("DESK");
                        
                                    var args = new PlayNowEventArgs(TableInfo.Parse(_Desk, GameID.POKER));
                                    return () => EventSink.InvokePlayNow(args);
                                }
                            case "tn_playnow":
                                {
                                    XElement _PLAYNOW = _Node.SelectSingleElement("/R/P/PLAYNOW");
                                    // Uses the same STATUS rule as playnow, and failure raises the
                                    // same PlayNowFailed event.
                                    if (_PLAYNOW.Attribute("STATUS") != null && _PLAYNOW.Attribute("STATUS").Value != "OK")
                                    {
                                        return () => EventSink.InvokePlayNowFailed(new EventArgs());
                                    }
                        
                                    XElement _Desk = _PLAYNOW.SelectSingleElement("DESK");
                        
                                    // A tournament desk is built through the
                                    // PokerTournamentTableInfo constructor, not through
                                    // TableInfo.Parse.
                                    var args = new PlayNowTournamentEventArgs(new PokerTournamentTableInfo(_Desk));
                                    return () => EventSink.InvokePlayNowTournament(args);
                                }
                            case "buddystatus":
                                {
                                    XElement _BUDDYSTATUS = TryGetContentNode(_Node, "buddystatus", "/R/P/ONLINE");
                        
                                    // The ONLINE element carries the friend's id in PLAYER and the
                                    // online flag in VALUE.
                                    ulong pid = _BUDDYSTATUS.GetULongAttr("PLAYER");
                                    bool isonline = _BUDDYSTATUS.GetBoolAttr("VALUE");
                                    
                                    var args = new FriendStatusChangedEventArgs(pid, isonline);
                                    return () => EventSink.InvokeFriendStatusChanged(args);
                                }
                            case "crosslogin":
                                // Crosslogin has no payload node, so nothing is parsed before the
                                // action is returned.
                                return () => EventSink.InvokeCrosslogin();
                            case "invitation":
                                {
                                    // Both lookups are silent, so the payload may carry either a
                                    // TABLE or a DESK element. TABLE wins when both are present.
                                    // PLAYER is still required and throws if it is missing.
                                    XElement _DESK = TryGetContentNode(_Node, "invitation", "/R/P/TABLE", true);
                                    if (_DESK == null)
                                    {
                                        _DESK = TryGetContentNode(_Node, "invitation", "/R/P/DESK", true);
                                    }
                        
                                    XElement _PLAYER = TryGetContentNode(_Node, "invitation", "/R/P/PLAYER");
                        
                                    var args = new GameInviteEventArgs(false, TableInfo.Parse(_DESK, AppConfig.GAME_ID), PlayerInfo.Parse(_PLAYER, AppConfig.GAME_ID));
                                    return () => EventSink.InvokeGameInvite(args);
                                }
                            case "broadcast":
                                {
                                    XElement _MESSAGE = TryGetContentNode(_Node, "broadcast", "/R/P/MESSAGE");
                        
                                    // VALUE is read with string.Empty given as the fallback
                                    // argument.
                                    string value = _MESSAGE.GetStrAttr("VALUE", string.Empty);
                                    var args = new BroadcastEventArgs(false, value);
                                    return () => EventSink.InvokeBroadcast(args);
                                }
                            case "level":
                                {
                                    XElement _LEVEL = TryGetContentNode(_Node, "level", "/R/P/LEVEL");
                        
                                    // LEVEL is read as an int with 0 given as the fallback
                                    // argument.
                                    int value = _LEVEL.GetIntAttr("LEVEL", 0);
                        
                                    var args = new LevelEarnedEventArgs(false, value);
                                    return () => EventSink.InvokeLevelEarned(args);
                                }
                            case "gift":
                                {
                                    XElement _GIFT = TryGetContentNode(_Node, "gift", "/R/P/GIFT");
                        
                                    // TYPEID, FROMID and FROM_NICK are read without fallback
                                    // arguments. AVATAR and BONUS get string.Empty and false.
                                    string typeID = _GIFT.GetStrAttr("TYPEID");
                                    ulong fromID = _GIFT.GetULongAttr("FROMID");
                                    string fromNick = _GIFT.GetStrAttr("FROM_NICK");
                                    string avatar = _GIFT.GetStrAttr("AVATAR", string.Empty);
                                    bool bonus = _GIFT.GetBoolAttr("BONUS", false);
                        
                                    var args = new GiftReceivedEventArgs(false, typeID, fromID, fromNick, avatar, bonus);
                                    return () => EventSink.InvokeGiftReceived(args);
                                }
                            case "gift_offer":
                                {
                                    Print.LogError("gift offer event received");
                                    XElement _Gift = TryGetContentNode(_Node, "gift_offer", "/R/P/GIFT_OFFER");
                        
                                    // gift_offer spells its attributes with underscores (OFFER_ID,
                                    // TYPE_ID, FROM_ID), unlike the gift case (TYPEID, FROMID).
                                    ulong offerID = _Gift.GetULongAttr("OFFER_ID");
                                    string typeID = _Gift.GetStrAttr("TYPE_ID");
                                    ulong fromID = _Gift.GetULongAttr("FROM_ID");
                                    string fromNick = _Gift.GetStrAttr("FROM_NICK");
                                    string fromAvatar = _Gift.GetStrAttr("FROM_AVATAR");
                        
                                    var args = new GiftOfferEventArgs(false, offerID, typeID, fromID, fromNick, fromAvatar);
                                    return () => EventSink.InvokeGiftOffer(args);
                                }
                            case "servermessage":
                                {
                                    XElement _Message = TryGetContentNode(_Node, "servermessage", "/R/P/MESSAGE");
                                    string title = _Message.GetStrAttr("TITLE", string.Empty);
                                    string text = _Message.GetStrAttr("VALUE", string.Empty);
                                    int warning = _Message.GetIntAttr("WARNING", 0);
                                    // Only WARNING equal to 1 marks the message as a warning. A
                                    // value of 0, 2 or the fallback 0 all give false.
                                    var args = new ServerMessageEventArgs(false, title, text, warning == 1);
                                    return () => EventSink.InvokeServerMessage(args);
                                }
                            case "achievement":
                                {
                                    XElement content = TryGetContentNode(_Node, "achievement", "/R/P/ACHIEVEMENT");
                                    // The payload parsing for achievements and quests is done by
                                    // NetUtils, and only the argument wrapping and sink call are
                                    // done here.
                                    Achievement ach = NetUtils.ParseAchievement(content);
                                    var args = new AchievementGotEventArgs(false, ach);
                                    return () => EventSink.InvokeAchievementGot(args);
                                }
                            case "quest_updated":
                                {
                                    XElement content = TryGetContentNode(_Node, "quest_updated", "/R/P/QUEST");
                                    QuestInfo quest = NetUtils.ParseQuest(content);
                                    var args = new QuestUpdatedEventArgs(false, quest);
                                    return () => EventSink.InvokeQuestUpdated(args);
                                }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Exception.ToString adds the type and stack trace after the message. Control then
                // falls through to return null, so a malformed notification fires nothing.
                Print.LogError(e.Message + "\n" + e);
            }

            // Reached when /R/R or NOTIFY is absent, when the notify type matches no case, and
            // after a logged exception.
            return null;
        }

        /// <summary>
        /// Looks up a payload node by path. A missing node throws an exception naming the notify
        /// type and path, which ParseEvent's catch turns into a logged error and a null result.
        /// With _Silent set, a missing node yields null instead.
        /// </summary>
        private XElement TryGetContentNode(XContainer _Node, string _NotifyType, string _Path, bool _Silent = false)
        {
            XElement el = _Node.SelectSingleElement(_Path);
            if (el == null && !_Silent)
                throw new Exception(String.Format("Error in {0} notification format: Cant find '{1}' node", _NotifyType, _Path));
            return el;
        }
    }
}
