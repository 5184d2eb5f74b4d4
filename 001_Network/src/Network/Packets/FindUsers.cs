using System;
using System.Xml.Linq;

namespace Network.Packets
{
    public class FindUsers : Packet
    {
        private PlayerInfo[] m_Players = null;

        /// <summary>
        /// Search results are read from BDY nodes, in the same layout as the buddy list but under
        /// PLAYERS.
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
                            // Success is marked before parsing, so a player parse exception still
                            // leaves IsOK true.
                            IsOK = true;
                            m_Players = NetUtils.ParseAllPlayers(_Packet.SelectElements("/R/P/PLAYERS/BDY"), GameID.INVALID);
                        }
                    }
                    else
                        throw new Exception("Error in FINDUSERS response format: Cant find 'CODE' attribute in R node");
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
