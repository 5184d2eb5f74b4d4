/*
 * Searches for the tables where the given players sit. The player IDs are joined into one -p flag,
 * and the DESK elements of an OK reply are parsed into TableInfo objects. Once the packet is
 * resolved, the array or the error goes to the caller's callbacks.
 */
using System;
using System.Xml.Linq;

namespace Network.Packets
{
    /// <summary>
    /// For players with IDs 12 and 40 the command is "SEARCHUSER -p12,40"; an empty array leaves -p
    /// with nothing after it.
    /// </summary>
    public class SearchUser : Packet
    {
        private TableInfo[] m_Tables;
        private Action<TableInfo[]> m_Success;
        private Action<string> m_Failed;

        // Asks for the tables where any of the given players sits, as "-p1,2,3".
        public SearchUser(PlayerInfo[] _Players, Action<TableInfo[]> _Success, Action<string> _Failed)
            : base(string.Format("SEARCHUSER -p{0}", string.Join(",", Array.ConvertAll(_Players, _Player => _Player.ID.ToString()))), delegate { }, null, null, true)
        {
            m_Success = _Success;
            m_Failed = _Failed;
        }

        public override void ResponseParser(XContainer _Packet) {
            try {
                var node = _Packet.SelectSingleElement("/R/R");
                if (node != null) {
                    var attr = node.Attribute("CODE");
                    if (attr != null) {
                        if (attr.Value == "ERROR") {
                            ErrorMSG = node.GetStrAttr("MSG");
                        } else if (attr.Value == "OK") {
                            // Parsed with GameID.INVALID rather than a specific game, unlike the
                            // poker lobby packet, which passes GameID.POKER.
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

        public override void ResponseHandler() {
            // Results reach the caller only after resolution.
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
