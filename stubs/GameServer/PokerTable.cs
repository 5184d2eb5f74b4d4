// Stand-in for the game server: one Texas hold'em table (seats, computer players, blinds, betting rounds, board, showdown)
// and the NOTIFY="desk" events it sends, in the order the client handles them (protocol-events.md).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace GameServer
{
    public class Seat
    {
        public Account Account;
        public int Place;
        public long Stack;
        public long Bet;       // put in during this betting round
        public long Total;     // put in during this hand
        public bool InHand, Folded, AllIn, Acted, SitOut, LeaveAfterHand, FoldRequested;
        public long PendingChips;
        public List<Card> Cards = new List<Card>();

        public bool CanAct { get { return InHand && !Folded && !AllIn; } }
    }

    public class PokerTable
    {
        public ulong ID;
        public int Places;
        public long SmallBlind, BigBlind, MinBuyin, MaxBuyin;
        public int Speed;
        public bool Vip, Private;
        public ulong OwnerID;
        public long TnBuyin, TnFee;          // the entry of a sit'n'go or shootout table (0 for the shootout rounds bought with gold)
        public int TnRound;                  // shootout round 1..3; 0 = sit'n'go
        public Account TnPlayer;             // the person a tournament table was made for
        public readonly HashSet<Connection> Observers = new HashSet<Connection>();
        public Seat[] Seats;

        private enum Stage { Idle, SmallBlind, BigBlind, Betting, RunOut, Pause, Over }
        private readonly Server m_Server;
        private Stage m_Stage = Stage.Idle;
        private DateTime m_Due = DateTime.MaxValue;
        private Deck m_Deck;
        private readonly List<Card> m_Board = new List<Card>();
        private int m_Street;                // 0 pre-flop, 1 flop, 2 turn, 3 river
        private int m_Dealer = -1, m_Current = -1, m_SmallBlindSeat = -1, m_BigBlindSeat = -1;
        private long m_CurrentBet, m_MinRaise, m_Pot;
        private int m_Hands;

        public bool Tournament { get { return TnBuyin > 0 || TnRound > 0; } }
        public bool GameInProgress { get { return m_Stage != Stage.Idle && m_Stage != Stage.Pause && m_Stage != Stage.Over; } }

        public PokerTable(Server _Server, ulong _ID, int _Places, long _SmallBlind)
        {
            m_Server = _Server;
            ID = _ID;
            Places = _Places;
            SmallBlind = _SmallBlind;
            BigBlind = _SmallBlind * 2;
            MinBuyin = BigBlind * 20;
            MaxBuyin = BigBlind * 200;
            Seats = new Seat[_Places];
        }

        public Seat SeatOf(Account _Account)
        {
            return Seats.FirstOrDefault(s => s != null && s.Account == _Account);
        }

        public long StackOf(Account _Account)
        {
            Seat seat = SeatOf(_Account);
            return seat == null || Tournament ? 0 : seat.Stack;
        }

        public int PlayerCount { get { return Seats.Count(s => s != null); } }

        // Lobby and XML

        public XElement ToXml(Account _Viewer)
        {
            XElement players = new XElement("PLAYERS");
            foreach (Seat seat in Seats)
                if (seat != null)
                    players.Add(SeatXml(seat));
            Seat own = _Viewer != null ? SeatOf(_Viewer) : null;
            XElement desk = Xml.El("DESK", "ID", ID, "SERVERID", "1", "PLACES", Places, "YOUR_BUYIN", own != null ? own.Stack : 0,
                "VIP", Vip, "MIN_BUYIN", MinBuyin, "MAX_BUYIN", MaxBuyin, "GAME_ID", 0, "SBLIND", SmallBlind, "BBLIND", BigBlind,
                "SPEED", Speed, players);
            if (Tournament)
            {
                desk.SetAttributeValue("TN_BUYIN", TnBuyin);
                desk.SetAttributeValue("TN_FEE", TnFee);
            }
            return desk;
        }

        // A seated poker PLAYER: D_PLACE is 1-based, D_AMOUNT the seat's money, T_S_AMOUNT its stake in this round.
        public XElement SeatXml(Seat _Seat)
        {
            XElement player = m_Server.PlayerXml(_Seat.Account, "PLAYER", null);
            player.SetAttributeValue("D_PLACE", _Seat.Place + 1);
            player.SetAttributeValue("D_AMOUNT", _Seat.Stack);
            player.SetAttributeValue("T_S_AMOUNT", _Seat.Bet);
            player.SetAttributeValue("FOLDED", _Seat.Folded ? "1" : "0");
            player.SetAttributeValue("CARDS_COUNT", _Seat.InHand && !_Seat.Folded ? _Seat.Cards.Count : 0);
            player.SetAttributeValue("INGAME", "1");
            return player;
        }

        // The OBSERVE reply: STATE with the seats, the board, the pot and the seat to act.
        public XElement StateXml()
        {
            XElement cards = new XElement("CARDS", m_Board.Select(c => c.ToXml()));
            XElement players = new XElement("PLAYERS");
            foreach (Seat seat in Seats)
                if (seat != null)
                    players.Add(SeatXml(seat));
            return Xml.El("STATE", "PLACES", Places, "DEALER", m_Dealer, "CURRENT", m_Stage == Stage.Betting ? m_Current : -1,
                "TIME", m_Stage == Stage.Betting ? Math.Max(0, (int)(m_Due - DateTime.UtcNow).TotalSeconds) : 0,
                "POT", m_Pot + Seats.Where(s => s != null).Sum(s => s.Bet), "GAME_IN_PROGRESS", GameInProgress, cards, players);
        }

        // Sending

        private IEnumerable<Connection> Audience()
        {
            HashSet<Connection> all = new HashSet<Connection>(Observers.Where(c => !c.Closed));
            foreach (Seat seat in Seats)
                if (seat != null && seat.Account.Connection != null && !seat.Account.Connection.Closed)
                    all.Add(seat.Account.Connection);
            return all;
        }

        public void Broadcast(params object[] _Payload)
        {
            XElement frame = Xml.Push("desk", ID, _Payload);
            foreach (Connection connection in Audience())
                connection.Send(frame);
        }

        private void Common(int _Code, params object[] _Content)
        {
            Broadcast(new XElement("C", Xml.El("M", new object[] { "CODE", _Code }.Concat(_Content).ToArray())));
        }

        private void Tell(Seat _Seat, int _Code, params object[] _Content)
        {
            if (_Seat.Account.Connection != null)
                _Seat.Account.Connection.Send(Xml.Push("desk", ID, new object[] { new XElement("P", Xml.El("M", new object[] { "CODE", _Code }.Concat(_Content).ToArray())) }));
        }

        private object[] ActionAttrs(Seat _Seat, int _Status, long _Amount)
        {
            return new object[] { "PLACE", _Seat.Place, "NICK", _Seat.Account.Nick, "STATUS", _Status, "BET", _Amount, "T_S_AMOUNT", _Seat.Bet, "D_AMOUNT", _Seat.Stack };
        }

        // Seats

        public int FreePlace(int _Wanted)
        {
            if (_Wanted >= 0 && _Wanted < Places && Seats[_Wanted] == null)
                return _Wanted;
            for (int i = 0; i < Places; i++)
                if (Seats[i] == null)
                    return i;
            return -1;
        }

        public Seat Sit(Account _Account, int _Place, long _Stack)
        {
            Seat seat = new Seat { Account = _Account, Place = _Place, Stack = _Stack };
            Seats[_Place] = seat;
            Common(60, "PLACE", _Place, "NICK", _Account.Nick, SeatXml(seat));
            if (m_Stage == Stage.Idle)
                m_Due = DateTime.UtcNow.AddSeconds(1);
            return seat;
        }

        // Stands the account up: folds a live hand and gives the seat's money back.
        public void Leave(Account _Account)
        {
            Seat seat = SeatOf(_Account);
            if (seat == null)
                return;
            if (seat.InHand && GameInProgress)
            {
                // Mid-hand the seat folds (now, or when its turn comes) and goes when the hand is over.
                seat.LeaveAfterHand = true;
                seat.FoldRequested = true;
                if (m_Stage == Stage.Betting && m_Current == seat.Place)
                    Act(seat, "FOLD", 0);
                return;
            }
            Seats[seat.Place] = null;
            if (!Tournament)
                _Account.Chips += seat.Stack + seat.PendingChips;
            Common(30, "PLACE", seat.Place, "NICK", _Account.Nick);
            if (!_Account.IsBot)
                m_Server.PushBalance(_Account);
            if (Tournament && !_Account.IsBot && m_Stage != Stage.Over)
                FinishTournament(_Account, Seats.Count(s => s != null) + 1);
        }

        public void SetSitOut(Seat _Seat, bool _SitOut)
        {
            if (_Seat.SitOut == _SitOut)
                return;
            _Seat.SitOut = _SitOut;
            Common(_SitOut ? 10 : 13, "PLACE", _Seat.Place);
        }

        public void AddChips(Seat _Seat, long _Amount)
        {
            if (_Seat.InHand && GameInProgress)
                _Seat.PendingChips += _Amount;
            else
            {
                _Seat.Stack += _Amount;
                Common(153, "PLACE", _Seat.Place, "AMOUNT", _Seat.Stack);
            }
        }

        public void ExtraTime(Account _Account)
        {
            Seat seat = SeatOf(_Account);
            if (seat != null && m_Stage == Stage.Betting && m_Current == seat.Place)
                m_Due = m_Due.AddSeconds(m_Server.TurnTime);
        }

        // The clock

        public void Tick(DateTime _Now)
        {
            if (_Now < m_Due)
                return;
            switch (m_Stage)
            {
                case Stage.Idle:
                case Stage.Pause:
                    m_Due = DateTime.MaxValue;
                    StartHand();
                    break;
                case Stage.SmallBlind:
                    PostBlind(Seats[m_SmallBlindSeat], true);
                    break;
                case Stage.BigBlind:
                    PostBlind(Seats[m_BigBlindSeat], false);
                    break;
                case Stage.Betting:
                    Seat seat = Seats[m_Current];
                    if (seat.Account.IsBot)
                        Bot(seat);
                    else
                    {
                        Common(170);
                        Act(seat, seat.Bet == m_CurrentBet ? "CHECK" : "FOLD", 0);
                    }
                    break;
                case Stage.RunOut:
                    EndRound();
                    break;
            }
        }

        private List<Seat> Ready()
        {
            return Seats.Where(s => s != null && !s.SitOut && s.Stack > 0 && !s.LeaveAfterHand).ToList();
        }

        private int Next(int _From, Func<Seat, bool> _Which)
        {
            for (int i = 1; i <= Places; i++)
            {
                Seat seat = Seats[(_From + i + Places) % Places];
                if (seat != null && _Which(seat))
                    return seat.Place;
            }
            return -1;
        }

        private void StartHand()
        {
            List<Seat> ready = Ready();
            // Hands are played while a person is seated; computer players alone wait.
            if (ready.Count < 2 || !Seats.Any(s => s != null && !s.Account.IsBot))
            {
                m_Stage = Stage.Idle;
                return;
            }
            m_Hands++;
            if (Tournament && m_Hands % 10 == 0)
            {
                SmallBlind *= 2;
                BigBlind *= 2;
            }
            foreach (Seat seat in Seats)
                if (seat != null)
                {
                    seat.InHand = ready.Contains(seat);
                    seat.Folded = seat.AllIn = seat.Acted = seat.FoldRequested = false;
                    seat.Bet = seat.Total = 0;
                    seat.Cards.Clear();
                }
            m_Board.Clear();
            m_Pot = 0;
            m_Street = 0;
            m_Deck = new Deck(m_Server.Random);
            m_Dealer = Next(m_Dealer < 0 ? Places - 1 : m_Dealer, s => s.InHand);
            Common(2);
            Common(3, "DEALER", m_Dealer);
            if (ready.Count == 2)
            {
                m_SmallBlindSeat = m_Dealer;
                m_BigBlindSeat = Next(m_Dealer, s => s.InHand);
            }
            else
            {
                m_SmallBlindSeat = Next(m_Dealer, s => s.InHand);
                m_BigBlindSeat = Next(m_SmallBlindSeat, s => s.InHand);
            }
            AskBlind(Seats[m_SmallBlindSeat], Stage.SmallBlind, 4);
        }

        // A person's client posts the blind itself when asked (SBLIND/BBLIND); a computer player after a moment.
        private void AskBlind(Seat _Seat, Stage _Stage, int _Code)
        {
            m_Stage = _Stage;
            if (_Seat.Account.IsBot || _Seat.Account.Connection == null)
                m_Due = DateTime.UtcNow.AddSeconds(m_Server.BotDelay / 2);
            else
            {
                Tell(_Seat, _Code);
                m_Due = DateTime.UtcNow.AddSeconds(5);
            }
        }

        public void OnBlind(Account _Account, bool _Small)
        {
            Seat seat = SeatOf(_Account);
            if (seat == null)
                return;
            if (_Small && m_Stage == Stage.SmallBlind && seat.Place == m_SmallBlindSeat)
                PostBlind(seat, true);
            else if (!_Small && m_Stage == Stage.BigBlind && seat.Place == m_BigBlindSeat)
                PostBlind(seat, false);
        }

        private void PostBlind(Seat _Seat, bool _Small)
        {
            long amount = Put(_Seat, _Small ? SmallBlind : BigBlind);
            Common(_Small ? 4 : 5, ActionAttrs(_Seat, 2, amount));
            if (_Small)
            {
                AskBlind(Seats[m_BigBlindSeat], Stage.BigBlind, 5);
                return;
            }
            m_CurrentBet = BigBlind;
            m_MinRaise = BigBlind;
            Deal();
        }

        private long Put(Seat _Seat, long _Amount)
        {
            long amount = Math.Min(_Amount, _Seat.Stack);
            _Seat.Stack -= amount;
            _Seat.Bet += amount;
            _Seat.Total += amount;
            if (_Seat.Stack == 0)
                _Seat.AllIn = true;
            return amount;
        }

        private void Deal()
        {
            List<Seat> dealt = Seats.Where(s => s != null && s.InHand).ToList();
            for (int round = 0; round < 2; round++)
                foreach (Seat seat in dealt)
                    seat.Cards.Add(m_Deck.Draw());
            Common(6, new XElement("PLACES", dealt.Select(s => Xml.El("PLACE", "VALUE", s.Place))));
            foreach (Seat seat in dealt)
                if (!seat.Account.IsBot)
                    Tell(seat, 6, new XElement("CARDS", seat.Cards.Select(c => c.ToXml())));
            StartTurn(Next(m_BigBlindSeat, s => s.CanAct));
        }

        private void StartTurn(int _Place)
        {
            if (_Place < 0 || Seats.Count(s => s != null && s.CanAct) == 0 ||
                (Seats.Count(s => s != null && s.CanAct) == 1 && Seats[_Place].Bet >= m_CurrentBet))
            {
                EndRound();
                return;
            }
            m_Stage = Stage.Betting;
            m_Current = _Place;
            Seat seat = Seats[_Place];
            bool bot = seat.Account.IsBot;
            double time = bot ? m_Server.BotDelay : m_Server.TurnTime;
            m_Due = DateTime.UtcNow.AddSeconds(time);
            Common(15, "PLACE", seat.Place, "STATUS", 1, "TIME", (int)Math.Ceiling(time), "NICK", seat.Account.Nick, "BET", m_CurrentBet - seat.Bet);
            if (seat.FoldRequested)
                Act(seat, "FOLD", 0);
            else if (!bot)
                Tell(seat, 15, "CHECK", seat.Bet >= m_CurrentBet);
        }

        // CHECK, CALL, FOLD, BET, RAISE from the seat whose turn it is. BET/RAISE -m is the seat's stake in this round
        // after the action ("raise to"); a value not above the current bet is read as the amount added on top of it.
        public void Act(Seat _Seat, string _Verb, long _Amount)
        {
            if (m_Stage != Stage.Betting || _Seat.Place != m_Current || !_Seat.CanAct)
            {
                if (_Verb == "FOLD" && _Seat.InHand && GameInProgress)
                    _Seat.FoldRequested = true; // folding out of turn: done when its turn comes
                return;
            }
            long toCall = m_CurrentBet - _Seat.Bet;
            if (_Verb == "CHECK" && toCall > 0)
                _Verb = "CALL";
            if (_Verb == "CALL" && toCall == 0)
                _Verb = "CHECK";
            if ((_Verb == "BET" || _Verb == "RAISE") && _Seat.Stack <= toCall)
                _Verb = "CALL";
            switch (_Verb)
            {
                case "FOLD":
                    _Seat.Folded = true;
                    Common(20, ActionAttrs(_Seat, 2, 0));
                    break;
                case "CHECK":
                    Common(18, ActionAttrs(_Seat, 2, 0));
                    break;
                case "CALL":
                    Common(16, ActionAttrs(_Seat, 2, Put(_Seat, toCall)));
                    break;
                default:
                    long target = _Amount > m_CurrentBet ? _Amount : m_CurrentBet + Math.Max(_Amount, 0);
                    target = Math.Max(target, m_CurrentBet + m_MinRaise);
                    target = Math.Min(target, _Seat.Bet + _Seat.Stack);
                    bool bet = m_CurrentBet == 0;
                    long added = Put(_Seat, target - _Seat.Bet);
                    if (_Seat.Bet - m_CurrentBet >= m_MinRaise)
                        m_MinRaise = _Seat.Bet - m_CurrentBet;
                    if (_Seat.Bet > m_CurrentBet)
                    {
                        m_CurrentBet = _Seat.Bet;
                        foreach (Seat other in Seats)
                            if (other != null && other != _Seat)
                                other.Acted = false;
                    }
                    Common(bet ? 19 : 17, ActionAttrs(_Seat, 2, added));
                    break;
            }
            _Seat.Acted = true;
            Advance();
        }

        private void Advance()
        {
            List<Seat> live = Seats.Where(s => s != null && s.InHand && !s.Folded).ToList();
            if (live.Count == 1)
            {
                CollectBets();
                EndHand(live);
                return;
            }
            // A seat that folded out of turn is folded when its turn comes.
            int next = Next(m_Current, s => s.CanAct && (!s.Acted || s.Bet < m_CurrentBet));
            if (next < 0)
            {
                EndRound();
                return;
            }
            StartTurn(next);
        }

        private void CollectBets()
        {
            XElement stakes = new XElement("STAKES");
            foreach (Seat seat in Seats)
                if (seat != null && seat.Bet > 0)
                {
                    stakes.Add(Xml.El("STAKE", "PLACE", seat.Place, "POTID", 0, "VALUE", seat.Bet));
                    m_Pot += seat.Bet;
                    seat.Bet = 0;
                }
            if (stakes.HasElements)
                Common(171, stakes);
            foreach (Seat seat in Seats)
                if (seat != null)
                    seat.Acted = false;
            m_CurrentBet = 0;
            m_MinRaise = BigBlind;
        }

        private void EndRound()
        {
            CollectBets();
            List<Seat> live = Seats.Where(s => s != null && s.InHand && !s.Folded).ToList();
            if (m_Street == 3 || live.Count < 2)
            {
                EndHand(live);
                return;
            }
            m_Street++;
            int count = m_Street == 1 ? 3 : 1;
            for (int i = 0; i < count; i++)
                m_Board.Add(m_Deck.Draw());
            Common(6 + m_Street, "AMOUNT", m_Pot, new XElement("CARDS", m_Board.Select(c => c.ToXml())));
            if (live.Count(s => s.CanAct) >= 2)
                StartTurn(Next(m_Dealer, s => s.CanAct));
            else
            {
                // Everybody but one is all-in: the board is dealt without betting.
                m_Stage = Stage.RunOut;
                m_Current = -1;
                m_Due = DateTime.UtcNow.AddSeconds(1);
            }
        }

        // Splits the pot (side pots by what each seat put in) among the best hands, or gives it to the last seat left.
        private void EndHand(List<Seat> _Live)
        {
            m_Stage = Stage.Pause;
            m_Current = -1;
            List<Seat> all = Seats.Where(s => s != null && s.Total > 0).ToList();
            long total = all.Sum(s => s.Total);
            Dictionary<Seat, long> won = new Dictionary<Seat, long>();
            Dictionary<Seat, HandValue> values = new Dictionary<Seat, HandValue>();
            bool showdown = _Live.Count > 1;
            if (!showdown)
                won[_Live[0]] = total;
            else
            {
                foreach (Seat seat in _Live)
                    values[seat] = HandValue.Best(seat.Cards.Concat(m_Board).ToList());
                List<long> levels = all.Select(s => s.Total).Distinct().OrderBy(v => v).ToList();
                long previous = 0;
                foreach (long level in levels)
                {
                    long pot = all.Sum(s => Math.Min(s.Total, level) - Math.Min(s.Total, previous));
                    List<Seat> eligible = _Live.Where(s => s.Total >= level).ToList();
                    previous = level;
                    if (pot == 0)
                        continue;
                    if (eligible.Count == 0)
                        eligible = _Live; // money only folded seats reached goes to the best live hand
                    long best = eligible.Max(s => values[s].Score);
                    List<Seat> winners = eligible.Where(s => values[s].Score == best).OrderBy(s => s.Place).ToList();
                    for (int i = 0; i < winners.Count; i++)
                    {
                        long share = pot / winners.Count + (i < pot % winners.Count ? 1 : 0);
                        won[winners[i]] = (won.TryGetValue(winners[i], out long w) ? w : 0) + share;
                    }
                }
                foreach (Seat seat in _Live)
                    if (!seat.Account.IsBot)
                        Tell(seat, 154, "COMBINATION", values[seat].Combination);
            }
            XElement winnersXml = new XElement("WINNERS");
            foreach (KeyValuePair<Seat, long> pair in won.OrderBy(p => p.Key.Place))
            {
                Seat seat = pair.Key;
                seat.Stack += pair.Value;
                XElement winner = Xml.El("WINNER", "PLACE", seat.Place, "AMOUNT", pair.Value, "T_S_AMOUNT", seat.Total,
                    "D_AMOUNT", seat.Stack, "NICK", seat.Account.Nick, "PID", seat.Account.ID);
                if (showdown)
                {
                    winner.Add(new XElement("CARDS", seat.Cards.Select(c => c.ToXml())));
                    winner.Add(values[seat].ToXml());
                }
                winnersXml.Add(winner);
            }
            Common(0, "GAME_AMOUNT", total, winnersXml);
            AfterHand(won);
        }

        private void AfterHand(Dictionary<Seat, long> _Won)
        {
            foreach (Seat seat in Seats.ToArray())
            {
                if (seat == null)
                    continue;
                Account account = seat.Account;
                if (seat.InHand && !account.IsBot)
                {
                    foreach (Seat other in Seats)
                        if (other != null && other != seat && !other.Account.IsBot)
                            account.Recent.Add(other.Account.ID);
                    account.Games++;
                    ProfileCommands.CheckAchievements(m_Server, account);
                    ShopCommands.QuestProgress(m_Server, account, 1, 1);
                    if (_Won.ContainsKey(seat))
                        ShopCommands.QuestProgress(m_Server, account, 2, 1);
                }
                seat.InHand = false;
                if (seat.PendingChips > 0)
                {
                    seat.Stack += seat.PendingChips;
                    seat.PendingChips = 0;
                    Common(153, "PLACE", seat.Place, "AMOUNT", seat.Stack);
                }
                if (seat.LeaveAfterHand)
                    Leave(account);
                else if (seat.Stack == 0 && Tournament)
                    Leave(account);
                else if (seat.Stack == 0 && account.IsBot)
                {
                    // Computer players buy in again.
                    seat.Stack = MinBuyin * 2;
                    Common(153, "PLACE", seat.Place, "AMOUNT", seat.Stack);
                }
                else if (!account.IsBot)
                    m_Server.PushBalance(account);
            }
            if (Tournament && m_Stage != Stage.Over && Seats.Count(s => s != null) == 1 && TnPlayer != null && SeatOf(TnPlayer) != null)
                FinishTournament(TnPlayer, 1);
            if (m_Stage != Stage.Over)
                m_Due = DateTime.UtcNow.AddSeconds(m_Server.HandPause);
        }

        // A tournament ends for its person at _Place (1 = won): a prize for the first three, then the table closes.
        private void FinishTournament(Account _Account, int _Place)
        {
            if (_Account != TnPlayer)
                return;
            m_Stage = Stage.Over;
            m_Due = DateTime.MaxValue;
            long prize = 0;
            if (TnRound == 0)
            {
                long[] row = Catalog.SitNGo.FirstOrDefault(r => r[0] == TnBuyin) ?? Catalog.SitNGo[0];
                prize = _Place <= 3 ? row[1 + _Place] : 0;
            }
            else
            {
                // As the shootout panel says: the first two go on from rounds 1 and 2; the winner takes the prize, the second a fifth of it in round 3.
                prize = _Place == 1 ? Catalog.Shootout[TnRound - 1][2] : _Place == 2 && TnRound == 3 ? Catalog.Shootout[TnRound - 1][2] / 5 : 0;
                _Account.ShootoutLevel = _Place <= 2 && TnRound < 3 ? TnRound + 3 : 0;
            }
            if (prize > 0)
            {
                _Account.Chips += prize;
                m_Server.PushEvent(_Account, Xml.El("EVENT", "TYPE", "tournament_win", "DATE", Xml.UnixSeconds(DateTime.UtcNow), "AMOUNT", prize));
            }
            m_Server.PushBalance(_Account);
            m_Server.Log("tournament " + ID + ": " + _Account.Nick + " finished " + _Place);
        }

        public bool IsOver { get { return m_Stage == Stage.Over; } }

        // A computer player: strength from its cards and the board, a little chance, and the price to stay in.
        private void Bot(Seat _Seat)
        {
            Random random = m_Server.Random;
            long toCall = m_CurrentBet - _Seat.Bet;
            double strength;
            if (m_Board.Count == 0)
            {
                int high = Math.Max(_Seat.Cards[0].Value, _Seat.Cards[1].Value), low = Math.Min(_Seat.Cards[0].Value, _Seat.Cards[1].Value);
                strength = (high + low) / 28.0 + (high == low ? 0.4 : 0) + (_Seat.Cards[0].Suit == _Seat.Cards[1].Suit ? 0.05 : 0);
            }
            else
            {
                HandValue value = HandValue.Best(_Seat.Cards.Concat(m_Board).ToList());
                strength = (11 - value.Combination) / 4.0 + value.HighCard / 60.0;
            }
            strength += random.NextDouble() * 0.3 - 0.15;
            long pot = m_Pot + Seats.Where(s => s != null).Sum(s => s.Bet);
            if (strength > 0.95 && random.NextDouble() < 0.6)
                Act(_Seat, m_CurrentBet == 0 ? "BET" : "RAISE", m_CurrentBet + Math.Max(BigBlind, pot / 2));
            else if (toCall == 0)
                Act(_Seat, "CHECK", 0);
            else if (strength > 0.6 || toCall <= BigBlind && strength > 0.35 || toCall * 10 < pot && random.NextDouble() < 0.5)
                Act(_Seat, "CALL", 0);
            else
                Act(_Seat, "FOLD", 0);
        }
    }
}
