/*
 * Fetches one message thread and passes the parsed MessageThread to m_Success, or the error text
 * to m_Failed. The empty success delegate given to the base only makes the packet a request with
 * an ID. ResponseParser stores the thread and ResponseHandler delivers it once the packet is
 * resolved.
 */
using System;
using System.Xml.Linq;

namespace Network.Packets
{
    public class GetMessageThread : Packet
    {
        MessageThread m_MessageThread = null;
        private Action<MessageThread> m_Success = null;
        private Action<string> m_Failed = null;

        // With a last message ID (-m) only the messages after it are asked for.
        public GetMessageThread(ulong _ThreadID, ulong? _LastMessageID, Action<MessageThread> _Success, Action<string> _Failed)
            : base(string.Format("GETMESSAGETHREAD -t{0}", _ThreadID) + (_LastMessageID.HasValue ? string.Format(" -m{0}", _LastMessageID.Value) : string.Empty), delegate { }, null, null, true)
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
                            // The thread is parsed before IsOK is set, so a parse exception leaves
                            // the request failed with the generic text.
                            m_MessageThread = NetUtils.ParseMessageThread(_Packet.SelectSingleElement("/R/P/MSGTHREAD"));
                            IsOK = true;
                        }
                    }
                    else
                        throw new Exception("Error in GETMESSAGETHREAD response format: Cant find 'CODE' attribute in R node");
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
                    m_Success(m_MessageThread);
            }
            else if (m_Failed != null)
                m_Failed(ErrorMSG);
        }
    }
}
