/*
 * Fetches a player's statistics and passes the parsed PlayerStatsInfo to m_Success, or the error
 * text to m_Failed. The empty success delegate given to the base only makes the packet a request
 * with an ID. Results are delivered once the packet is resolved.
 */
using System;
using System.Xml.Linq;

namespace Network.Packets
{
    public class GetPlayerStats : Packet
    {
        private PlayerStatsInfo m_PlayerStats = null;
        private Action<PlayerStatsInfo> m_Success = null;
        private Action<string> m_Failed = null;

        public GetPlayerStats(ulong _PlayerID, Action<PlayerStatsInfo> _Success, Action<string> _Failed)
            : base(string.Format("GETPLAYERSTATS -p{0}", _PlayerID), delegate { }, null, null, true)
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
                            // The stats are built before IsOK is set, so an exception while
                            // building them leaves the request failed with the generic text.
                            m_PlayerStats = new PlayerStatsInfo(_Packet.SelectSingleElement("/R/P/PLSTATS"));
                            IsOK = true;
                        }
                    }
                    else
                        throw new Exception("Error in GETPLAYERSTATS response format: Cant find 'CODE' attribute in R node");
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
                    m_Success(m_PlayerStats);
            }
            else if (m_Failed != null)
                m_Failed(ErrorMSG);
        }
    }
}
