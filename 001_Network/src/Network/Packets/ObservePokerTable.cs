/*
 * Starts watching a poker desk with OBSERVE and builds its state from the reply. On an OK CODE in
 * /R/R, the whole /R/P node and the desk id kept from the constructor go into a new
 * PokerTableState; on ERROR, the server MSG becomes ErrorMSG. Once Resolved is set,
 * ResponseHandler hands the state or the message to the matching callback.
 */
using System;
using System.Xml.Linq;

namespace Network.Packets
{
    public class ObservePokerTable : Packet
    {
        #region Properties
        private PokerTableState m_PokerTableState = null;
        private ulong m_DeskId = 0;
        private Action<PokerTableState> m_Success = null;
        private Action<string> m_Failed = null;

        #endregion

        #region Constructor

        public ObservePokerTable(ulong _DeskID, Action<PokerTableState> _Success, Action<string> _Failed)
            : base(string.Format("OBSERVE -d{0}", _DeskID), delegate { }, null, null, true)
        {
            // The desk id is kept because the reply is parsed with it. The base only gets the
            // formatted command and an empty delegate.
            m_DeskId = _DeskID;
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
                            // Any exception from the PokerTableState constructor lands in the
                            // catch below, so the caller gets the localized invalid-format message
                            // instead of a state.
                            m_PokerTableState = new PokerTableState(_Packet.SelectSingleElement("/R/P"), m_DeskId);
                            IsOK = true;
                        }
                    }
                    else
                    {
                        throw new Exception("Error in OBSERVE response format: Cant find 'CODE' attribute in R node");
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
            if (IsOK)
            {
                if (m_Success != null)
                    m_Success(m_PokerTableState);
            }
            else if (m_Failed != null)
                m_Failed(ErrorMSG);
        }

        #endregion
    }
}
