// Stand-in for the game server: message threads (list, read, post, remove) and the "message" event to the other players.
using System;
using System.Linq;
using System.Xml.Linq;

namespace GameServer
{
    public static class MessageCommands
    {
        public static void Register(Server _Server)
        {
            _Server.On("GETMESSAGETHREADS", (c, cmd) => c.Reply(cmd, new XElement("MSGTHREADS",
                Visible(_Server, c.Account).OrderByDescending(t => t.Date).Select(t => t.ToXml(_Server, c.Account, false, 0)))));
            _Server.On("GETMESSAGETHREAD", (c, cmd) =>
            {
                MessageThread thread = Visible(_Server, c.Account).FirstOrDefault(t => t.ID == cmd.ULong('t'));
                if (thread == null)
                {
                    c.Error(cmd, "No such thread");
                    return;
                }
                c.Reply(cmd, thread.ToXml(_Server, c.Account, true, cmd.ULong('m')));
                MarkRead(thread, c.Account);
            });
            _Server.On("POSTMESSAGE", (c, cmd) => Post(_Server, c, cmd));
            _Server.On("REMOVEMESSAGE", (c, cmd) =>
            {
                foreach (MessageThread thread in _Server.Threads)
                    foreach (MessageThread.Message message in thread.Messages.Where(m => m.ID == cmd.ULong('t')))
                        message.DeletedFor.Add(c.Account.ID);
                c.Reply(cmd);
            });
            _Server.On("REMOVEMESSAGETHREAD", (c, cmd) =>
            {
                c.Account.HiddenThreads.Add(cmd.ULong('t'));
                c.Reply(cmd);
            });
        }

        private static System.Collections.Generic.IEnumerable<MessageThread> Visible(Server _Server, Account _Account)
        {
            return _Server.Threads.Where(t => t.Players.Contains(_Account.ID) && !_Account.HiddenThreads.Contains(t.ID));
        }

        private static void MarkRead(MessageThread _Thread, Account _Account)
        {
            if (_Thread.Messages.Count > 0)
                _Thread.LastRead[_Account.ID] = _Thread.Messages.Max(m => m.ID);
        }

        // POSTMESSAGE -p{player} or -t{thread}, -s{text}: replies with the whole updated thread.
        private static void Post(Server _Server, Connection _Connection, Command _Command)
        {
            Account self = _Connection.Account;
            string text = _Command.Text('s');
            MessageThread thread;
            if (_Command.Has('t'))
                thread = _Server.Threads.FirstOrDefault(t => t.ID == _Command.ULong('t') && t.Players.Contains(self.ID));
            else
            {
                Account other = _Server.FindAccount(_Command.ULong('p'));
                if (other == null || other == self)
                {
                    _Connection.Error(_Command, "No such player");
                    return;
                }
                thread = Between(_Server, self, other);
            }
            if (thread == null)
            {
                _Connection.Error(_Command, "No such thread");
                return;
            }
            self.HiddenThreads.Remove(thread.ID);
            MessageThread.Message message = null;
            if (text.Length > 0)
            {
                message = new MessageThread.Message { ID = _Server.NextID(), ThreadID = thread.ID, PlayerID = self.ID, Text = text, Date = DateTime.UtcNow };
                thread.Messages.Add(message);
            }
            MarkRead(thread, self);
            _Connection.Reply(_Command, thread.ToXml(_Server, self, true, 0));
            if (message != null)
                Deliver(_Server, thread, message);
        }

        // _From writes _Text to _To (the thread between them, started when missing); also how a player not at this client writes (tests).
        public static void Post(Server _Server, Account _From, Account _To, string _Text)
        {
            MessageThread thread = Between(_Server, _From, _To);
            _From.HiddenThreads.Remove(thread.ID);
            MessageThread.Message message = new MessageThread.Message { ID = _Server.NextID(), ThreadID = thread.ID, PlayerID = _From.ID, Text = _Text, Date = DateTime.UtcNow };
            thread.Messages.Add(message);
            MarkRead(thread, _From);
            Deliver(_Server, thread, message);
        }

        private static MessageThread Between(Server _Server, Account _Self, Account _Other)
        {
            MessageThread thread = _Server.Threads.FirstOrDefault(t => t.Players.Count == 2 && t.Players.Contains(_Self.ID) && t.Players.Contains(_Other.ID));
            if (thread == null)
            {
                thread = new MessageThread { ID = _Server.NextID() };
                thread.Players.Add(_Self.ID);
                thread.Players.Add(_Other.ID);
                _Server.Threads.Add(thread);
            }
            return thread;
        }

        // The "message" event to everyone in the thread, the writer too (his client shows the message from it).
        private static void Deliver(Server _Server, MessageThread _Thread, MessageThread.Message _Message)
        {
            foreach (ulong id in _Thread.Players)
            {
                Account other = _Server.FindAccount(id);
                if (other == null || other.IsBot)
                    continue;
                other.HiddenThreads.Remove(_Thread.ID);
                _Server.PushEvent(other, Xml.El("EVENT", "TYPE", "message", "DATE", Xml.UnixSeconds(_Message.Date), _Message.ToXml()));
            }
        }
    }
}
