/*
 * Turns pushed server XML into deferred actions: ParseEvent reads one EVENT element by its TYPE
 * into an event-args object and returns a closure raising the matching EventSink event, while
 * ProcessDesk gathers a table frame's poker, chat and gift parts into one closure that runs them
 * in a fixed order. All parsing happens when the method is called, and only the returned closure
 * touches EventSink or EventBuffer, so the caller decides when the events fire. RequireNode,
 * ParsePlayer and Stamp are the helpers the event cases share.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace Network
{
    // NetUtils' push events (server feed events and table events), kept apart from NetUtils.cs's parsers because
    // they need EventSink and the event-args classes.
    public static partial class NetUtils
    {
        // EVENT @ID @TYPE @DATE(seconds since 1970 UTC) plus the attributes and children of its type; returns the
        // action raising its EventSink event, null for no, an unknown or a broken event.
        public static Action ParseEvent(bool _Offline, XElement _Event)
        {
            // A null element yields no action rather than an exception.
            if (_Event == null)
                return null;

            // The try covers only parsing: a missing required child or any parse error is logged
            // and becomes a null return, while the EventSink call inside the returned closure runs
            // later, outside this try.
            try
            {
                // These four values are read for every type before the switch, even for types that
                // ignore them, with INVALID_ID, 0 and an empty string passed as their defaults.
                ulong id = _Event.GetULongAttr("ID", ServerEventArgs.INVALID_ID);
                DateTime date = ParseDate(_Event, "DATE");
                long amount = _Event.GetLongAttr("AMOUNT", 0);
                string comment = _Event.GetStrAttr("COMMENT", string.Empty);

                // The type is lower-cased with the invariant culture, so "Bought_Chips" and
                // "bought_chips" reach the same case; a type matching no case leaves the switch
                // and reaches the warning below.
                switch (_Event.GetStrAttr("TYPE").ToLowerInvariant())
                {
                    case "bought_chips":
                        {
                            // The args object is built here, before the closure is returned, so a
                            // parse failure is caught by the try; REASON is read as an int, 0 when
                            // absent, and cast to TranscationReason without a range check.
                            var args = new BoughtChipsEventArgs(_Offline, date, id, amount, comment, (TranscationReason)_Event.GetIntAttr("REASON", 0));
                            return () => EventSink.InvokeBoughtChips(args);
                        }
                    case "bought_gold":
                        {
                            var args = new BoughtGoldEventArgs(_Offline, date, id, amount, comment, (TranscationReason)_Event.GetIntAttr("REASON", 0));
                            return () => EventSink.InvokeBoughtGold(args);
                        }
                    case "bought_lottery_tickets":
                        {
                            var args = new BoughtLotteryTicketsEventArgs(_Offline, date, id, amount, comment, (TranscationReason)_Event.GetIntAttr("REASON", 0));
                            return () => EventSink.InvokeBoughtLotteryTickets(args);
                        }
                    case "bought_vip":
                        {
                            // Unlike the three purchase cases above, this and the following cases
                            // up to everyday_lottery read no REASON.
                            var args = new BoughtVipEventArgs(_Offline, date, id, amount, comment);
                            return () => EventSink.InvokeBoughtVip(args);
                        }
                    case "player_help":
                        {
                            var args = new PlayerHelpEventArgs(_Offline, date, id, amount, comment);
                            return () => EventSink.InvokePlayerHelp(args);
                        }
                    case "lossbonus":
                        {
                            var args = new LossbonusEventArgs(_Offline, date, id, amount, comment);
                            return () => EventSink.InvokeLossbonus(args);
                        }
                    case "earned_chips":
                        {
                            var args = new EarnedChipsEventArgs(_Offline, date, id, amount, comment);
                            return () => EventSink.InvokeEarnedChips(args);
                        }
                    case "invite_bonus":
                        {
                            var args = new InviteBonusEventArgs(_Offline, date, id, amount, comment);
                            return () => EventSink.InvokeInviteBonus(args);
                        }
                    case "chips_gifted":
                        {
                            var args = new ChipsGiftedEventArgs(_Offline, date, id, amount, comment);
                            return () => EventSink.InvokeChipsGifted(args);
                        }
                    case "everyday_lottery":
                        {
                            var args = new EverydayLotteryEventArgs(_Offline, date, id, amount, comment);
                            return () => EventSink.InvokeEverydayLottery(args);
                        }
                    case "tournament_win":
                        {
                            // A tournament win parses its DESK child as a poker table whatever
                            // AppConfig.GAME_ID is, while the invitation case below uses the app's
                            // game id.
                            var args = new TournamentWinEventArgs(_Offline, date, id, amount, TableInfo.Parse(_Event.SelectSingleElement("DESK"), GameID.POKER));
                            return () => EventSink.InvokeTournamentWin(args);
                        }
                    case "accepted_as_buddy":
                        {
                            // ParsePlayer requires a PLAYER child, so a buddy event without one
                            // throws, is logged, and yields null.
                            var args = new AcceptedAsBuddyEventArgs(_Offline, date, id, _Event.GetBoolAttr("SOCIAL", false), ParsePlayer(_Event));
                            return () => EventSink.InvokeAcceptedAsBuddy(args);
                        }
                    case "friendship_request":
                        {
                            var args = new FriendshipRequestEventArgs(_Offline, date, id, ParsePlayer(_Event));
                            return () => EventSink.InvokeFriendshipRequest(args);
                        }
                    case "message":
                        {
                            // Message.Parse throws for a missing MSG, which the catch logs, so no
                            // MessageReceiveEventArgs without a message reaches the sink.
                            var args = new MessageReceiveEventArgs(_Offline, id, Message.Parse(_Event.SelectSingleElement("MSG")));
                            return () => EventSink.InvokeMessageReceive(args);
                        }
                    case "gift":
                        {
                            XElement gift = RequireNode(_Event, "GIFT");
                            // From here on the constructors take no date or id, so Stamp copies
                            // the event's date and id onto the args; GIFT itself is required,
                            // while AVATAR and BONUS are read with empty and false as defaults.
                            var args = Stamp(new GiftReceivedEventArgs(_Offline, gift.GetStrAttr("TYPEID"), gift.GetULongAttr("FROMID"), gift.GetStrAttr("FROM_NICK"), gift.GetStrAttr("AVATAR", string.Empty), gift.GetBoolAttr("BONUS", false)), date, id);
                            return () => EventSink.InvokeGiftReceived(args);
                        }
                    case "achievement":
                        {
                            var args = Stamp(new AchievementGotEventArgs(_Offline, ParseAchievement(_Event.SelectSingleElement("ACHIEVEMENT"))), date, id);
                            return () => EventSink.InvokeAchievementGot(args);
                        }
                    case "level":
                        {
                            var args = Stamp(new LevelEarnedEventArgs(_Offline, _Event.GetIntAttr("LEVEL", 0)), date, id);
                            return () => EventSink.InvokeLevelEarned(args);
                        }
                    case "broadcast":
                        {
                            var args = Stamp(new BroadcastEventArgs(_Offline, _Event.GetStrAttr("VALUE", string.Empty)), date, id);
                            return () => EventSink.InvokeBroadcast(args);
                        }
                    case "servermessage":
                        {
                            // WARNING counts as set only when it equals 1; any other value, or
                            // none, gives false.
                            var args = Stamp(new ServerMessageEventArgs(_Offline, _Event.GetStrAttr("TITLE", string.Empty), _Event.GetStrAttr("VALUE", string.Empty), _Event.GetIntAttr("WARNING", 0) == 1), date, id);
                            return () => EventSink.InvokeServerMessage(args);
                        }
                    case "invitation":
                        {
                            var args = Stamp(new GameInviteEventArgs(_Offline, TableInfo.Parse(_Event.SelectSingleElement("DESK"), AppConfig.GAME_ID), ParsePlayer(_Event)), date, id);
                            return () => EventSink.InvokeGameInvite(args);
                        }
                    case "gift_offer":
                        {
                            XElement offer = RequireNode(_Event, "GIFT_OFFER");
                            // GIFT_OFFER's attribute names differ from GIFT's (OFFER_ID, TYPE_ID,
                            // FROM_ID, FROM_NICK, FROM_AVATAR), so the two cases keep separate
                            // readers.
                            var args = Stamp(new GiftOfferEventArgs(_Offline, offer.GetULongAttr("OFFER_ID"), offer.GetStrAttr("TYPE_ID"), offer.GetULongAttr("FROM_ID"), offer.GetStrAttr("FROM_NICK"), offer.GetStrAttr("FROM_AVATAR")), date, id);
                            return () => EventSink.InvokeGiftOffer(args);
                        }
                    case "quest_updated":
                        {
                            var args = Stamp(new QuestUpdatedEventArgs(_Offline, QuestInfo.Parse(_Event.SelectSingleElement("QUEST"))), date, id);
                            return () => EventSink.InvokeQuestUpdated(args);
                        }
                }
                // Reached only when no case returned; the raw TYPE is logged before the null
                // return.
                Print.LogWarning("Unknown server event: " + _Event.GetStrAttr("TYPE"));
            }
            catch (Exception e)
            {
                // Only the exception's message is logged; the event is dropped and null is
                // returned.
                Print.LogError("Error in EVENT format: " + e.Message);
            }

            return null;
        }

        // A "desk" push: /R/R @DESKID; /R/P/C/M the message to everyone at the table, /R/P/P/M the one to this client,
        // /R/P/CHAT @PID @NICK @AVATAR @VALUE @DATE a chat line, /R/P/GIFT @TYPEID @FROMID @PID a gift given at the table.
        // The returned action queues the table events in that order; null when the frame holds none.
        public static Action ProcessDesk(long _Tick, XContainer _Packet)
        {
            // Collects the frame's actions in the order they must run: common poker events,
            // private poker events, chat, then gift.
            List<Action> actions = new List<Action>();

            // Each poker processor is called only when its M node exists; a null action from it is
            // dropped below.
            if (_Packet.SelectSingleElement("/R/P/C/M") != null)
                actions.Add(PokerNetUtils.ProcessCommonPokerEvents(_Packet));

            if (_Packet.SelectSingleElement("/R/P/P/M") != null)
                actions.Add(PokerNetUtils.ProcessPrivatePokerEvents(_Packet));

            // DESKID is read with 0 as the default, and the chat and gift args carry it as their
            // table id.
            ulong tableID = _Packet.SelectSingleElement("/R/R").GetULongAttr("DESKID", 0);

            XElement chat = _Packet.SelectSingleElement("/R/P/CHAT");
            if (chat != null)
            {
                // Chat args are built now from the frame, so the later queued object is already
                // complete; PID is read with 0 as the default and the strings with empty.
                var args = new ChatMessageEventArgs(tableID, new ChatText
                {
                    Text = chat.GetStrAttr("VALUE", string.Empty),
                    Date = ParseDate(chat, "DATE"),
                    Nick = chat.GetStrAttr("NICK", string.Empty),
                    Avatar = chat.GetStrAttr("AVATAR", string.Empty),
                    PlayerID = chat.GetULongAttr("PID", 0)
                });
                // The chat line reaches EventBuffer only when the returned action runs, not here.
                actions.Add(() => EventBuffer.Enqueue(args));
            }

            XElement gift = _Packet.SelectSingleElement("/R/P/GIFT");
            if (gift != null)
            {
                var args = new GameGiftReceivedEventArgs(tableID, gift.GetStrAttr("TYPEID"), gift.GetULongAttr("FROMID"), gift.GetULongAttr("PID"));
                actions.Add(() => EventBuffer.Enqueue(args));
            }

            // Drops the null actions the poker processors may return, so a frame whose parts all
            // yielded null returns null rather than an empty closure.
            actions.RemoveAll(_Action => _Action == null);
            // For example, a frame with /R/P/C/M and /R/P/CHAT but no private message or gift
            // keeps two actions, and the closure runs the common poker events before queuing the
            // chat line.
            if (actions.Count == 0)
                return null;

            // The closure captures the list, which is not changed after this point, so each call
            // of the closure runs the same actions in the same order.
            return () =>
            {
                foreach (Action action in actions)
                    action();
            };
        }

        private static PlayerInfo ParsePlayer(XElement _Event)
        {
            // Players in events are parsed with the app's own game id; a missing PLAYER child
            // throws through RequireNode.
            return PlayerInfo.Parse(RequireNode(_Event, "PLAYER"), AppConfig.GAME_ID);
        }

        private static XElement RequireNode(XElement _Event, string _Name)
        {
            // A missing child becomes an exception, so ParseEvent's catch logs it and drops the
            // event instead of passing null into a constructor.
            XElement node = _Event.SelectSingleElement(_Name);
            if (node == null)
                throw new Exception("Cant find '" + _Name + "' node");
            return node;
        }

        // The feed keeps the server's event id and date on every event, also where the constructor takes none.
        private static T Stamp<T>(T _Args, DateTime _Date, ulong _ID) where T : ServerEventArgs
        {
            // Overwrites whatever the constructor set for Date and ID and returns the same object
            // typed as T, so the caller keeps the concrete args type for its EventSink call.
            _Args.Date = _Date;
            _Args.ID = _ID;
            return _Args;
        }
    }
}
