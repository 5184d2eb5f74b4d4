// Stand-in for the game server: friends (list, request and accept, remove, find, strangers, online pushes, table invitations).
using System;
using System.Linq;
using System.Xml.Linq;

namespace GameServer
{
    public static class BuddyCommands
    {
        public static void Register(Server _Server)
        {
            _Server.On("GETBUDDYLIST", (c, cmd) => c.Reply(cmd, new XElement("BLST",
                c.Account.Buddies.Select(_Server.FindAccount).Where(a => a != null).Select(a => BuddyXml(_Server, a, c.Account)))));
            _Server.On("GETSTRANGERS", (c, cmd) => c.Reply(cmd, new XElement("STRANGERS",
                c.Account.Recent.Where(id => !c.Account.Buddies.Contains(id)).Select(_Server.FindAccount).Where(a => a != null).Select(a => BuddyXml(_Server, a, c.Account)))));
            _Server.On("FINDUSERS", (c, cmd) => FindUsers(_Server, c, cmd));
            _Server.On("ADDBUDDY", (c, cmd) => AddBuddy(_Server, c, cmd));
            _Server.On("ACCEPTBUDDY", (c, cmd) => AcceptBuddy(_Server, c, cmd));
            _Server.On("REMOVE_BUDDY", (c, cmd) =>
            {
                Account other = _Server.FindAccount(cmd.ULong('i'));
                c.Account.Buddies.Remove(cmd.ULong('i'));
                if (other != null)
                    other.Buddies.Remove(c.Account.ID);
                c.Reply(cmd);
            });
            _Server.On("INVITE_BUDDY", (c, cmd) => Invite(_Server, c, cmd));
            _Server.On("ADD_FRIENDS", (c, cmd) => c.Error(cmd, "Social networks are not available"));
            _Server.On("ADDTANGOFRIENDS", (c, cmd) => { });
        }

        public static XElement BuddyXml(Server _Server, Account _Account, Account _Viewer)
        {
            return _Server.PlayerXml(_Account, "BDY", _Viewer);
        }

        // FINDUSERS -i{id} or -q{text}: by id, or nick (part of it) or e-mail.
        private static void FindUsers(Server _Server, Connection _Connection, Command _Command)
        {
            XElement players = new XElement("PLAYERS");
            if (_Command.Has('i'))
            {
                Account account = _Server.FindAccount(_Command.ULong('i'));
                if (account != null)
                    players.Add(BuddyXml(_Server, account, _Connection.Account));
            }
            else
            {
                string query = _Command.Text('q').Trim();
                if (query.Length > 0)
                    foreach (Account account in _Server.Accounts.Values.Where(a => a.Nick.IndexOf(query, StringComparison.OrdinalIgnoreCase) >= 0 ||
                        string.Equals(a.Email, query, StringComparison.OrdinalIgnoreCase)).Take(50))
                        players.Add(BuddyXml(_Server, account, _Connection.Account));
            }
            _Connection.Reply(_Command, players);
        }

        // ADDBUDDY -p{id}: CODE VALUE 1 = request sent, 2 = already friends, 3 = already asked. A computer player accepts at once.
        private static void AddBuddy(Server _Server, Connection _Connection, Command _Command)
        {
            Account self = _Connection.Account;
            Account other = _Server.FindAccount(_Command.ULong('p'));
            if (other == null || other == self)
            {
                _Connection.Error(_Command, other == null ? "No such player" : "You cannot add yourself", other == null ? "1" : "2");
                return;
            }
            if (self.Buddies.Contains(other.ID))
            {
                _Connection.Reply(_Command, Xml.El("CODE", "VALUE", 2));
                return;
            }
            if (other.Events.Any(e => (string)e.Node.Attribute("TYPE") == "friendship_request" && (ulong?)e.Node.Element("PLAYER")?.Attribute("ID") == self.ID))
            {
                _Connection.Reply(_Command, Xml.El("CODE", "VALUE", 3));
                return;
            }
            _Connection.Reply(_Command, Xml.El("CODE", "VALUE", 1));
            if (other.IsBot)
                MakeFriends(_Server, self, other);
            else
                RequestFriendship(_Server, self, other);
        }

        // The friendship_request event (PLAYER, the one asking) to _Other; also how a player not at this client asks (tests).
        public static void RequestFriendship(Server _Server, Account _Self, Account _Other)
        {
            _Server.PushEvent(_Other, Xml.El("EVENT", "TYPE", "friendship_request", "DATE", Xml.UnixSeconds(DateTime.UtcNow), BuddyXml(_Server, _Self, null).WithName("PLAYER")));
        }

        // ACCEPTBUDDY -e{event id of the friendship request}
        private static void AcceptBuddy(Server _Server, Connection _Connection, Command _Command)
        {
            Account self = _Connection.Account;
            Account.UserEvent request = self.Events.FirstOrDefault(e => e.ID == _Command.ULong('e') && (string)e.Node.Attribute("TYPE") == "friendship_request");
            Account other = request == null ? null : _Server.FindAccount((ulong)request.Node.Element("PLAYER").Attribute("ID"));
            if (other == null)
            {
                _Connection.Error(_Command, "No such friendship request");
                return;
            }
            self.Events.Remove(request);
            _Connection.Reply(_Command);
            MakeFriends(_Server, other, self);
        }

        // _Asker gets the accepted_as_buddy event with the new friend.
        private static void MakeFriends(Server _Server, Account _Asker, Account _Friend)
        {
            _Asker.Buddies.Add(_Friend.ID);
            _Friend.Buddies.Add(_Asker.ID);
            if (!_Asker.IsBot)
                _Server.PushEvent(_Asker, Xml.El("EVENT", "TYPE", "accepted_as_buddy", "DATE", Xml.UnixSeconds(DateTime.UtcNow), "SOCIAL", false,
                    BuddyXml(_Server, _Friend, null).WithName("PLAYER")));
            ProfileCommands.CheckAchievements(_Server, _Asker);
            ProfileCommands.CheckAchievements(_Server, _Friend);
        }

        // INVITE_BUDDY -i{player} -d{desk}: the "invitation" push (DESK and PLAYER, the one inviting) to that player.
        private static void Invite(Server _Server, Connection _Connection, Command _Command)
        {
            Account other = _Server.FindAccount(_Command.ULong('i'));
            PokerTable table;
            if (other == null || !_Server.Tables.TryGetValue(_Command.ULong('d'), out table))
            {
                _Connection.Error(_Command, "No such player or table");
                return;
            }
            if (!other.Online)
            {
                _Connection.Error(_Command, other.Nick + " is offline");
                return;
            }
            _Connection.Reply(_Command);
            _Server.SendToAccount(other, Xml.Push("invitation", 0, new object[] { table.ToXml(other), _Server.PlayerXml(_Connection.Account, "PLAYER", null) }));
        }

        // NOTIFY="buddystatus" <ONLINE PLAYER VALUE/> to the online friends of _Account.
        public static void NotifyStatus(Server _Server, Account _Account)
        {
            foreach (ulong id in _Account.Buddies)
            {
                Account friend = _Server.FindAccount(id);
                if (friend != null && !friend.IsBot)
                    _Server.SendToAccount(friend, Xml.Push("buddystatus", 0, new object[] { Xml.El("ONLINE", "PLAYER", _Account.ID, "VALUE", _Account.Online) }));
            }
        }

        private static XElement WithName(this XElement _Element, string _Name)
        {
            _Element.Name = _Name;
            return _Element;
        }
    }
}
