// Stand-in for the game server: keep-alive, quit, and the login family (guest, e-mail/password, registration, password reset, auth token).
using System;
using System.Xml.Linq;

namespace GameServer
{
    public static class LoginCommands
    {
        public static void Register(Server _Server)
        {
            _Server.On("GETTIME", (c, cmd) => c.Reply(cmd, Xml.El("TIME", "VALUE", (ulong)DateTimeOffset.UtcNow.ToUnixTimeMilliseconds())));
            _Server.On("QUIT", (c, cmd) => Quit(_Server, c, cmd));
            _Server.On("LOGINGUEST", (c, cmd) => Guest(_Server, c, cmd));
            _Server.On("LOGIN", (c, cmd) => Password(_Server, c, cmd));
            _Server.On("LOGINTOKEN", (c, cmd) => Token(_Server, c, cmd));
            _Server.On("CREATEPROFILE", (c, cmd) => CreateProfile(_Server, c, cmd));
            _Server.On("RESETPASSWORD", (c, cmd) => ResetPassword(_Server, c, cmd));
            // Social sign-in services are not here: they refuse.
            foreach (string verb in new[] { "LOGINFACEBOOK", "LOGINYAHOO", "LOGINVKONTAKTE", "LOGINTANGO", "LOGINQQ", "LOGINOD", "LOGINPOKERISTAPI" })
                _Server.On(verb, (c, cmd) => c.Error(cmd, "This sign-in service is not available"));
        }

        // LOGINGUEST -n{guest login}: -n is empty on a device's first guest login, else the LOGIN name given last time.
        private static void Guest(Server _Server, Connection _Connection, Command _Command)
        {
            string login = _Command.Text('n');
            Account account = null;
            foreach (Account a in _Server.Accounts.Values)
                if (!a.IsBot && login.Length > 0 && a.Login == login)
                    account = a;
            bool created = account == null;
            if (created)
            {
                account = _Server.CreateAccount(string.Empty, false);
                account.Nick = "Guest" + account.ID;
            }
            LoggedIn(_Server, _Connection, _Command, account, created);
        }

        private static void Password(Server _Server, Connection _Connection, Command _Command)
        {
            Account account = FindByEmail(_Server, _Command.Text('u'));
            if (account == null || account.Password != _Command.Text('p'))
            {
                _Connection.Error(_Command, "Wrong e-mail or password", "1");
                return;
            }
            LoggedIn(_Server, _Connection, _Command, account, false);
        }

        private static void Token(Server _Server, Connection _Connection, Command _Command)
        {
            string token = _Command.Raw('t');
            foreach (Account account in _Server.Accounts.Values)
                if (!account.IsBot && token.Length > 0 && account.Token == token)
                {
                    LoggedIn(_Server, _Connection, _Command, account, false);
                    return;
                }
            _Connection.Error(_Command, "The session has expired", "7");
        }

        // ERROR_IDs are the client's LOGIN_ERROR_<id> texts (1 wrong password, 3 e-mail taken, 7 session expired);
        // errors without one show MSG.
        // CREATEPROFILE -u{e-mail} -p{password} -n{nick}: registers and signs the link in with the new account.
        private static void CreateProfile(Server _Server, Connection _Connection, Command _Command)
        {
            string email = _Command.Text('u').Trim();
            string password = _Command.Text('p');
            string nick = _Command.Text('n').Trim();
            if (email.IndexOf('@') <= 0 || email.IndexOf('@') == email.Length - 1)
                _Connection.Error(_Command, "Bad e-mail");
            else if (password.Length < 3)
                _Connection.Error(_Command, "Bad password");
            else if (FindByEmail(_Server, email) != null)
                _Connection.Error(_Command, "This e-mail is already registered", "3");
            else
            {
                Account account = _Connection.Account;
                // A guest that registers keeps its account and money.
                if (account == null || account.Email.Length > 0)
                    account = _Server.CreateAccount(nick.Length > 0 ? nick : email.Substring(0, email.IndexOf('@')), false);
                else if (nick.Length > 0)
                    account.Nick = nick;
                account.Email = email;
                account.Password = password;
                account.Login = email;
                _Connection.Reply(_Command);
            }
        }

        // RESETPASSWORD -u{e-mail}: a real server mails a new password; here the account only has to exist.
        private static void ResetPassword(Server _Server, Connection _Connection, Command _Command)
        {
            if (FindByEmail(_Server, _Command.Text('u')) == null)
                _Connection.Error(_Command, "No account has this e-mail");
            else
                _Connection.Reply(_Command);
        }

        private static Account FindByEmail(Server _Server, string _Email)
        {
            foreach (Account account in _Server.Accounts.Values)
                if (account.Email.Length > 0 && string.Equals(account.Email, _Email.Trim(), StringComparison.OrdinalIgnoreCase))
                    return account;
            return null;
        }

        private static void LoggedIn(Server _Server, Connection _Connection, Command _Command, Account _Account, bool _Created)
        {
            Connection previous = _Account.Connection;
            if (_Connection.Account != null && _Connection.Account != _Account && _Connection.Account.Connection == _Connection)
                _Connection.Account.Connection = null;
            _Connection.Account = _Account;
            _Account.Connection = _Connection;
            _Account.LastLogin = DateTime.UtcNow;
            // One session per account: the older link is told and dropped.
            if (previous != null && previous != _Connection && !previous.Closed)
            {
                previous.Push("crosslogin");
                previous.Account = null;
                previous.Close();
            }
            if (_Account.TransferDay != DateTime.UtcNow.Date)
            {
                _Account.TransferDay = DateTime.UtcNow.Date;
                _Account.TransferredToday = 0;
            }
            // Everyday lottery: a player who has claimed today's daily bonus wins a prize on the next
            // login that day, credited to the balance and told in LOTPRIZE.
            long prize = 0;
            if (_Account.BonusClaimed && _Account.BonusDate == DateTime.UtcNow.Date && _Account.EverydayPrizeDay != DateTime.UtcNow.Date)
            {
                _Account.EverydayPrizeDay = DateTime.UtcNow.Date;
                prize = EverydayLotteryPrize;
                _Account.Chips += prize;
            }
            _Connection.Reply(_Command, LoginPayload(_Server, _Account, _Created, prize));
            if (_Account.GiftOfferDay != DateTime.UtcNow.Date)
            {
                _Account.GiftOfferDay = DateTime.UtcNow.Date;
                ShopCommands.OfferGift(_Server, _Account);
            }
            BuddyCommands.NotifyStatus(_Server, _Account);
        }

        public const long EverydayLotteryPrize = 1000;

        public static object[] LoginPayload(Server _Server, Account _Account, bool _Created, long _LotteryPrize = 0)
        {
            Catalog catalog = _Server.Catalog;
            XElement quests = new XElement("DAILY_QUESTS");
            foreach (Account.Quest quest in _Account.Quests)
                quests.Add(quest.ToXml());
            XElement code = Xml.El("CODE", "AUTH_TOKEN", _Account.Token, "SERVERID", "1", "VALUE", 1, "ESSENTIAL", 0, "UPDATE_URL", "",
                "LOTPRIZE", _LotteryPrize, "FBPRIZE", 0, "MAX_LOTTERY_VALUE", 10000, quests);
            ShopCommands.RollBonusDay(_Account);
            if (!_Account.BonusClaimed)
                code.Add(catalog.DailyBonusXml(_Account));
            XElement desks = new XElement("DESKS");
            foreach (PokerTable table in _Server.Tables.Values)
                if (table.SeatOf(_Account) != null)
                    desks.Add(table.ToXml(_Account));
            return new object[]
            {
                code,
                Xml.El("SOCIAL", "BIGAVATAR", "", "CREATED", _Created),
                _Server.PlayerXml(_Account, "PLAYER", _Account),
                catalog.DeskTypesXml(),
                desks,
                catalog.GiftsXml(),
                catalog.GamesXml(),
                catalog.SitNGoXml(),
                catalog.ShootoutXml(),
                new XElement("AB")
            };
        }

        // QUIT leaves the tables (after the hand); QUIT -r1 is a reconnect and keeps the seats.
        private static void Quit(Server _Server, Connection _Connection, Command _Command)
        {
            Account account = _Connection.Account;
            if (account != null && _Command.Raw('r') != "1")
                foreach (PokerTable table in new System.Collections.Generic.List<PokerTable>(_Server.Tables.Values))
                    if (table.SeatOf(account) != null)
                        table.Leave(account);
            _Connection.Close();
        }
    }
}
