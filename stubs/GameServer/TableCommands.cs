// Stand-in for the game server: the lobby (table lists, play now, private tables, tournaments) and the commands of a seat.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace GameServer
{
    public static class TableCommands
    {
        private static readonly string[] BotNames = { "Ace", "Bluffer", "Chipper", "Dealer Dan", "Flopsy", "Gambit", "Hold'em Holly", "Jack", "Kicker", "Lucky", "Maverick", "Nuts", "Queenie", "River Rat", "Shark", "Tilt" };

        public static void Register(Server _Server)
        {
            _Server.On("DESKS", (c, cmd) => c.Reply(cmd, new XElement("DESKS", Filter(_Server, cmd).Select(t => t.ToXml(c.Account)))));
            _Server.On("DESK", (c, cmd) => WithTable(_Server, c, cmd, t => c.Reply(cmd, t.ToXml(c.Account))));
            _Server.On("DESKSINFO", (c, cmd) => DesksInfo(_Server, c, cmd));
            _Server.On("SEARCHUSER", (c, cmd) => SearchUser(_Server, c, cmd));
            _Server.On("SHOWTABLESFORME", (c, cmd) => c.Reply(cmd, Xml.El("CATEGORY", "ID", SuggestedType(_Server, c.Account))));
            _Server.On("CREATEPRIVATEDESK", (c, cmd) => CreatePrivate(_Server, c, cmd));
            _Server.On("PLAY_NOW", (c, cmd) => PlayNow(_Server, c, cmd));
            _Server.On("TN_PLAYNOW", (c, cmd) => TournamentPlayNow(_Server, c, cmd));
            _Server.On("OBSERVE", (c, cmd) => WithTable(_Server, c, cmd, t =>
            {
                t.Observers.Add(c);
                c.Reply(cmd, t.StateXml());
            }));
            _Server.On("JOIN", (c, cmd) => WithTable(_Server, c, cmd, t => Join(_Server, c, cmd, t)));
            _Server.On("STANDUP", (c, cmd) => WithTable(_Server, c, cmd, t =>
            {
                t.Leave(c.Account);
                c.Reply(cmd);
            }));
            _Server.On("LEAVEDESK", (c, cmd) => WithTable(_Server, c, cmd, t =>
            {
                t.Leave(c.Account);
                t.Observers.Remove(c);
                c.Reply(cmd);
            }));
            _Server.On("SITOUT", (c, cmd) => WithSeat(_Server, c, cmd, (t, s) =>
            {
                t.SetSitOut(s, true);
                c.Reply(cmd, Xml.El("SITOUT", "TIME", 60));
            }));
            _Server.On("RESTORE", (c, cmd) => Restore(_Server, c, cmd));
            _Server.On("SET_POKER_MONEY", (c, cmd) => WithSeat(_Server, c, cmd, (t, s) => AddChips(_Server, c, cmd, t, s)));
            _Server.On("NEED_TIMEOUT", (c, cmd) => WithTable(_Server, c, cmd, t => t.ExtraTime(c.Account)));
            foreach (string verb in new[] { "CHECK", "CALL", "FOLD", "BET", "RAISE" })
            {
                string action = verb;
                _Server.On(verb, (c, cmd) => WithSeat(_Server, c, cmd, (t, s) => t.Act(s, action, cmd.Long('m'))));
            }
            _Server.On("SBLIND", (c, cmd) => WithTable(_Server, c, cmd, t => t.OnBlind(c.Account, true)));
            _Server.On("BBLIND", (c, cmd) => WithTable(_Server, c, cmd, t => t.OnBlind(c.Account, false)));
            _Server.On("ANTE", (c, cmd) => { }); // the tables here play without antes
            _Server.On("CHAT_ADD", (c, cmd) => WithTable(_Server, c, cmd, t => Chat(_Server, c, cmd, t)));
        }

        // The lobby: per desk type a nine-seat and a five-seat fast table, with computer players at them.
        public static void CreateLobby(Server _Server)
        {
            _Server.Tables.Clear();
            for (int i = 0; i < Catalog.DeskTypes.Length; i++)
            {
                foreach (int places in new[] { 9, 5 })
                {
                    PokerTable table = NewTable(_Server, places, i);
                    table.Speed = places == 5 ? 1 : 0;
                    table.Vip = i == Catalog.DeskTypes.Length - 1 && places == 5;
                    AddBots(_Server, table, 1 + _Server.Random.Next(Math.Min(4, places - 2)));
                }
            }
        }

        private static PokerTable NewTable(Server _Server, int _Places, int _DeskType)
        {
            long[] type = Catalog.DeskTypes[Math.Max(0, Math.Min(_DeskType, Catalog.DeskTypes.Length - 1))];
            PokerTable table = new PokerTable(_Server, _Server.NextID(), _Places, type[0]) { BigBlind = type[1], MinBuyin = type[2], MaxBuyin = type[3] };
            _Server.Tables[table.ID] = table;
            return table;
        }

        private static void AddBots(Server _Server, PokerTable _Table, int _Count)
        {
            for (int i = 0; i < _Count; i++)
            {
                int place = _Table.FreePlace(_Server.Random.Next(_Table.Places));
                if (place < 0)
                    return;
                Account bot = _Server.CreateAccount(BotNames[_Server.Random.Next(BotNames.Length)], true);
                bot.Level = 1 + _Server.Random.Next(30);
                _Table.Sit(bot, place, _Table.Tournament ? _Table.MinBuyin : _Table.MinBuyin * 5);
            }
        }

        private static void WithTable(Server _Server, Connection _Connection, Command _Command, Action<PokerTable> _Action)
        {
            PokerTable table;
            if (_Server.Tables.TryGetValue(_Command.ULong('d'), out table))
                _Action(table);
            else
                _Connection.Error(_Command, "No such table");
        }

        private static void WithSeat(Server _Server, Connection _Connection, Command _Command, Action<PokerTable, Seat> _Action)
        {
            WithTable(_Server, _Connection, _Command, t =>
            {
                Seat seat = t.SeatOf(_Connection.Account);
                if (seat != null)
                    _Action(t, seat);
                else
                    _Connection.Error(_Command, "You are not seated at this table");
            });
        }

        // DESKS -c -p -e -g -w [-b|-a] -v: seats, fullness (0 empty, 1 full, 2 the rest), speed, VIP, stake or difficulty.
        private static IEnumerable<PokerTable> Filter(Server _Server, Command _Command)
        {
            int places = _Command.Int('p');
            string[] fill = _Command.Raw('e', "0|1|2").Split('|');
            string[] speeds = _Command.Raw('g', "0|1").Split('|');
            int vip = _Command.Int('w', 2);
            long stake = _Command.Long('b');
            int difficulty = _Command.Int('a');
            int count = _Command.Int('c', 20);
            IEnumerable<PokerTable> tables = _Server.Tables.Values.Where(t => !t.Private && !t.Tournament);
            tables = tables.Where(t => places == 0 || t.Places == places);
            tables = tables.Where(t => fill.Contains(t.PlayerCount == 0 ? "0" : t.PlayerCount == t.Places ? "1" : "2"));
            tables = tables.Where(t => speeds.Contains(t.Speed.ToString()));
            tables = tables.Where(t => vip == 2 || (vip == 1) == t.Vip);
            if (stake > 0)
                tables = tables.Where(t => t.SmallBlind == stake || t.BigBlind == stake);
            if (difficulty > 0)
                tables = tables.Where(t => Difficulty(t) == difficulty);
            return tables.OrderBy(t => t.SmallBlind).ThenBy(t => t.ID).Take(count > 0 ? count : int.MaxValue).ToList();
        }

        // Desk types 0-1 are easy (-a1), 2 normal (-a2), 3-4 hard (-a3).
        private static int Difficulty(PokerTable _Table)
        {
            int type = Array.FindIndex(Catalog.DeskTypes, d => d[0] == _Table.SmallBlind);
            return type <= 1 ? 1 : type == 2 ? 2 : 3;
        }

        private static int SuggestedType(Server _Server, Account _Account)
        {
            long money = _Account.Chips;
            int best = 0;
            for (int i = 0; i < Catalog.DeskTypes.Length; i++)
                if (money >= Catalog.DeskTypes[i][2] * 2)
                    best = i;
            return best;
        }

        // DESKSINFO -lSRV:ID,SRV:ID
        private static void DesksInfo(Server _Server, Connection _Connection, Command _Command)
        {
            XElement desks = new XElement("DESKS");
            foreach (string item in _Command.Raw('l').Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
            {
                PokerTable table;
                ulong id;
                if (ulong.TryParse(item.Substring(item.LastIndexOf(':') + 1), out id) && _Server.Tables.TryGetValue(id, out table))
                    desks.Add(table.ToXml(_Connection.Account));
            }
            _Connection.Reply(_Command, desks);
        }

        // SEARCHUSER -pID,ID: the table each of these players sits at.
        private static void SearchUser(Server _Server, Connection _Connection, Command _Command)
        {
            XElement desks = new XElement("DESKS");
            HashSet<PokerTable> found = new HashSet<PokerTable>();
            foreach (string item in _Command.Raw('p').Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
            {
                ulong id;
                Account account = ulong.TryParse(item, out id) ? _Server.FindAccount(id) : null;
                if (account == null)
                    continue;
                PokerTable table = _Server.Tables.Values.FirstOrDefault(t => !t.Tournament && t.SeatOf(account) != null);
                if (table != null && found.Add(table))
                    desks.Add(table.ToXml(_Connection.Account));
            }
            _Connection.Reply(_Command, desks);
        }

        // CREATEPRIVATEDESK [-b{minBet}] [-a{difficulty+1}] -n{places} [-s{speed}]
        private static void CreatePrivate(Server _Server, Connection _Connection, Command _Command)
        {
            int places = _Command.Int('n', 9) <= 5 ? 5 : 9;
            int type = 0;
            long stake = _Command.Long('b');
            if (stake > 0)
                type = Math.Max(0, Array.FindLastIndex(Catalog.DeskTypes, d => d[0] <= stake || d[1] <= stake));
            else if (_Command.Has('a'))
                type = new[] { 0, 0, 2, 3 }[Math.Max(0, Math.Min(3, _Command.Int('a')))];
            PokerTable table = NewTable(_Server, places, type);
            table.Private = true;
            table.OwnerID = _Connection.Account.ID;
            table.Speed = _Command.Int('s');
            AddBots(_Server, table, 2);
            _Connection.Reply(_Command, Xml.El("DESK", "ID", table.ID));
        }

        // PLAY_NOW -i{playerId}: a public table with a free seat the player can afford, told by the "playnow" push.
        private static void PlayNow(Server _Server, Connection _Connection, Command _Command)
        {
            Account account = _Connection.Account;
            PokerTable table = _Server.Tables.Values.Where(t => !t.Private && !t.Tournament && !t.Vip && t.FreePlace(-1) >= 0 && t.MinBuyin <= account.Chips)
                .OrderByDescending(t => t.SmallBlind).ThenByDescending(t => t.PlayerCount).FirstOrDefault();
            if (table == null)
            {
                _Connection.Error(_Command, "No table for you now");
                _Connection.Push("playnow", Xml.El("PLAYNOW", "STATUS", "ERROR"));
                return;
            }
            _Connection.Reply(_Command, new XAttribute("insType", 0), new XAttribute("id", table.ID), new XAttribute("method", "playnow"),
                new XAttribute("minPlayers", 2), new XAttribute("smallBlind", table.SmallBlind), new XAttribute("fee", 0), new XAttribute("insID", 0));
            _Connection.Push("playnow", Xml.El("PLAYNOW", "STATUS", "OK", table.ToXml(account)));
        }

        // TN_PLAYNOW -b{buyIn} (sit'n'go) or -t{round 0..2} (shootout): pays the entry and seats the player at a tournament
        // table with computer players, told by the "tn_playnow" push.
        private static void TournamentPlayNow(Server _Server, Connection _Connection, Command _Command)
        {
            Account account = _Connection.Account;
            long buyIn = 0, fee = 0, gold = 0;
            int round = 0;
            if (_Command.Has('t'))
            {
                round = Math.Max(0, Math.Min(Catalog.Shootout.Length - 1, _Command.Int('t'))) + 1;
                if (round > 1 && account.ShootoutLevel != round + 2)
                {
                    _Connection.Error(_Command, "Only those who went on from round " + (round - 1) + " play this round");
                    return;
                }
                buyIn = Catalog.Shootout[round - 1][0];
                gold = Catalog.Shootout[round - 1][1];
            }
            else
            {
                long[] row = Catalog.SitNGo.FirstOrDefault(r => r[0] == _Command.Long('b'));
                if (row == null)
                {
                    _Connection.Error(_Command, "No such tournament");
                    return;
                }
                buyIn = row[0];
                fee = row[1];
            }
            if (account.Chips < buyIn + fee || account.Gold < gold)
            {
                _Connection.Error(_Command, "Not enough money for the entry");
                return;
            }
            account.Chips -= buyIn + fee;
            account.Gold -= gold;
            PokerTable table = NewTable(_Server, 5, 0);
            table.SmallBlind = 10;
            table.BigBlind = 20;
            table.MinBuyin = table.MaxBuyin = _Server.TournamentChips;
            table.TnBuyin = buyIn;
            table.TnFee = fee;
            table.TnRound = round;
            table.TnPlayer = account;
            // The server seats the entrant itself (the client's tournament table has no seat buttons).
            table.Sit(account, 0, table.MinBuyin);
            AddBots(_Server, table, 4);
            _Connection.Reply(_Command);
            _Server.PushBalance(account);
            _Connection.Push("tn_playnow", Xml.El("PLAYNOW", "STATUS", "OK", table.ToXml(account)));
        }

        // JOIN -d{desk} -p{place, 0-based} -m{buy-in}: answers STATE D_PLACE (1-based, as PLAYER D_PLACE).
        private static void Join(Server _Server, Connection _Connection, Command _Command, PokerTable _Table)
        {
            Account account = _Connection.Account;
            Seat seat = _Table.SeatOf(account);
            if (seat != null)
            {
                _Table.Observers.Add(_Connection);
                _Connection.Reply(_Command, Xml.El("STATE", "D_PLACE", seat.Place + 1));
                return;
            }
            if (_Table.Tournament && _Table.TnPlayer != account)
            {
                _Connection.Error(_Command, "This tournament table is full");
                return;
            }
            int place = _Table.FreePlace(_Command.Int('p', -1));
            if (place < 0)
            {
                _Connection.Error(_Command, "The table is full");
                return;
            }
            long buyIn = _Table.Tournament ? _Table.MinBuyin : _Command.Long('m', _Table.MinBuyin);
            if (!_Table.Tournament)
            {
                if (buyIn <= 0)
                    buyIn = _Table.MinBuyin;
                buyIn = Math.Min(Math.Max(buyIn, _Table.MinBuyin), _Table.MaxBuyin);
                if (account.Chips < buyIn)
                    buyIn = account.Chips;
                if (buyIn < _Table.BigBlind)
                {
                    _Connection.Error(_Command, "Not enough chips");
                    return;
                }
                account.Chips -= buyIn;
            }
            _Table.Observers.Add(_Connection);
            _Connection.Reply(_Command, Xml.El("STATE", "D_PLACE", place + 1));
            _Table.Sit(account, place, buyIn);
            _Server.PushBalance(account);
            BuddyCommands.NotifyStatus(_Server, account);
        }

        private static void AddChips(Server _Server, Connection _Connection, Command _Command, PokerTable _Table, Seat _Seat)
        {
            // At most what the balance pays and what keeps the seat within the table's maximum buy-in.
            long amount = Math.Min(_Command.Long('m'), Math.Min(_Connection.Account.Chips, _Table.MaxBuyin - _Seat.Stack - _Seat.PendingChips));
            if (_Table.Tournament || amount <= 0)
            {
                _Connection.Error(_Command, "These chips cannot be added");
                return;
            }
            _Connection.Account.Chips -= amount;
            _Table.AddChips(_Seat, amount);
            _Connection.Reply(_Command);
            _Server.PushBalance(_Connection.Account);
        }

        // RESTORE: back from sitting out at the table the player sits out at.
        private static void Restore(Server _Server, Connection _Connection, Command _Command)
        {
            foreach (PokerTable table in _Server.Tables.Values)
            {
                Seat seat = table.SeatOf(_Connection.Account);
                if (seat == null)
                    continue;
                table.SetSitOut(seat, false);
                XElement board = new XElement("BOARD", table.StateXml().Element("CARDS"));
                _Connection.Reply(_Command, new XAttribute("sitOut", "0"), table.ToXml(_Connection.Account), board);
                return;
            }
            _Connection.Error(_Command, "You are not seated");
        }

        // CHAT_ADD -d{desk} -t{text}: the line goes to everybody at the desk as a CHAT desk push.
        private static void Chat(Server _Server, Connection _Connection, Command _Command, PokerTable _Table)
        {
            string text = _Command.Text('t').Trim();
            if (text.Length == 0)
            {
                _Connection.Error(_Command, "Empty message");
                return;
            }
            if (text.Length > 200)
                text = text.Substring(0, 200);
            Account account = _Connection.Account;
            _Connection.Reply(_Command);
            _Table.Observers.Add(_Connection);
            _Table.Broadcast(Xml.El("CHAT", "PID", account.ID, "NICK", account.Nick, "AVATAR", account.Avatar, "VALUE", text, "DATE", Xml.UnixSeconds(DateTime.UtcNow)));
        }
    }
}
