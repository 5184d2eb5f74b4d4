/*
 * Requests the number of players online and passes it to a success callback. ResponseParser reads
 * VALUE from /R/P/ONLINECOUNT after an OK CODE in /R/R; an ERROR only sets ErrorMSG. With no
 * failure callback, ResponseHandler stays silent for everything except a resolved OK reply.
 */
using System;
using System.Xml.Linq;

namespace Network.Packets
{
    public class OnlineCount : Packet
    {
        #region Properties

        private int m_Count = 0;
        private Action<int> m_Success = null;

        #endregion

        #region Constructor

        public OnlineCount(Action<int> _Success)
            : base("GETONLINECOUNT", delegate { }, null, null, false)
        {
            // Only the success callback is stored; the base gets an empty delegate and no failure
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
                            XElement onlineVlaue = _Packet.SelectSingleElement("/R/P/ONLINECOUNT");
                            // A missing ONLINECOUNT node is thrown so the catch logs it. IsOK then
                            // stays false, and m_Count stays 0 and is never delivered.
                            if (onlineVlaue == null) throw new Exception("Error in GETONLINECOUNT response format: Cant find 'ONLINECOUNT' node");
                            m_Count = onlineVlaue.GetIntAttr("VALUE");
                            IsOK = true;
                        }
                    }
                    else
                    {
                        throw new Exception("Error in GETONLINECOUNT response format: Cant find 'CODE' attribute in R node");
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
            if (Resolved && IsOK && m_Success != null)
                m_Success(m_Count);
        }

        #endregion
    }
}
