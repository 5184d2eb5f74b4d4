/*
 * Fetches the buddy list and passes the parsed players to m_Success, or the error text to
 * m_Failed. _Cancel is handed to the base as the packet's Cancel action. The empty success
 * delegate only makes the packet a request with an ID, and results are delivered once it is
 * resolved.
 */
using System;
using System.Xml.Linq;

namespace Network.Packets
{
    public class GetBuddyList : Packet
    {
        PlayerInfo[] m_BuddyList = null;
        private Action<PlayerInfo[]> m_Success = null;
        private Action<string> m_Failed = null;

        public GetBuddyList(Action<PlayerInfo[]> _Success, Action<string> _Failed, Action _Cancel)
            : base("GETBUDDYLIST", delegate { }, null, _Cancel, true)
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
                            // The buddies are parsed before IsOK is set, so a parse exception
                            // leaves the request failed with the generic text.
                            m_BuddyList = NetUtils.ParseAllPlayers(_Packet.SelectElements("/R/P/BLST/BDY"), GameID.INVALID);
                            IsOK = true;
                        }
                    }
                    else
                        throw new Exception("Error in GETBUDDYLIST response format: Cant find 'CODE' attribute in R node");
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
                    m_Success(m_BuddyList);
            }
            else if (m_Failed != null)
                m_Failed(ErrorMSG);
        }
    }
}
