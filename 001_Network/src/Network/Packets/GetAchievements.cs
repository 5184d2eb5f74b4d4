/*
 * Fetches a player's achievements and passes the parsed array to m_Success, or the error text to
 * m_Failed. An empty success delegate makes the packet a request with an ID. ResponseParser stores
 * the result and ResponseHandler delivers it once the packet is resolved.
 */
using System;
using System.Xml.Linq;

namespace Network.Packets
{
    public class GetAchievements : Packet
    {
        private Achievement[] m_Achieves = null;
        private Action<Achievement[]> m_Success = null;
        private Action<string> m_Failed = null;

        public GetAchievements(ulong _playerId, Action<Achievement[]> _onSuccess, Action<string> _onError)
            : base(string.Format("GETACHIEVEMENTS -p{0}", _playerId), delegate { }, null, null, true)
        {
            m_Success = _onSuccess;
            m_Failed = _onError;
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
                            // The achievements are parsed before IsOK is set, so a parse exception
                            // leaves the request failed with the generic text.
                            m_Achieves = NetUtils.ParseAllAchives(_Packet.SelectElements("/R/P/ACHIEVEMENTS/ACHIEVEMENT"));
                            IsOK = true;
                        }
                    }
                    else
                        throw new Exception("Error in GETACHIEVEMENTS response format: Cant find 'CODE' attribute in R node");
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
                    m_Success(m_Achieves);
            }
            else if (m_Failed != null)
                m_Failed(ErrorMSG);
        }
    }
}
