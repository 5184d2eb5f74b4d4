/*
 * Fetches the transfer limit with GETTRANSFERLIMIT and reports it as a signed 64-bit value.
 * ResponseParser checks the CODE on /R/R and reads VALUE from /R/P/LIMIT on OK, or copies MSG into
 * ErrorMSG on ERROR. ResponseHandler then calls the success or failure callback once Resolved is
 * set.
 */
using System;
using System.Xml.Linq;

namespace Network.Packets
{
    public class GetTransferLimit : Packet
    {
        #region Properties

        private long m_Limit = 0;
        private Action<long> m_Success = null;
        private Action<string> m_Failed = null;

        #endregion

        #region Constructor

        public GetTransferLimit(Action<long> _Success, Action<string> _Failed)
            : base("GETTRANSFERLIMIT", delegate { }, null, null, true)
        {
            // The callbacks are stored here rather than handed to the base, which only gets an
            // empty delegate.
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
                            XElement Limit = _Packet.SelectSingleElement("/R/P/LIMIT");
                            // An OK reply without a LIMIT node counts as malformed. The throw
                            // leaves IsOK false, and the catch logs it and overwrites ErrorMSG, so
                            // the caller gets the failure callback.
                            if (Limit == null) throw new Exception("Error in GETTRANSFERLIMIT response format: Cant find 'LIMIT' attribute in P node");
                            m_Limit = Limit.GetLongAttr("VALUE");
                            IsOK = true;
                        }                        
                    }
                    else
                    {
                        throw new Exception("Error in GETTRANSFERLIMIT response format: Cant find 'CODE' attribute in R node");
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
            // When /R/R is absent or CODE is neither OK nor ERROR, IsOK stays false and the
            // failure callback receives ErrorMSG unchanged.
            if (IsOK)
            {
                if (m_Success != null)
                    m_Success(m_Limit);
            }
            else if (m_Failed != null)
                m_Failed(ErrorMSG);
        }

        #endregion
    }
}
