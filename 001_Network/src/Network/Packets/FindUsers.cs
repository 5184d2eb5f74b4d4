/*
 * Searches for players by ID or by text and passes the parsed list to m_Success, or the error text
 * to m_Failed. Both constructors give the base an empty success delegate so the packet is a
 * request with an ID. Results are delivered once the packet is resolved.
 */
using System;
using System.Xml.Linq;
using UnityEngine;

namespace Network.Packets
{
    public class FindUsers : Packet
    {
        private PlayerInfo[] m_Players = null;
        private Action<PlayerInfo[]> m_Success = null;
        private Action<string> m_Failed = null;

        // Searches by player ID (-i) or by nick or e-mail text (-q).
        public FindUsers(ulong _PlayerID, Action<PlayerInfo[]> _Success, Action<string> _Failed)
            : base(string.Format("FINDUSERS -i{0}", _PlayerID), delegate { }, null, null, true)
        {
            m_Success = _Success;
            m_Failed = _Failed;
        }

        public FindUsers(string _Query, Action<PlayerInfo[]> _Success, Action<string> _Failed)
            : base(string.Format("FINDUSERS -q{0}", WWW.EscapeURL(_Query)), delegate { }, null, null, true)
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

        public override void ResponseHandler()
        {
            if (!Resolved)
                return;
            if (IsOK)
            {
                if (m_Success != null)
                    m_Success(m_Players);
            }
            else if (m_Failed != null)
                m_Failed(ErrorMSG);
        }
    }
}
