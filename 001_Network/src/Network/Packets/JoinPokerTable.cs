/*
 * Asks to sit at a poker desk with a chosen seat and chip amount, and reports the seat the server
 * confirms. The JOIN command carries the desk, seat and amount as -d, -p and -m. ResponseParser
 * reads D_PLACE from /R/P/STATE on an OK reply, or MSG on an ERROR one, and ResponseHandler calls
 * the matching callback once Resolved is set.
 */
using System;
using System.Xml.Linq;

namespace Network.Packets
{
    public class JoinPokerTable : Packet
    {
        #region Properties

        private int m_Place = 0;
        private Action<int> m_Success = null;
        private Action<string> m_Failed = null;

        #endregion

        #region Constructor

        // Takes seat _Place at the desk with _Amount chips; success gives the seat the server
        // assigned.
        public JoinPokerTable(ulong _DeskID, int _Place, long _Amount, Action<int> _Success, Action<string> _Failed)
            : base(string.Format("JOIN -d{0} -p{1} -m{2}", _DeskID, _Place, _Amount), delegate { }, null, null, true)
        {
            // For example, desk 42, seat 3 and amount 1000 give "JOIN -d42 -p3 -m1000". The
            // callbacks stay here because the base only gets an empty delegate.
            m_Success = _Success;
            m_Failed = _Failed;
        }

        #endregion

        #region Methods

        public override void ResponseParser(XContainer _Packet)
        {
            try
            {
                XElement result = _Packet.SelectSingleElement("/R/R");
                if (result != null)
                {
                    XAttribute code = result.Attribute("CODE");
                    if (code != null)
                    {
                        if (code.Value == "ERROR")
                        {
                            ErrorMSG = result.GetStrAttr("MSG");
                        }
                        else if (code.Value == "OK")
                        {
                            // m_Place is written only on OK, so a failed join leaves it at 0.
                            m_Place = _Packet.SelectSingleElement("/R/P/STATE").GetIntAttr("D_PLACE");
                            IsOK = true;
                        }
                    }
                    else
                    {
                        throw new Exception("Error in JOIN response format: Cant find 'CODE' attribute in R node");
                    }
                }
            }
            catch (Exception ex)
            {
                Print.LogException(ex);
                ErrorMSG = Language.Get("ERROR_INVALID_RESPONSE_FORMAT");
            }
        }

        public override void ResponseHandler()
        {
            if (!Resolved)
                return;
            // A missing /R/R or an unknown CODE leaves IsOK false and ErrorMSG as it was for the
            // failure callback.
            if (IsOK)
            {
                if (m_Success != null)
                    m_Success(m_Place);
            }
            else if (m_Failed != null)
                m_Failed(ErrorMSG);
        }

        #endregion
    }
}
