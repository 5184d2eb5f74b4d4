/*
 * Builds and parses poker lobby and table-action commands. ShowPokerTables turns lobby filters
 * into one DESKS command line through GetCommand and sends a DESKS_REQUEST metric with the stake
 * when constructed. Its base class parses the DESK elements of an OK reply into TableInfo objects.
 * ShowTablesForMe and SitOutPoker each read one integer from the reply and give it, or the error,
 * to the caller's callbacks once the packet is resolved. The in-hand actions and standing up only
 * send a command addressed by desk ID.
 */
using System;
using System.Xml.Linq;
using System.Collections.Generic;

namespace Network.Packets
{
    public partial class ShowPokerTablesBase : Packet {
        /// <summary>
        /// Filled on an OK reply by NetUtils.ParseAllTables, called with GameID.POKER.
        /// </summary>
        private TableInfo[] m_Tables;
        
        public override void ResponseParser(XContainer _Packet) {
            try {
                var node = _Packet.SelectSingleElement("/R/R");
                if (node != null) {
                    var attr = node.Attribute("CODE");
                    if (attr != null) {
                        if (attr.Value == "ERROR") {
                            ErrorMSG = node.GetStrAttr("MSG");
                        } else if (attr.Value == "OK") {
                            this.m_Tables = NetUtils.ParseAllTables(_Packet.SelectElements("/R/P/DESKS/DESK"), GameID.POKER);
                            IsOK = true;
                        }
                    } else {
                        throw new Exception("Error in SHOWTABLES response format: Cant find 'CODE' attribute in R node");
                    }
                }
            } catch (Exception ex) {
                Print.LogException(ex);
                ErrorMSG = Language.Get("ERROR_INVALID_RESPONSE_FORMAT", false, (string) null);
            }
        }
    }

    public class ShowPokerTables : ShowPokerTablesBase {
        /// <summary>
        /// Values sent after -p for the seat filter; the "0" of AnySeats is also what GetCommand
        /// writes after -e to include empty tables.
        /// </summary>
        private const string AnySeats  = "0";
        private const string FiveSeats = "5";
        private const string NineSeats = "9";
        
        private const string ShowFullTables  = "0|1|2";
        private const string HideFullTables  = "0|2";
        
        /// <summary>
        /// Values sent after -w for the VIP filter.
        /// </summary>
        private const string DoNotShowVIP = "0";
        private const string ShowOnlyVIP  = "1";
        private const string ShowAllAndVIP = "2";
        
        /// <summary>
        /// Values sent after -g; AnySpeed lists both speeds separated by "|".
        /// </summary>
        private const string NormalSpeed = "0";
        private const string FastSpeed   = "1";
        private const string AnySpeed    = "0|1";
        
        /// <summary>
        /// Filters by difficulty: the command gets the -a flag and no -b, asks for at most 20
        /// public tables, and reports stake "0" to metrics.
        /// </summary>
        public ShowPokerTables(PokerTableDifficulty _Difficulty, PokerTableSeats _Seats, PokerTableSpeed _Speed, bool _ShowFullTables, bool _ShowEmptyTables,
            PokerTableVIP _Vip, Action<TableInfo[]> _Success, Action<string> _Failed) : base(GetCommand(PokerDeskSelectionType.Difficulty,_Difficulty,20,_Seats,_Speed,_ShowFullTables,_ShowEmptyTables,_Vip,0,PokerTableAccess.Public),_Success,_Failed){
            var param = new Dictionary<string, string> {
                {"stake", "0"}
            };
            MetricsManager.instance.Send(MetricsEventType.DESKS_REQUEST, param);
        }
        
        /// <summary>
        /// Plain lobby query: neither -a nor -b is sent, so the Easy difficulty passed along has no
        /// effect on the command.
        /// </summary>
        public ShowPokerTables(PokerTableSeats _Seats, PokerTableSpeed _Speed, bool _ShowFullTables, bool _ShowEmptyTables,
            PokerTableVIP _Vip, Action<TableInfo[]> _Success, Action<string> _Failed) : base(GetCommand(PokerDeskSelectionType.Simple,PokerTableDifficulty.Easy,20,_Seats,_Speed,_ShowFullTables,_ShowEmptyTables,_Vip,0,PokerTableAccess.Public), _Success, _Failed) {
            var param = new Dictionary<string, string> {
                {"stake", "0"}
            };
            MetricsManager.instance.Send(MetricsEventType.DESKS_REQUEST, param);
        }
        
        /// <summary>
        /// Filters by stake: _MinBet goes out as -b and is also the stake reported to metrics.
        /// </summary>
        public ShowPokerTables(long _MinBet,PokerTableSeats _Seats, PokerTableSpeed _Speed, bool _ShowFullTables, bool _ShowEmptyTables,
            PokerTableVIP _Vip, Action<TableInfo[]> _Success, Action<string> _Failed) : base(GetCommand(PokerDeskSelectionType.Inserts,PokerTableDifficulty.Easy, 20, _Seats, _Speed, _ShowFullTables, _ShowEmptyTables, _Vip,_MinBet,PokerTableAccess.Public),_Success,_Failed){
            var param = new Dictionary<string, string> {
                {"stake", _MinBet.ToString()}
            };
            MetricsManager.instance.Send(MetricsEventType.DESKS_REQUEST, param);
        }

        /// <summary>
        /// Appends the flags in a fixed order, each followed by a space except the last. For
        /// example, Simple selection with Nine seats, Fast speed, empty tables shown, full tables
        /// hidden and VIP All gives "DESKS -c20 -p9 -e0|2 -g1 -w2 -v" followed by the integer value
        /// of the access enum.
        /// </summary>
        private static string GetCommand(PokerDeskSelectionType _DeskSelectionType, PokerTableDifficulty _Difficulty, int _MaxTableCount, PokerTableSeats _Seats, PokerTableSpeed _Speed,
            bool _ShowFullTables, bool _ShowEmptyTables, PokerTableVIP _Vip, long _MinBet, PokerTableAccess _Access) {
            string text = "DESKS ";
            // A count of 0 or less drops the -c flag entirely.
            if (_MaxTableCount > 0) {
                text += string.Format("-c{0} ", _MaxTableCount);
            }
            // An enum value with no case here adds no -p flag; the same holds for speed and VIP
            // below.
            switch (_Seats) {
                case PokerTableSeats.Any:
                    text += string.Format("-p{0} ", (object)ShowPokerTables.AnySeats);
                    break;
                case PokerTableSeats.Five:
                    text += string.Format("-p{0} ", (object)ShowPokerTables.FiveSeats);
                    break;
                case PokerTableSeats.Nine:
                    text += string.Format("-p{0} ", (object)ShowPokerTables.NineSeats);
                    break;
            }
            // The -e list always ends in 2. Empty tables add 0 and full tables add 1, so both
            // options give "-e0|1|2" and neither gives just "-e2".
            text += "-e";
            if (_ShowEmptyTables) {
                text += string.Format("{0}|", (object)ShowPokerTables.AnySeats);
            }
            if (_ShowFullTables) {
                text += "1|";
            }
            text += "2 ";
            switch (_Speed) {
                case PokerTableSpeed.Any:
                    text += string.Format("-g{0} ", (object)ShowPokerTables.AnySpeed);
                    break;
                case PokerTableSpeed.Normal:
                    text += string.Format("-g{0} ", (object)ShowPokerTables.NormalSpeed);
                    break;
                case PokerTableSpeed.Fast:
                    text += string.Format("-g{0} ", (object)ShowPokerTables.FastSpeed);
                    break;
            }
            switch (_Vip) {
                case PokerTableVIP.DoNotShowVIP:
                    text += string.Format("-w{0} ", (object)ShowPokerTables.DoNotShowVIP);
                    break;
                case PokerTableVIP.OnlyVIP:
                    text += string.Format("-w{0} ", (object)ShowPokerTables.ShowOnlyVIP);
                    break;
                case PokerTableVIP.All:
                    text += string.Format("-w{0} ", (object)ShowPokerTables.ShowAllAndVIP);
                    break;
            }
            // -b is sent only for the stake selection, and -a only for the difficulty selection.
            if (_DeskSelectionType == PokerDeskSelectionType.Inserts) {
                text += "-b" + _MinBet + " ";
            }
            if (_DeskSelectionType == PokerDeskSelectionType.Difficulty) {
                // The difficulty is sent one higher than its enum value, so a value of 0 goes out
                // as -a1.
                text += "-a" + ((byte)(_Difficulty + 1)).ToString("D", Culture.Numbers) + " ";
            }
            // The access flag comes last with no trailing space and, like -a, is formatted with
            // Culture.Numbers as provider.
            text += "-v" + ((int)_Access).ToString("D", Culture.Numbers);
            return text;
        }
    }
    
    public class ShowTablesForMe : Packet {
        private int m_Category;
        private Action<int> m_Success;
        private Action<string> m_Failed;

        // Success gives the ID of the table category the server suggests for this player.
        public ShowTablesForMe(Action<int> _Success, Action<string> _Failed)
            : base("SHOWTABLESFORME", delegate { }, null, null, true)
        {
            m_Success = _Success;
            m_Failed = _Failed;
        }

        public override void ResponseParser(XContainer _Packet) {
            try {
                var node = _Packet.SelectSingleElement("/R/R");
                if (node != null) {
                    var attr = node.Attribute("CODE");
                    if (attr != null) {
                        if (attr.Value == "ERROR") {
                            ErrorMSG = node.GetStrAttr("MSG");
                        } else if (attr.Value == "OK") {
                            // 0 is passed as the default argument for when CATEGORY has no ID
                            // attribute.
                            this.m_Category = _Packet.SelectSingleElement("/R/P/CATEGORY").GetIntAttr("ID", 0);
                            IsOK = true;
                        }
                    } else {
                        throw new Exception("Error in SHOWTABLESFORME response format: Cant find 'CODE' attribute in R node");
                    }
                }
            } catch (Exception ex) {
                Print.LogException(ex);
                ErrorMSG = Language.Get("ERROR_INVALID_RESPONSE_FORMAT", false, (string) null);
            }
        }

        public override void ResponseHandler() {
            // Callbacks fire only once the packet is resolved; an unrecognized CODE leaves IsOK as
            // it was, so the failure callback gets whatever ErrorMSG holds.
            if (!Resolved) {
                return;
            }
            if (IsOK) {
                if (m_Success != null) {
                    m_Success(m_Category);
                }
            } else if (m_Failed != null) {
                m_Failed(ErrorMSG);
            }
        }
    }

    /// <summary>
    /// This and the following action packets pass null for every callback, so nothing comes back to
    /// the caller through them; the desk ID goes out as -d.
    /// </summary>
    public class PokerCheck : Packet {
        public PokerCheck(ulong _DeskId)
            : base(string.Format("CHECK -d{0}", _DeskId), null, null, null, true)
        {
        }
    }

    public class PokerBet : Packet {
        /// <summary>
        /// The amount goes out as -m after the desk ID; RAISE below uses the same layout.
        /// </summary>
        public PokerBet(ulong _DeskId, ulong _Amount)
            : base(string.Format("BET -d{0} -m{1}", _DeskId, _Amount), null, null, null, true)
        {
        }
    }

    public class PokerRaise : Packet {
        public PokerRaise(ulong _DeskId, ulong _Amount)
            : base(string.Format("RAISE -d{0} -m{1}", _DeskId, _Amount), null, null, null, true)
        {
        }
    }

    public class PokerCall : Packet {
        public PokerCall(ulong _DeskId)
            : base(string.Format("CALL -d{0}", _DeskId), null, null, null, true)
        {
        }
    }

    public class PokerFold : Packet {
        public PokerFold(ulong _DeskId)
            : base(string.Format("FOLD -d{0}", _DeskId), null, null, null, true)
        {
        }
    }  

    public class PokerSmallBlind : Packet {
        public PokerSmallBlind(ulong _DeskId)
            : base(string.Format("SBLIND -d{0}", _DeskId), null, null, null, true)
        {
        }
    }

    public class PokerBigBlind : Packet {
        public PokerBigBlind(ulong _DeskId)
            : base(string.Format("BBLIND -d{0}", _DeskId), null, null, null, true)
        {
        }
    }
    
    public class StandupPoker : Packet {
        /// <summary>
        /// Unlike the other actions, the caller's _Success goes to the base constructor as is, with
        /// no failure callback.
        /// </summary>
        public StandupPoker(ulong _TableID, Action _Success)
            : base(string.Format("STANDUP -d{0}", _TableID), _Success, null, null, true)
        {
        }
    }

    public class SitOutPoker : Packet {
        private int m_Timeout;
        private Action<int> m_Success;
        private Action<string> m_Failed;

        // Success gives the seconds the seat is kept while sitting out.
        public SitOutPoker(ulong _DeskId, Action<int> _Success, Action<string> _Failed)
            : base(string.Format("SITOUT -d{0}", _DeskId), delegate { }, null, null, true)
        {
            m_Success = _Success;
            m_Failed = _Failed;
        }

        public override void ResponseParser(XContainer _Packet) {
            try {
                var node = _Packet.SelectSingleElement("/R/R");
                if (node != null) {
                    var attr = node.Attribute("CODE");
                    if (attr != null) {
                        if (attr.Value == "ERROR") {
                            ErrorMSG = node.GetStrAttr("MSG");
                        } else if (attr.Value == "OK") {
                            var player = _Packet.SelectSingleElement("/R/P/SITOUT");
                            // 60 is passed as the default argument for when SITOUT has no TIME
                            // attribute.
                            this.m_Timeout = player.GetIntAttr("TIME", 60);
                            IsOK = true;
                        }
                    } else {
                        throw new Exception("Error in SITOUT response format: Cant find 'CODE' attribute in R node");
                    }
                }
            } catch (Exception ex) {
                Print.LogException(ex);
                ErrorMSG = Language.Get("ERROR_INVALID_RESPONSE_FORMAT", false, (string) null);
            }
        }

        public override void ResponseHandler() {
            if (!Resolved) {
                return;
            }
            if (IsOK) {
                if (m_Success != null) {
                    m_Success(m_Timeout);
                }
            } else if (m_Failed != null) {
                m_Failed(ErrorMSG);
            }
        }
    }
}
