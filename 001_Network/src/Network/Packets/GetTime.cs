/*
 * Asks the server for its time and hands the VALUE of /R/P/TIME, an unsigned 64-bit timestamp, to
 * the success callback. Parsing follows the usual CODE check on /R/R. There is no failure
 * callback, so an ERROR reply or a malformed one only fills ErrorMSG, and a malformed one is also
 * logged.
 */
using System;
using System.Xml.Linq;
using AltLinq;

namespace Network.Packets
{
    public class GetTime : Packet
    {
        #region Properties

        private ulong m_ServerTimestamp = 0;
        private Action<ulong> m_Success = null;

        #endregion

        #region Constructor

        // The keep-alive ping; not resent after a reconnect, a new one follows anyway.
        public GetTime(Action<ulong> _Success)
            : base("GETTIME", delegate { }, null, null, false)
        {
            // Only a success callback is kept; the base receives an empty delegate and no failure
            // or cancel handlers.
            m_Success = _Success;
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
                            m_ServerTimestamp = _Packet.SelectSingleElement("/R/P/TIME").GetULongAttr("VALUE");
                            IsOK = true;
                        }
                    }
                    else
                    {
                        // Thrown only to land in the catch below, which logs it and sets the
                        // localized invalid-format message.
                        throw new Exception("Error in GETTIME response format: Cant find 'CODE' attribute in R node");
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
            // Stays silent unless the reply was resolved and OK and a callback exists; failures
            // are never reported to the caller.
            if (Resolved && IsOK && m_Success != null)
                m_Success(m_ServerTimestamp);
        }

        #endregion
    }
}
