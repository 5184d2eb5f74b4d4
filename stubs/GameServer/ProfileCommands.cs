// Stand-in for the game server: profile (nick, status, location, avatar), stats, achievements, gift lists, user events.
using System;
using System.Linq;
using System.Xml.Linq;

namespace GameServer
{
    public static class ProfileCommands
    {
        // Achievements: id, name key, description key, goal; progress comes from the account.
        private static readonly object[][] AchievementTypes =
        {
            new object[] { 1UL, "ACHIEVEMENT_FIRST_HAND", "ACHIEVEMENT_FIRST_HAND_DESCR", 1 },
            new object[] { 2UL, "ACHIEVEMENT_10_HANDS", "ACHIEVEMENT_10_HANDS_DESCR", 10 },
            new object[] { 3UL, "ACHIEVEMENT_100_HANDS", "ACHIEVEMENT_100_HANDS_DESCR", 100 },
            new object[] { 5UL, "ACHIEVEMENT_FIRST_FRIEND", "ACHIEVEMENT_FIRST_FRIEND_DESCR", 1 }
        };

        public static void Register(Server _Server)
        {
            _Server.On("SETSTATUS", (c, cmd) =>
            {
                string status = cmd.Text('s');
                c.Account.Status = status.Length > 40 ? status.Substring(0, 40) : status;
                c.Reply(cmd);
                ShopCommands.QuestProgress(_Server, c.Account, 3, 1);
            });
            _Server.On("SET_NICK", (c, cmd) => SetNick(_Server, c, cmd));
            _Server.On("SET_LOCATION", (c, cmd) =>
            {
                c.Account.Location = cmd.Text('a') + ", " + cmd.Text('o');
                c.Reply(cmd);
                _Server.PushProfile(c.Account);
            });
            _Server.On("SAVE_AVATAR", (c, cmd) =>
            {
                c.Account.Avatar = Convert.ToHexString(System.Security.Cryptography.SHA1.HashData(c.Account.AvatarPicture));
                c.Reply(cmd);
                _Server.PushProfile(c.Account);
            });
            _Server.On("SET_PUSH_TOKEN", (c, cmd) =>
            {
                c.Account.PushToken = cmd.Text('t');
                c.Reply(cmd);
            });
            _Server.On("GETPLAYERSTATS", (c, cmd) => WithPlayer(_Server, c, cmd, 'p', a => c.Reply(cmd, Xml.El("PLSTATS", "GAMES", a.Games))));
            _Server.On("GETACHIEVEMENTS", (c, cmd) => WithPlayer(_Server, c, cmd, 'p', a =>
                c.Reply(cmd, new XElement("ACHIEVEMENTS", AchievementTypes.Select(t => AchievementXml(a, t))))));
            _Server.On("GETGIFTS", (c, cmd) => WithPlayer(_Server, c, cmd, 'p', a =>
            {
                int start = Math.Max(0, cmd.Int('s')), count = cmd.Int('c', 20);
                c.Reply(cmd, Xml.El("GIFTS", "GIFTS_COUNT", a.Gifts.Count,
                    a.Gifts.AsEnumerable().Reverse().Skip(start).Take(count > 0 ? count : int.MaxValue).Select(GiftXml)));
            }));
            _Server.On("REMOVE_GIFT", (c, cmd) =>
            {
                ulong id = cmd.ULong('i');
                c.Account.Gifts.RemoveAll(g => g.ID == id);
                c.Reply(cmd);
            });
            _Server.On("GETONLINECOUNT", (c, cmd) => c.Reply(cmd, Xml.El("ONLINECOUNT", "VALUE", _Server.Accounts.Values.Count(a => a.Online))));
            _Server.On("GETUSEREVENTS", (c, cmd) => c.Reply(cmd, new XElement("EVENTS", c.Account.Events.Select(e => new XElement(e.Node)))));
            _Server.On("DELETEUSEREVENT", (c, cmd) =>
            {
                ulong id = cmd.ULong('e');
                c.Account.Events.RemoveAll(e => e.ID == id);
                c.Reply(cmd);
            });
        }

        public static void WithPlayer(Server _Server, Connection _Connection, Command _Command, char _Flag, Action<Account> _Action)
        {
            Account account = _Command.Has(_Flag) ? _Server.FindAccount(_Command.ULong(_Flag)) : _Connection.Account;
            if (account != null)
                _Action(account);
            else
                _Connection.Error(_Command, "No such player");
        }

        private static void SetNick(Server _Server, Connection _Connection, Command _Command)
        {
            string nick = _Command.Text('n').Trim();
            if (nick.Length < 2 || nick.Length > 20 || nick.Any(ch => char.IsControl(ch) || ch == '<' || ch == '>'))
            {
                _Connection.Error(_Command, "This nick cannot be used");
                return;
            }
            if (_Server.Accounts.Values.Any(a => a != _Connection.Account && !a.IsBot && string.Equals(a.Nick, nick, StringComparison.OrdinalIgnoreCase)))
            {
                _Connection.Error(_Command, "This nick is taken");
                return;
            }
            _Connection.Account.Nick = nick;
            _Connection.Reply(_Command);
            _Server.PushProfile(_Connection.Account);
        }

        public static XElement GiftXml(Account.Gift _Gift)
        {
            return Xml.El("GIFT", "ID", _Gift.ID, "TYPEID", _Gift.TypeID, "FROMID", _Gift.FromID, "DAILY_BONUS", _Gift.DailyBonus);
        }

        private static int Progress(Account _Account, ulong _ID)
        {
            return _ID == 5 ? _Account.Buddies.Count : _Account.Games;
        }

        private static XElement AchievementXml(Account _Account, object[] _Type)
        {
            ulong id = (ulong)_Type[0];
            int goal = (int)_Type[3];
            return Xml.El("ACHIEVEMENT", "ID", id, "NAME", _Type[1], "ICON", id, "DESCR", _Type[2],
                "PROGRESS", Math.Min(goal, Progress(_Account, id)), "MAX", goal, "ACHIEVED", Progress(_Account, id) >= goal, "GAME_ID", 0);
        }

        // Newly reached achievements are pushed (NOTIFY="achievement").
        public static void CheckAchievements(Server _Server, Account _Account)
        {
            foreach (object[] type in AchievementTypes)
            {
                ulong id = (ulong)type[0];
                if (Progress(_Account, id) >= (int)type[3] && _Account.Achievements.Add(id))
                    _Server.SendToAccount(_Account, Xml.Push("achievement", 0, new object[] { AchievementXml(_Account, type) }));
            }
        }
    }
}
