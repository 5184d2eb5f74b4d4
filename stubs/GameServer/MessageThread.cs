// Stand-in for the game server: a private message thread between players, kept in memory.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace GameServer
{
    public class MessageThread
    {
        public ulong ID;
        public readonly List<ulong> Players = new List<ulong>();
        public readonly List<Message> Messages = new List<Message>();
        public readonly Dictionary<ulong, ulong> LastRead = new Dictionary<ulong, ulong>();

        public class Message
        {
            public ulong ID, ThreadID, PlayerID;
            public string Text;
            public DateTime Date;
            public readonly HashSet<ulong> DeletedFor = new HashSet<ulong>();

            public XElement ToXml()
            {
                return Xml.El("MSG", "ID", ID, "THREADID", ThreadID, "PID", PlayerID, "DATE", Xml.UnixSeconds(Date), "VALUE", Text);
            }
        }

        public DateTime Date { get { return Messages.Count > 0 ? Messages[Messages.Count - 1].Date : DateTime.UtcNow; } }

        public int Unread(ulong _Player)
        {
            ulong read;
            LastRead.TryGetValue(_Player, out read);
            return Messages.Count(m => m.ID > read && m.PlayerID != _Player && !m.DeletedFor.Contains(_Player));
        }

        // MSGTHREAD (protocol-model2.md); MSGS only when _Messages is given (from message _After on when not 0: the client asks by the id of a message it was told of).
        public XElement ToXml(Server _Server, Account _Viewer, bool _Messages, ulong _After)
        {
            XElement thread = Xml.El("MSGTHREAD", "ID", ID, "READ_LIMIT", 0, "UNREAD", Unread(_Viewer.ID), "COMPLETE", _Messages && _After == 0,
                "DATE", Xml.UnixSeconds(Date),
                new XElement("PLAYERS", Players.Select(_Server.FindAccount).Where(a => a != null).Select(a => BuddyCommands.BuddyXml(_Server, a, _Viewer))));
            if (_Messages)
                thread.Add(new XElement("MSGS", Messages.Where(m => m.ID >= _After && !m.DeletedFor.Contains(_Viewer.ID)).Select(m => m.ToXml())));
            return thread;
        }
    }
}
