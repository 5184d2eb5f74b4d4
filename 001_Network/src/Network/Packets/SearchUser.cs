using System;
using System.Xml.Linq;

namespace Network.Packets
{
    public class SearchUser : Packet
    {
        private TableInfo[] m_Tables;
        
        /// <summary>
        /// Results may include tables of any game, so they are tagged with GameID.INVALID rather
        /// than a specific game.
        /// </summary>
        public override void ResponseParser(XContainer _Packet) {
            try {
                var node = _Packet.SelectSingleElement("/R/R");
                if (node != null) {
                    var attr = node.Attribute("CODE");
                    if (attr != null) {
                        if (attr.Value == "ERROR") {
                            ErrorMSG = node.GetStrAttr("MSG");
                        } else if (attr.Value == "OK") {
                            this.m_Tables = NetUtils.ParseAllTables(_Packet.SelectElements("/R/P/DESKS/DESK"), GameID.INVALID);
                            IsOK = true;
                        }
                    } else {
                        throw new Exception("Error in SEARCHUSER response format: Cant find 'CODE' attribute in R node");
                    }
                }
            } catch (Exception ex) {
                Print.LogException(ex);
                ErrorMSG = Language.Get("ERROR_INVALID_RESPONSE_FORMAT", false, (string) null);
            }
        }
    }
}
