using System;
using System.Xml.Linq;

namespace Network.Packets
{
    public class GetPlayerStats : Packet
    {
        private PlayerStatsInfo m_PlayerStats = null;

        /// <summary>
        /// Player stats are read from PLSTATS, and success is set only after the stats object is
        /// built.
        /// </summary>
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
                            m_PlayerStats = new PlayerStatsInfo(_Packet.SelectSingleElement("/R/P/PLSTATS"));
                            IsOK = true;
                        }
                    }
                    else
                        throw new Exception("Error in OBSERVE response format: Cant find 'CODE' attribute in R node");
                }
            }
            catch (Exception e)
            {
                Print.LogException(e);
                ErrorMSG = Language.Get("ERROR_INVALID_RESPONSE_FORMAT");
            }
        }
    }
}
