using System;
using System.Xml.Linq;

namespace Network.Packets
{
    public class GetMessageThread : Packet
    {
        MessageThread m_MessageThread = null;

        /// <summary>
        /// Reads one thread from MSGTHREAD. IsOK is set only after ParseMessageThread returns
        /// without throwing.
        /// </summary>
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
                            m_MessageThread = NetUtils.ParseMessageThread(_Packet.SelectSingleElement("/R/P/MSGTHREAD"));
                            IsOK = true;
                        }
                    }
                    else
                        throw new Exception("Error in GETMESSAGETHREAD response format: Cant find 'CODE' attribute in R node");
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
