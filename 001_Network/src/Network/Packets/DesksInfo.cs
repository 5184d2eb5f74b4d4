using System;
using System.Xml.Linq;

namespace Network.Packets
{
    public class DesksInfo : Packet
    {
        TableInfo[] m_Tables = null;

        /// <summary>
        /// Builds a list of "ServerID:ID" pairs joined with commas. For example, two tables give
        /// "1:10,2:20". An empty array gives an empty string.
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
                            // An OK reply with no DESK nodes still succeeds, with whatever the
                            // parse returns for an empty set.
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
    }
}
