/*
 * Requests the GETSTRANGERS list and turns the reply into PlayerInfo entries. ResponseParser
 * checks the CODE on /R/R. On OK it parses every /R/P/STRANGERS/BDY node into m_Strangers and sets
 * IsOK; on ERROR it copies the server MSG into ErrorMSG. Once Resolved is set, ResponseHandler
 * calls at most one of the two callbacks kept from the constructor.
 */
using System;
using System.Xml.Linq;

namespace Network.Packets
{
    public class GetStrangers : Packet
    {
        #region Properties

        private PlayerInfo[] m_Strangers = null;
        private Action<PlayerInfo[]> m_Success = null;
        private Action<string> m_Failed = null;

        #endregion

        #region Constructor

        public GetStrangers(Action<PlayerInfo[]> _Success, Action<string> _Failed)
            : base("GETSTRANGERS", delegate { }, null, null, true)
        {
            // The base only gets an empty delegate, so the caller's callbacks are kept here and
            // are invoked only from ResponseHandler.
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
                            m_Strangers = NetUtils.ParseAllPlayers(_Packet.SelectElements("/R/P/STRANGERS/BDY"), GameID.INVALID);
                            IsOK = true;
                        }
                    }
                    else
                    {
                        // Thrown only to reach the catch below, which logs it and replaces
                        // ErrorMSG with the localized invalid-format text.
                        throw new Exception("Error in GETSTRANGERS response format: Cant find 'CODE' attribute in R node");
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
            // A missing /R/R node or a CODE other than OK or ERROR sets neither IsOK nor a
            // message, so the failure callback then gets ErrorMSG as it stood.
            if (IsOK)
            {
                if (m_Success != null)
                    m_Success(m_Strangers);
            }
            else if (m_Failed != null)
                m_Failed(ErrorMSG);
        }

        #endregion
    }
}
