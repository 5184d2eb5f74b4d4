// Stand-in for the game server: gifts and the casino's gift offers, items bought with coins, chip transfers with a daily limit,
// daily bonus, quests and their rewards, lottery tickets. No real payments.
using System;
using System.Linq;
using System.Xml.Linq;

namespace GameServer
{
    public static class ShopCommands
    {
        private static readonly long[] LotteryPrizes = { 100, 200, 500, 1000, 2000, 5000, 10000 };

        public static void Register(Server _Server)
        {
            _Server.On("GIFT", (c, cmd) => BuyGift(_Server, c, cmd));
            _Server.On("ACCEPT_GIFT", (c, cmd) => AcceptGift(_Server, c, cmd));
            _Server.On("BUY_ITEM", (c, cmd) => BuyItem(_Server, c, cmd));
            _Server.On("GETTRANSFERLIMIT", (c, cmd) => c.Reply(cmd, Xml.El("LIMIT", "VALUE", TransferLeft(c.Account))));
            _Server.On("TRANSFER", (c, cmd) => Transfer(_Server, c, cmd));
            _Server.On("SEEDAILYBONUS", (c, cmd) =>
            {
                RollBonusDay(c.Account);
                c.Reply(cmd, _Server.Catalog.DailyBonusXml(c.Account));
            });
            _Server.On("CLAIMDAILYBONUS", (c, cmd) => ClaimBonus(_Server, c, cmd));
            _Server.On("GETQUESTREWARD", (c, cmd) => QuestReward(_Server, c, cmd));
            _Server.On("SEELOTTERYTICKET", (c, cmd) => c.Reply(cmd, Xml.El("LOTTERY", "AMOUNT", LotteryPrize(_Server, c.Account), "LOTTERY_TICKETS", c.Account.LotteryTickets)));
            _Server.On("USELOTTERYTICKET", (c, cmd) => UseTicket(_Server, c, cmd));
        }

        // GIFT -p{player} -t{type}: paid with chips; the receiver gets the "gift" push, and the table sees it when both sit there.
        private static void BuyGift(Server _Server, Connection _Connection, Command _Command)
        {
            Account self = _Connection.Account;
            Account other = _Server.FindAccount(_Command.ULong('p'));
            Catalog.GiftType type = _Server.Catalog.FindGift(_Command.Raw('t'));
            if (other == null || type == null)
            {
                _Connection.Error(_Command, "No such player or gift");
                return;
            }
            if (type.Vip && !self.Vip)
            {
                _Connection.Error(_Command, "This gift is for VIP players");
                return;
            }
            if (self.Chips < type.Value)
            {
                _Connection.Error(_Command, "Not enough chips");
                return;
            }
            self.Chips -= type.Value;
            Account.Gift gift = new Account.Gift { ID = _Server.NextID(), TypeID = type.TypeID, FromID = self.ID };
            other.Gifts.Add(gift);
            other.ShownGift = type.TypeID;
            _Connection.Reply(_Command, ProfileCommands.GiftXml(gift));
            _Server.PushBalance(self);
            if (other != self)
                _Server.SendToAccount(other, Xml.Push("gift", 0, new object[] { Xml.El("GIFT", "TYPEID", type.TypeID, "FROMID", self.ID,
                    "FROM_NICK", self.Nick, "AVATAR", self.Avatar, "BONUS", 0) }));
            foreach (PokerTable table in _Server.Tables.Values.Where(t => t.SeatOf(other) != null))
                table.Broadcast(Xml.El("GIFT", "TYPEID", type.TypeID, "FROMID", self.ID, "PID", other.ID));
        }

        // The casino's gift offer (FROM_ID 0) at the first login of a day; it waits for the player's ACCEPT_GIFT.
        public static void OfferGift(Server _Server, Account _Account)
        {
            ulong id = _Server.NextID();
            string typeID = _Server.Catalog.Gifts[0].TypeID;
            _Account.GiftOffers[id] = typeID;
            _Server.SendToAccount(_Account, Xml.Push("gift_offer", 0, new object[] { Xml.El("GIFT_OFFER", "OFFER_ID", id, "TYPE_ID", typeID,
                "FROM_ID", 0, "FROM_NICK", "", "FROM_AVATAR", "") }));
        }

        // ACCEPT_GIFT -o{offer} -a{1|0} (no reply asked): an accepted offer gives its gift, told by the "gift" push and kept among
        // the player's gifts; a declined one is dropped.
        private static void AcceptGift(Server _Server, Connection _Connection, Command _Command)
        {
            Account self = _Connection.Account;
            string typeID;
            if (!self.GiftOffers.Remove(_Command.ULong('o'), out typeID) || _Command.Raw('a') != "1")
                return;
            self.Gifts.Add(new Account.Gift { ID = _Server.NextID(), TypeID = typeID });
            _Server.SendToAccount(self, Xml.Push("gift", 0, new object[] { Xml.El("GIFT", "TYPEID", typeID, "FROMID", 0, "FROM_NICK", "",
                "AVATAR", "", "BONUS", 1) }));
        }

        // BUY_ITEM -p{player} -i{item}: "chips_for_coins_N" turns N of the buyer's coins into N * 1000 chips for the player.
        private static void BuyItem(Server _Server, Connection _Connection, Command _Command)
        {
            string item = _Command.Text('i');
            long gold;
            const string prefix = "chips_for_coins_";
            if (!item.StartsWith(prefix) || !long.TryParse(item.Substring(prefix.Length), out gold) || gold <= 0)
            {
                _Connection.Error(_Command, "No such item");
                return;
            }
            Account self = _Connection.Account;
            if (self.Gold < gold)
            {
                _Connection.Error(_Command, "Not enough coins");
                return;
            }
            Account receiver = _Server.FindAccount(_Command.ULong('p')) ?? self;
            self.Gold -= gold;
            receiver.Chips += gold * Catalog.ChipsPerGold;
            _Connection.Reply(_Command);
            _Server.PushProfile(self);
            _Server.PushBalance(self);
            if (receiver != self)
                _Server.PushBalance(receiver);
        }

        private static long TransferLeft(Account _Account)
        {
            if (_Account.TransferDay != DateTime.UtcNow.Date)
            {
                _Account.TransferDay = DateTime.UtcNow.Date;
                _Account.TransferredToday = 0;
            }
            return Math.Max(0, Math.Min(Catalog.TransferDailyLimit - _Account.TransferredToday, _Account.Chips));
        }

        // TRANSFER -i{player} -m{amount}: within the daily limit; the receiver gets a chips_gifted event.
        private static void Transfer(Server _Server, Connection _Connection, Command _Command)
        {
            Account self = _Connection.Account;
            Account other = _Server.FindAccount(_Command.ULong('i'));
            long amount = _Command.Long('m');
            if (other == null || other == self)
                _Connection.Error(_Command, "No such player");
            else if (amount <= 0 || amount > TransferLeft(self))
                _Connection.Error(_Command, "The daily transfer limit does not allow this amount");
            else
            {
                self.Chips -= amount;
                self.TransferredToday += amount;
                other.Chips += amount;
                _Connection.Reply(_Command);
                _Server.PushBalance(self);
                if (!other.IsBot)
                {
                    _Server.PushEvent(other, Xml.El("EVENT", "TYPE", "chips_gifted", "DATE", Xml.UnixSeconds(DateTime.UtcNow), "AMOUNT", amount, "COMMENT", self.Nick));
                    _Server.PushBalance(other);
                }
            }
        }

        // A new day after a claim moves the marathon on (or back to day 1 after a missed day).
        internal static void RollBonusDay(Account _Account)
        {
            DateTime today = DateTime.UtcNow.Date;
            if (!_Account.BonusClaimed || _Account.BonusDate >= today)
                return;
            _Account.BonusDay = _Account.BonusDate == today.AddDays(-1) ? Math.Min(_Account.BonusDay + 1, Catalog.BonusDays.Length) : 1;
            _Account.BonusClaimed = false;
        }

        private static void ClaimBonus(Server _Server, Connection _Connection, Command _Command)
        {
            Account self = _Connection.Account;
            RollBonusDay(self);
            if (self.BonusClaimed)
            {
                _Connection.Error(_Command, "Today's bonus is already claimed", null, _Server.Catalog.DailyBonusXml(self));
                return;
            }
            self.Chips += _Server.Catalog.BonusAmount(self.BonusDay);
            self.BonusClaimed = true;
            self.BonusDate = DateTime.UtcNow.Date;
            _Connection.Reply(_Command, _Server.Catalog.DailyBonusXml(self));
            _Server.PushBalance(self);
        }

        private static void QuestReward(Server _Server, Connection _Connection, Command _Command)
        {
            Account self = _Connection.Account;
            Account.Quest quest = self.Quests.FirstOrDefault(q => q.ID == _Command.ULong('q'));
            if (quest == null || !quest.Done || quest.Claimed)
            {
                _Connection.Error(_Command, quest == null ? "No such quest" : quest.Claimed ? "The reward is already taken" : "The quest is not done yet");
                return;
            }
            quest.Claimed = true;
            self.Chips += quest.Reward;
            _Connection.Reply(_Command);
            _Server.PushBalance(self);
        }

        // Moves a quest on; the client hears of it by the "quest_updated" push.
        public static void QuestProgress(Server _Server, Account _Account, ulong _QuestID, int _Steps)
        {
            Account.Quest quest = _Account.Quests.FirstOrDefault(q => q.ID == _QuestID);
            if (quest == null || quest.Done)
                return;
            quest.Progress += _Steps;
            _Server.SendToAccount(_Account, Xml.Push("quest_updated", 0, new object[] { quest.ToXml() }));
        }

        private static long LotteryPrize(Server _Server, Account _Account)
        {
            if (_Account.LotteryPrize == 0)
                _Account.LotteryPrize = LotteryPrizes[_Server.Random.Next(LotteryPrizes.Length)];
            return _Account.LotteryPrize;
        }

        private static void UseTicket(Server _Server, Connection _Connection, Command _Command)
        {
            Account self = _Connection.Account;
            if (self.LotteryTickets <= 0)
            {
                _Connection.Error(_Command, "You have no lottery tickets");
                return;
            }
            self.LotteryTickets--;
            self.Chips += LotteryPrize(_Server, self);
            self.LotteryPrize = 0;
            _Connection.Reply(_Command, Xml.El("PLAYER", "LOTTERY_TICKETS", self.LotteryTickets));
            _Server.PushBalance(self);
            QuestProgress(_Server, self, 4, 1);
        }
    }
}
