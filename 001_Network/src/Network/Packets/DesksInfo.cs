/*
 * Asks for the state of a list of poker desks, each named by server ID and desk ID. The parsed
 * tables go to m_Success, or the error text to m_Failed. An empty success delegate makes the
 * packet a request with an ID, and results are delivered once it is resolved.
 */
using System;
using System.Xml.Linq;

namespace Network.Packets
{
    public class DesksInfo : Packet
    {
        TableInfo[] m_Tables = null;
        private Action<TableInfo[]> m_Success = null;
        private Action<string> m_Failed = null;

        public DesksInfo(TableInfo[] _Tables, Action<TableInfo[]> _Success, Action<string> _Failed)
            : base(string.Format("DESKSINFO -l{0}", GenerateTablesList(_Tables)), delegate { }, null, null, true)
        {
            m_Success = _Success;
            m_Failed = _Failed;
        }

        /// <summary>
        /// Example: tables with ServerID 1, ID 10 and ServerID 2, ID 20 give "1:10,2:20". An empty
        /// array gives an empty list, and a null array throws before the base constructor runs.
        /// </summary>
        private static string GenerateTablesList(TableInfo[] _Tables)      
        {
            string[] list = new string[_Tables.Length];
            for (int i = 0; i < _Tables.Length; ++i)
                list[i] = string.Format("{0}:{1}", _Tables[i].ServerID, _Tables[i].ID);
            return string.Join(",", list);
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
                            // The tables are parsed before IsOK is set, so a parse exception
                            // leaves the packet failed with the generic text.
                            m_Tables = NetUtils.ParseAllTables(_Packet.SelectElements("/R/P/DESKS/DESK"), GameID.POKER);
                            IsOK = true;
                        }
                    }
                    else
                        throw new Exception("Error in DESKSINFO response format: Cant find 'CODE' attribute in R node");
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
                    m_Success(m_Tables);
            }
            else if (m_Failed != null)
                m_Failed(ErrorMSG);
        }
    }
}
