// Stand-in for the game server: listeners on 127.0.0.1 (game TCP, CM resolver, web endpoints), the command dispatcher
// and the in-memory world. Everything the handlers touch runs under Sync.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Xml.Linq;

namespace GameServer
{
    public class Server
    {
        public int Port { get; set; } = 20010;       // game TCP port; 0 picks a free one (read Port after Start)
        public int CmPort { get; set; } = 20011;     // CM resolver (the client asks 20011); 0 = none
        public int HttpPort { get; set; } = 20080;   // web endpoints of PROJECT.xml; 0 = none
        public string Secret { get; set; } = string.Empty;
        public int CompressAbove { get; set; } = 8192; // replies larger than this go out as "Z0" + zlib
        public double BotDelay { get; set; } = 0.6;    // seconds a computer player thinks
        public double TurnTime { get; set; } = 20;     // seconds a person has to act
        public double HandPause { get; set; } = 3;     // seconds between hands
        public long TournamentChips { get; set; } = 1500; // the stack each entrant of a tournament starts with
        public int Seed { get; set; } = Environment.TickCount;
        public bool Verbose { get; set; }

        public readonly object Sync = new object();
        public readonly Dictionary<ulong, Account> Accounts = new Dictionary<ulong, Account>();
        public readonly Dictionary<ulong, PokerTable> Tables = new Dictionary<ulong, PokerTable>();
        public readonly List<MessageThread> Threads = new List<MessageThread>();
        public readonly List<string> SupportForms = new List<string>();   // bodies posted to /client/form (support, complaints)
        public Random Random { get; private set; }
        public Catalog Catalog { get; private set; }

        private readonly Dictionary<string, Action<Connection, Command>> m_Handlers = new Dictionary<string, Action<Connection, Command>>();
        private readonly List<string> m_Received = new List<string>();
        private readonly List<Connection> m_Connections = new List<Connection>();
        private TcpListener m_Listener;
        private WebEndpoints m_Web;
        private Thread m_Clock;
        private volatile bool m_Running;
        private ulong m_NextID = 1000;

        public Server()
        {
            LoginCommands.Register(this);
            ProfileCommands.Register(this);
            BuddyCommands.Register(this);
            MessageCommands.Register(this);
            ShopCommands.Register(this);
            TableCommands.Register(this);
        }

        public void Start()
        {
            Random = new Random(Seed);
            Catalog = new Catalog();
            Accounts.Clear();
            // Player 1 is support (PlayerInfo.SUPPORT_ID): the other side of support threads.
            Accounts[1] = new Account { ID = 1, Nick = "Support", IsBot = true };
            TableCommands.CreateLobby(this);
            m_Listener = new TcpListener(IPAddress.Loopback, Port);
            m_Listener.Start();
            Port = ((IPEndPoint)m_Listener.LocalEndpoint).Port;
            m_Running = true;
            new Thread(AcceptLoop) { IsBackground = true, Name = "GameServer accept" }.Start();
            m_Clock = new Thread(ClockLoop) { IsBackground = true, Name = "GameServer clock" };
            m_Clock.Start();
            m_Web = new WebEndpoints(this);
            m_Web.Start();
        }

        public void Stop()
        {
            m_Running = false;
            try { m_Listener.Stop(); } catch (Exception) { }
            if (m_Web != null)
                m_Web.Stop();
            Connection[] connections;
            lock (m_Connections)
                connections = m_Connections.ToArray();
            foreach (Connection connection in connections)
                connection.Close();
            if (m_Clock != null)
                m_Clock.Join(1000);
        }

        // Every command line received, in order (for tests and the log).
        public string[] Received
        {
            get { lock (m_Received) return m_Received.ToArray(); }
        }

        public void On(string _Verb, Action<Connection, Command> _Handler)
        {
            m_Handlers[_Verb] = _Handler;
        }

        public ulong NextID()
        {
            return ++m_NextID;
        }

        public void Log(string _Text)
        {
            Console.WriteLine(DateTime.Now.ToString("HH:mm:ss.fff") + " " + _Text);
        }

        private void AcceptLoop()
        {
            while (m_Running)
            {
                try
                {
                    Connection connection = new Connection(this, m_Listener.AcceptTcpClient());
                    lock (m_Connections)
                        m_Connections.Add(connection);
                    if (Verbose)
                        Log("connected " + connection.Remote);
                    connection.Start();
                }
                catch (Exception)
                {
                    if (m_Running)
                        Thread.Sleep(50);
                }
            }
        }

        // Tables advance on this clock: computer players, turn time-outs, the pause between hands.
        private void ClockLoop()
        {
            while (m_Running)
            {
                Thread.Sleep(50);
                lock (Sync)
                {
                    try
                    {
                        foreach (PokerTable table in new List<PokerTable>(Tables.Values))
                            table.Tick(DateTime.UtcNow);
                    }
                    catch (Exception e)
                    {
                        Log("clock: " + e);
                    }
                }
            }
        }

        public void Dispatch(Connection _Connection, Command _Command)
        {
            lock (m_Received)
                m_Received.Add(_Command.Line);
            if (Verbose)
                Log("<- " + _Command.Line);
            Action<Connection, Command> handler;
            lock (Sync)
            {
                if (!m_Handlers.TryGetValue(_Command.Verb, out handler))
                {
                    Log("unknown command: " + _Command.Line);
                    _Connection.Error(_Command, "Unknown command " + _Command.Verb);
                    return;
                }
                bool open = _Command.Verb == "GETTIME" || _Command.Verb == "QUIT" || _Command.Verb.StartsWith("LOGIN") || _Command.Verb == "CREATEPROFILE" || _Command.Verb == "RESETPASSWORD";
                if (!open && _Connection.Account == null)
                {
                    _Connection.Error(_Command, "Not logged in");
                    return;
                }
                try
                {
                    handler(_Connection, _Command);
                }
                catch (Exception e)
                {
                    Log("error in " + _Command.Line + ": " + e);
                    _Connection.Error(_Command, e.Message);
                }
            }
        }

        public void OnClosed(Connection _Connection)
        {
            lock (m_Connections)
                m_Connections.Remove(_Connection);
            if (Verbose)
                Log("closed " + _Connection.Remote);
            lock (Sync)
            {
                Account account = _Connection.Account;
                if (account != null && account.Connection == _Connection)
                {
                    account.Connection = null;
                    BuddyCommands.NotifyStatus(this, account);
                }
                foreach (PokerTable table in Tables.Values)
                    table.Observers.Remove(_Connection);
            }
        }

        // Accounts and their money

        public Account FindAccount(ulong _ID)
        {
            Account account;
            return Accounts.TryGetValue(_ID, out account) ? account : null;
        }

        public Account CreateAccount(string _Nick, bool _Bot)
        {
            Account account = new Account { ID = NextID(), Nick = _Nick, IsBot = _Bot, Chips = Catalog.StartChips, Gold = Catalog.StartGold };
            account.Token = Guid.NewGuid().ToString("N");
            account.Login = "guest" + account.ID;
            Accounts[account.ID] = account;
            if (!_Bot)
                Catalog.GiveQuests(this, account);
            return account;
        }

        public long DeskAmount(Account _Account)
        {
            long amount = 0;
            foreach (PokerTable table in Tables.Values)
                amount += table.StackOf(_Account);
            return amount;
        }

        public bool InGame(Account _Account)
        {
            foreach (PokerTable table in Tables.Values)
                if (table.SeatOf(_Account) != null)
                    return true;
            return false;
        }

        public XElement PlayerXml(Account _Account, string _Name, Account _Viewer)
        {
            return _Account.ToXml(_Name, DeskAmount(_Account), InGame(_Account), _Viewer);
        }

        public void SendToAccount(Account _Account, XElement _Frame)
        {
            Connection connection = _Account.Connection;
            if (connection != null && !connection.Closed)
                connection.Send(_Frame);
        }

        // The profile first: its D_AMOUNT (chips on tables) is what the client subtracts from the balance to get what it may spend.
        public void PushBalance(Account _Account)
        {
            PushProfile(_Account);
            SendToAccount(_Account, Xml.Push("balance", 0, new object[] { Xml.El("BALANCE", "AMOUNT", _Account.Chips + DeskAmount(_Account)) }));
        }

        public void PushProfile(Account _Account)
        {
            SendToAccount(_Account, Xml.Push("profile", 0, new object[] { PlayerXml(_Account, "PLAYER", _Account) }));
        }

        // A feed event (NOTIFY="event"); kept until the client deletes it, so GETUSEREVENTS lists it too.
        public void PushEvent(Account _Account, XElement _Event)
        {
            ulong id = NextID();
            _Event.SetAttributeValue("ID", id);
            _Account.Events.Add(new Account.UserEvent { ID = id, Node = _Event });
            SendToAccount(_Account, Xml.Push("event", 0, new object[] { new XElement(_Event) }));
        }
    }
}
