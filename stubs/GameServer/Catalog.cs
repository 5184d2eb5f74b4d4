// Stand-in for the game server: the fixed game data it hands out (desk types, gift shop, games, tournaments, quests, bonus).
using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace GameServer
{
    public class Catalog
    {
        public const long StartChips = 10000;
        public const long StartGold = 20;
        public const long TransferDailyLimit = 5000;
        public const long ChipsPerGold = 1000;

        // Cash desk types: small blind, big blind, buy-in range. The index is the client's poker category.
        public static readonly long[][] DeskTypes =
        {
            new long[] { 1, 2, 40, 400 },
            new long[] { 5, 10, 200, 2000 },
            new long[] { 25, 50, 1000, 10000 },
            new long[] { 100, 200, 4000, 40000 },
            new long[] { 500, 1000, 20000, 200000 }
        };

        public class GiftType
        {
            public string TypeID, Name, Group;
            public long Value;
            public bool Vip, Property;
        }

        public readonly List<GiftType> Gifts = new List<GiftType>
        {
            new GiftType { TypeID = "1", Name = "Beer", Group = "drinks", Value = 100 },
            new GiftType { TypeID = "2", Name = "Coffee", Group = "drinks", Value = 50 },
            new GiftType { TypeID = "3", Name = "Cocktail", Group = "drinks", Value = 300 },
            new GiftType { TypeID = "11", Name = "Rose", Group = "flowers", Value = 200 },
            new GiftType { TypeID = "12", Name = "Bouquet", Group = "flowers", Value = 1000 },
            new GiftType { TypeID = "21", Name = "Cigar", Group = "luxury", Value = 2000, Vip = true },
            new GiftType { TypeID = "31", Name = "Sports car", Group = "property", Value = 100000, Property = true }
        };

        // Sit'n'go: buy-in, fee, prizes of places 1-3.
        public static readonly long[][] SitNGo =
        {
            new long[] { 100, 10, 500, 300, 200 },
            new long[] { 1000, 100, 5000, 3000, 2000 }
        };

        // Shootout rounds 1-3: chips buy-in (round 1), gold buy-in (rounds 2, 3), first prize. The client tells a
        // shootout table from a sit'n'go one by its buy-in, so round 1's differs from every sit'n'go buy-in.
        public static readonly long[][] Shootout =
        {
            new long[] { 2000, 0, 5000 },
            new long[] { 0, 5, 50000 },
            new long[] { 0, 10, 500000 }
        };

        public static readonly long[] BonusDays = { 500, 1000, 1500, 2000, 3000 };

        public GiftType FindGift(string _TypeID)
        {
            return Gifts.Find(g => g.TypeID == _TypeID);
        }

        public XElement DeskTypesXml()
        {
            XElement types = new XElement("DESKTYPES");
            foreach (long[] t in DeskTypes)
                types.Add(Xml.El("DESKTYPE", "SBLIND", t[0], "BBLIND", t[1], "MIN_BUYIN", t[2], "MAX_BUYIN", t[3]));
            return types;
        }

        public XElement GiftsXml()
        {
            XElement gifts = Xml.El("GIFTS", "SELL_COEFF", 0.5);
            Dictionary<string, XElement> groups = new Dictionary<string, XElement>();
            foreach (GiftType gift in Gifts)
            {
                XElement group;
                if (!groups.TryGetValue(gift.Group, out group))
                {
                    group = Xml.El("GROUP", "ID", gift.Group, "NAME", gift.Group, "PIC_ID", gift.Group, "PROPERTY", gift.Property);
                    groups[gift.Group] = group;
                    gifts.Add(group);
                }
                group.Add(Xml.El("GIFT", "TYPEID", gift.TypeID, "NAME", gift.Name, "PIC_ID", gift.TypeID, "VALUE", gift.Value,
                    "EXPIRATION", 0, "VIP", gift.Vip, "DESCRIPTION", gift.Name, "PROPERTY", gift.Property));
            }
            return gifts;
        }

        public XElement GamesXml()
        {
            return new XElement("GAMES", Xml.El("GAME", "ID", 0, "NAME", "POKER", "TITLE", "Poker", "ENABLED", true, "ICON_ID", 0,
                Xml.El("DEVICE", "TYPE", "android", "APP_URL", "", "LAUNCH_URL", "", "AUTH_URL", "")));
        }

        public XElement SitNGoXml()
        {
            XElement types = new XElement("TN_SNG_DESKTYPES");
            foreach (long[] t in SitNGo)
                types.Add(Xml.El("DESKTYPE", "TN_BUYIN", t[0], "TN_FEE", t[1], "AWARD_1", t[2], "AWARD_2", t[3], "AWARD_3", t[4]));
            return types;
        }

        public XElement ShootoutXml()
        {
            XElement group = new XElement("TN_SO_DESKTYPEGROUP");
            for (int i = 0; i < Shootout.Length; i++)
            {
                long[] t = Shootout[i];
                group.Add(Xml.El("DESKTYPE", "ID", i, "TN_BUYIN", t[0], "GOLD_BUYIN", t[1], "AWARD_1", t[2],
                    "AWARD_1_TEXT", t[2] + (i < 2 ? " chips, next round" : " chips"), "AWARD_2_TEXT", i < 2 ? "Next round" : (t[2] / 5) + " chips",
                    "AWARD_3_TEXT", "-", "AWARD_4_TEXT", "-", "AWARD_5_TEXT", "-"));
            }
            return new XElement("TN_SO_DESKTYPES", group);
        }

        public void GiveQuests(Server _Server, Account _Account)
        {
            _Account.Quests.Add(new Account.Quest { ID = 1, Destination = "POKER_COMMON_DESK", Description = "Play 3 hands", Reward = 500, Goal = 3 });
            _Account.Quests.Add(new Account.Quest { ID = 2, Destination = "POKER_COMMON_DESK", Description = "Win a hand", Reward = 1000, Goal = 1 });
            _Account.Quests.Add(new Account.Quest { ID = 3, Destination = "PROFILE_WINDOW", Description = "Set your status", Reward = 200, Goal = 1 });
            _Account.Quests.Add(new Account.Quest { ID = 4, Destination = "SCRATCH_WINDOW", Description = "Scratch a lottery ticket", Reward = 300, Goal = 1 });
        }

        // DAILY_BONUS with one DAY per card (protocol-model2.md).
        public XElement DailyBonusXml(Account _Account)
        {
            DateTime tomorrow = DateTime.UtcNow.Date.AddDays(1);
            XElement bonus = Xml.El("DAILY_BONUS", "DAY", _Account.BonusDay, "CLAIMED", _Account.BonusClaimed,
                "LEFT_TIME", _Account.BonusClaimed ? (long)(tomorrow - DateTime.UtcNow).TotalSeconds : 0);
            for (int i = 0; i < BonusDays.Length; i++)
                bonus.Add(Xml.El("DAY", "NUMBER", i + 1, "ID", i + 1, "TYPE", "CHIPS", "CAPTION", BonusDays[i].ToString(), "ADV", false));
            bonus.Add(Xml.El("DAY", "NUMBER", BonusDays.Length + 1, "ID", 0, "TYPE", "CHIPS", "CAPTION", "DAILY_BONUS_ADV", "ADV", true));
            return bonus;
        }

        public long BonusAmount(int _Day)
        {
            return BonusDays[Math.Min(_Day, BonusDays.Length) - 1];
        }
    }
}
