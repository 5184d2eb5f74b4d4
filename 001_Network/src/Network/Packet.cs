/*
 * Represents one command sent to the server and the handling of its reply. The text is either a
 * fixed command string or, for a packet built from a PacketType, is rebuilt from its ordered
 * arguments each time Data is read. A packet given a success or failure callback is a request, so
 * a unique ID is appended as -x<ID>. ResponseParser reads the /R/R CODE into IsOK and the error
 * text. After Resolved is set true, ResponseHandler calls Success or Failed. Error text moves
 * between these steps through thread-static slots, so parsing, resolving and handling of one
 * packet must happen in that order on the same thread.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml.Linq;

namespace Network
{
    public class Packet
    {
        /// <summary>
        /// Shared counter for request IDs. Each request constructor takes the current value and
        /// then increments it, so IDs run 0, 1, 2... in construction order.
        /// </summary>
        private static int UniqueID = 0;

        private string m_Data;

        // A packet built from a PacketType gets its text from its arguments: "VERB -fVALUE ... -x<ID>".
        public string Data
        {
            // When packet is non-null, m_Data is ignored and the text is rebuilt on every read, so
            // arguments added after construction still appear.
            get { return packet == null ? m_Data : ComposeData(); }
            protected set { m_Data = value; }
        }
        public int ID { get; set; }

        public bool IsRequest { get; private set; }

        public bool Resend { get; set; }
        /// <summary>
        /// Reading Resolved records this packet as the thread's last touched one, which ErrorMSG
        /// falls back to inside a subclass's handler.
        /// </summary>
        public bool Resolved
        {
            get { s_Touched = this; return m_Resolved; }
            set
            {
                m_Resolved = value;
                // A parser of a subclass writes ErrorMSG on the receiving thread just before the packet is marked resolved.
                if (value && s_PendingError != null)
                {
                    // The pending text is moved onto this packet and the slot is cleared. A
                    // parser's error therefore attaches to whichever packet is next marked
                    // resolved on this thread.
                    m_ErrorMSG = s_PendingError;
                    s_PendingError = null;
                }
            }
        }
        private bool m_Resolved;
        private double m_SendTime = -1;
        public Action Success { get; private set; }
        public Action Failed { get; private set; }
        public Action Cancel { get; set; }

        /// <summary>
        /// Like Resolved, reading IsOK records this packet as last touched.
        /// </summary>
        protected bool IsOK
        {
            get { s_Touched = this; return m_IsOK; }
            set { m_IsOK = value; }
        }
        private bool m_IsOK;
        // Static so that the callbacks built in a constructor initializer can read it: it is the error text of the packet
        // being parsed or handled on this thread (Packet's own parser and handler name it; in a subclass's handler it is
        // the packet whose Resolved or IsOK was read last).
        protected static string ErrorMSG
        {
            // Lookup order is the current packet first, then pending text that is not yet
            // attached, then the last touched packet's own text. For example, in a subclass
            // handler after Resolved was read, current and pending are both null, so this packet's
            // message is returned.
            get
            {
                if (s_Current != null)
                    return s_Current.m_ErrorMSG;
                if (s_PendingError != null || s_Touched == null)
                    return s_PendingError;
                return s_Touched.m_ErrorMSG;
            }
            // Outside Packet's own parser and handler no packet is current, so the text waits in
            // the pending slot until Resolved is set true.
            set
            {
                if (s_Current != null)
                    s_Current.m_ErrorMSG = value;
                else
                    s_PendingError = value;
            }
        }
        private string m_ErrorMSG;
        /// <summary>
        /// Each thread has its own current, pending and touched slots, so packets handled on
        /// different threads do not mix their error texts.
        /// </summary>
        [ThreadStatic] private static Packet s_Current;
        [ThreadStatic] private static string s_PendingError;
        [ThreadStatic] private static Packet s_Touched;

        // Arguments of a packet built from a PacketType, sent in the order added.
        protected OrderedDictionary<string, object> packet;
        private PacketType m_Type;
        // The reply payload (/R/P) handed to an Action<object> success callback, read with dynamic.
        private PacketReply m_Reply;

        // Flag letters of the argument names the PacketType packets add.
        private static readonly Dictionary<string, char> ARGUMENT_FLAGS = new Dictionary<string, char>
        {
            { "id", 'i' }, { "ids", 'i' }, { "itemID", 'i' }, { "desk", 'd' }, { "text", 't' }, { "freeOnly", 'f' },
            { "gt", 'g' }, { "lat", 'a' }, { "lon", 'o' }, { "plNick", 'n' }, { "money", 'm' }, { "amount", 'm' },
            { "vendor", 'v' }, { "token", 't' }, { "remoteType", 'r' }
        };

        public double SendTime
        {
            get { return m_SendTime; }
            set { m_SendTime = value; }
        }

        public Packet()
        {
        }

        /// <summary>
        /// Never a request: no ID is appended and no callbacks are set.
        /// </summary>
        public Packet(string _Command, bool _Resend)
        {
            Data = _Command;
            Resend = _Resend;
        }

        public Packet(string _Command, Action _Success = null, Action _Fail = null, Action _Cancel = null, bool _Resend = true)
        {
            Data = _Command;
            Resend = _Resend;
            Cancel = _Cancel;

            // Only a success or failure callback makes a request; Cancel alone does not.
            IsRequest = _Success != null || _Fail != null;

            if (IsRequest)
            {
                // For a PacketType packet, the packet dictionary is still null here, so this
                // writes only m_Data. ComposeData then appends the ID itself when the text is
                // rebuilt.
                ID = UniqueID++;
                Data += " -x" + ID;
            }

            Success = _Success;
            Failed = _Fail;
        }

        public Packet(PacketType _Type, Action _Success, Action _Fail)
            : this(_Type.ToString(), _Success, _Fail)
        {
            // Runs after the chained constructor, so ID and IsRequest are already set; from here
            // on Data is composed from the arguments.
            m_Type = _Type;
            packet = new OrderedDictionary<string, object>();
        }

        // _Success is an Action<object> that gets the reply payload.
        public Packet(PacketType _Type, Delegate _Success, Action _Fail)
            : this(_Type, _Success == null ? null : new Action(() => { }), _Fail)
        {
            // The placeholder Action passed to the chained constructor only makes IsRequest true
            // and assigns an ID; here it is replaced by a call that forwards m_Reply. Any delegate
            // that is not an Action<object> makes this cast throw InvalidCastException.
            Action<object> onReply = (Action<object>)_Success;
            if (onReply != null)
                Success = () => onReply(m_Reply);
        }

        private string ComposeData()
        {
            // Example: a type named T with desk=5 and freeOnly=true, sent as request 7, gives "T
            // -d5 -f1 -x7".
            System.Text.StringBuilder text = new System.Text.StringBuilder(m_Type.ToString());
            foreach (KeyValuePair<string, object> argument in packet)
            {
                char flag;
                // Keys not in the table use their first character as the flag, so an empty key
                // throws IndexOutOfRangeException.
                if (!ARGUMENT_FLAGS.TryGetValue(argument.Key, out flag))
                    flag = argument.Key[0];
                text.Append(" -").Append(flag).Append(FormatArgument(argument.Value));
            }
            if (IsRequest)
                text.Append(" -x").Append(ID);
            return text.ToString();
        }

        // Text is escaped as the text commands escape it; numbers are invariant; a bool is 1 or 0.
        private static string FormatArgument(object _Value)
        {
            if (_Value is string)
                return UnityEngine.WWW.EscapeURL((string)_Value);
            if (_Value is bool)
                return (bool)_Value ? "1" : "0";
            // A value of 1.5 becomes "1.5" whatever the current culture is. A null value reaches
            // Convert.ToString, which returns an empty string.
            IFormattable formattable = _Value as IFormattable;
            return formattable != null ? formattable.ToString(null, CultureInfo.InvariantCulture) : Convert.ToString(_Value);
        }

        protected static PokerGameType GetPokerGameType(int _Type)
        {
            // Numbers not defined in PokerGameType fall back to Common rather than becoming an
            // unnamed enum value.
            return Enum.IsDefined(typeof(PokerGameType), _Type) ? (PokerGameType)_Type : PokerGameType.Common;
        }

        /// <summary>
        /// These members are bound at run time against the reply object, so a mistyped name is not
        /// caught by the compiler.
        /// </summary>
        protected static int GetID(dynamic _Reply) { return _Reply.id; }

        protected static string GetMethod(dynamic _Reply) { return _Reply.method; }

        protected static int GetMinPlayers(dynamic _Reply) { return _Reply.minPlayers; }

        protected static int GetSmallBlind(dynamic _Reply) { return _Reply.smallBlind; }

        protected static int GetFee(dynamic _Reply) { return _Reply.fee; }

        protected static TableInfo GetTableInfo(dynamic _Reply)
        {
            return TableInfo.Parse(((PacketReply)_Reply).Element.SelectSingleElement("DESK"), GameID.POKER);
        }

        protected static BoardInfo GetBoardInfo(dynamic _Reply)
        {
            XElement board = ((PacketReply)_Reply).Element.SelectSingleElement("BOARD");
            // A reply without a BOARD element gives null, not an empty board.
            if (board == null)
                return null;
            return new BoardInfo { Cards = NetUtils.ParseAllCards(board.SelectElements("CARDS/CARD")) };
        }

        virtual public void ResponseParser(XContainer _Packet)
        {
            // s_Current is saved and restored so the ErrorMSG writes below land on this packet
            // even when parsing runs inside another packet's handling.
            Packet previous = s_Current;
            s_Current = this;
            try
            {
                XElement rElement = _Packet.SelectSingleElement("/R/R");
                // A reply with no /R/R node sets nothing: IsOK stays false and no error text is
                // stored.
                if (rElement != null)
                {
                    XAttribute code = rElement.Attribute("CODE");
                    if (code != null)
                    {
                        IsOK = code.Value == "OK";
                        // The payload is kept only when arguments come from a PacketType, because
                        // m_Reply is read only by the Action<object> success callback.
                        if (IsOK && packet != null)
                            m_Reply = new PacketReply(_Packet.SelectSingleElement("/R/P"));
                        if (code.Value == "ERROR")
                            ErrorMSG = rElement.GetStrAttr("MSG");
                    }
                    else
                        throw new Exception("Error in packet response format: Cant find 'CODE' attribute in R node");
                }
            }
            catch (Exception e)
            {
                Print.LogException(e);
                // Any exception, including the missing CODE one, is logged and replaced by a
                // localized generic message.
                ErrorMSG = Language.Get("ERROR_INVALID_RESPONSE_FORMAT");
            }
            finally
            {
                s_Current = previous;
            }
        }

        virtual public void ResponseHandler()
        {
            // Unresolved packets are skipped. Reading Resolved here also marks this packet as last
            // touched.
            if (!Resolved)
                return;

            Packet previous = s_Current;
            // Making this packet current lets callbacks built in a constructor initializer read
            // its error text through the static ErrorMSG.
            s_Current = this;
            try
            {
                if (IsOK)
                {
                    if (Success != null)
                        Success();
                }
                else
                {
                    if (Failed != null)
                        Failed();
                }
            }
            finally
            {
                s_Current = previous;
            }
        }

        /// <summary>
        /// Does nothing here; subclasses may override it.
        /// </summary>
        public virtual void OnSendPacket() { }
    }

}
