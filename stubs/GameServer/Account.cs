// Stand-in for the game server: an account kept in memory (profile, money, friends, gifts, events).
using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace GameServer
{
    public class Account
    {
        public ulong ID;
        public string Nick = string.Empty;
        public string Login = string.Empty;
        public string Email = string.Empty;
        public string Password = string.Empty;
        public string Token = string.Empty;
        public string Avatar = string.Empty;   // the hash of the saved picture; the client refetches when it changes
        public byte[] AvatarPicture;           // the last picture uploaded to set_avatar.php
        public string Status = string.Empty;
        public string Location = string.Empty;
        public int Level = 1;
        public DateTime VipEnds;    // when the VIP status ends; a paid VIP tier adds its days
        public long Chips;          // money off the tables; AMOUNT adds what sits on desks
        public long Gold;
        public int LotteryTickets = 1;
        public int Games;
        public int ShootoutLevel;   // SO_LEVEL: 3 + the shootout rounds passed in a row, so 4 opens round 2 and 5 round 3
        public bool IsBot;
        public string PushToken;
        public DateTime LastLogin = DateTime.UtcNow;
        public Connection Connection;
        public readonly HashSet<ulong> Buddies = new HashSet<ulong>();
        public readonly List<Gift> Gifts = new List<Gift>();
        public readonly List<UserEvent> Events = new List<UserEvent>();
        public readonly List<Quest> Quests = new List<Quest>();
        public readonly HashSet<ulong> Achievements = new HashSet<ulong>();
        public readonly HashSet<ulong> Recent = new HashSet<ulong>();   // players met at a table (GETSTRANGERS)
        public readonly HashSet<ulong> HiddenThreads = new HashSet<ulong>();
        public long LotteryPrize;
        public DateTime BonusDate = DateTime.UtcNow.Date;
        public int BonusDay = 1;
        public bool BonusClaimed;
        public DateTime EverydayPrizeDay;   // the day the everyday lottery prize was last paid
        public DateTime GiftOfferDay;       // the day the casino last offered a gift
        public readonly Dictionary<ulong, string> GiftOffers = new Dictionary<ulong, string>();   // offer id -> gift type
        public long TransferredToday;
        public DateTime TransferDay = DateTime.UtcNow.Date;
        public string ShownGift = string.Empty;

        public bool Vip { get { return VipEnds > DateTime.UtcNow; } }

        public bool Online { get { return IsBot || (Connection != null && !Connection.Closed); } }

        public class Gift
        {
            public ulong ID;
            public string TypeID;
            public ulong FromID;
            public bool DailyBonus;
        }

        // A pending item of the player's event feed (GETUSEREVENTS); removed with DELETEUSEREVENT.
        public class UserEvent
        {
            public ulong ID;
            public XElement Node;
        }

        public class Quest
        {
            public ulong ID;
            public string Destination;
            public string Description;
            public long Reward;
            public int Goal;
            public int Progress;
            public bool Claimed;
            public bool Done { get { return Progress >= Goal; } }

            public XElement ToXml()
            {
                return Xml.El("QUEST", "ID", ID, "DONE", Done, "CLAIMED", Claimed, "DESTINATION", Destination,
                    "DESCRIPTION", Description, "REWARD", Reward, "ICON_ID", (int)ID, "HALO_COLOR", "#FFD700");
            }
        }

        // PLAYER (login, profile push) or BDY (lists): PlayerInfo's names, protocol-model.md.
        public XElement ToXml(string _Name, long _DeskAmount, bool _InGame, Account _Viewer)
        {
            XElement element = Xml.El(_Name, "ID", ID, "NICK", Nick, "LOGIN", Login, "AVATAR", Avatar, "STATUS", Status,
                "LOCATION", Location, "LEVEL", Level, "VIP", Vip, "AMOUNT", Chips + _DeskAmount, "D_AMOUNT", _DeskAmount,
                "GOLD", Gold, "ONLINE", Online, "INGAME", _InGame, "INVITEABLE", Online && !IsBot,
                "LAST_LOGIN", Xml.UnixSeconds(LastLogin), "GIFT", ShownGift, "LOTTERY_TICKETS", LotteryTickets,
                "SO_LEVEL", ShootoutLevel,
                Xml.El("PLSTATS", "GAMES", Games));
            if (_Viewer == this)
            {
                element.SetAttributeValue("EMAIL", Email);
                element.SetAttributeValue("VIP_EXPIRES", Vip ? (long)(VipEnds - DateTime.UtcNow).TotalSeconds : 0);
            }
            return element;
        }
    }
}
