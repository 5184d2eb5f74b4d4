using System;

namespace Network.Packets
{
    // The constructor half of ShowPokerTablesBase (its reply parser is in Poker.cs): hands the parsed
    // tables, or the error text, to the caller.
    public partial class ShowPokerTablesBase : Packet {
        private Action<TableInfo[]> m_Success;
        private Action<string> m_Failed;

        public ShowPokerTablesBase(string _Command, Action<TableInfo[]> _Success, Action<string> _Failed)
            : base(_Command, delegate { }, null, null, true)
        {
            m_Success = _Success;
            m_Failed = _Failed;
        }

        public override void ResponseHandler() {
            if (!Resolved) {
                return;
            }
            if (IsOK) {
                if (m_Success != null) {
                    m_Success(m_Tables);
                }
            } else if (m_Failed != null) {
                m_Failed(ErrorMSG);
            }
        }
    }
}
