/*
 * Fetches one poker desk by ID and passes its parsed TableInfo to m_Success, or the error text to
 * m_Failed. The empty success delegate only makes the packet a request with an ID. Results are
 * delivered once the packet is resolved.
 */
using System;
using System.Xml.Linq;

namespace Network.Packets
{
    public class Desk : Packet
    {
        private TableInfo m_Table = null;
        private Action<TableInfo> m_Success = null;
        private Action<string> m_Failed = null;

        public Desk(ulong _DeskID, Action<TableInfo> _Success, Action<string> _Failed)
            : base(string.Format("DESK -d{0}", _DeskID), delegate { }, null, null, true)
        {
            m_Success = _Success;
            m_Failed = _Failed;
        }

        public override void ResponseParser(XContainer _Packet)
        {
            try
            {
                XElement rElement = _Packet.SelectSingleElement("/R/R");
                if (rElement != null)
                {
                    XAttribute code = rElement.Attribute("CODE");
                    if (code != null)
                    {
                        if (code.Value == "ERROR")
                        {
                            ErrorMSG = rElement.GetStrAttr("MSG");
                        }
                        else if (code.Value == "OK")
                        {
                            m_Table = TableInfo.Parse(_Packet.SelectSingleElement("/R/P/DESK"), GameID.POKER);
                            // A null parse result counts as failure, but no error text is stored
                            // for it, so m_Failed gets no message from this reply.
                            IsOK = m_Table != null;
                        }
                    }
                    else
                        throw new Exception("Error in DESK response format: Cant find 'CODE' attribute in R node");
                }
            }
            catch (Exception e)
            {
                Print.LogException(e);
                ErrorMSG = Language.Get("ERROR_INVALID_RESPONSE_FORMAT");
            }
        }

        public override void ResponseHandler()
        {
            if (!Resolved)
                return;
            if (IsOK)
            {
                if (m_Success != null)
                    m_Success(m_Table);
            }
            else if (m_Failed != null)
                m_Failed(ErrorMSG);
        }
    }
}
