/*
 * Buys a gift of a given type for a player and returns the parsed gift to the caller. An empty
 * success delegate makes the packet a request with an ID. ResponseParser stores the gift or the
 * error text. Once the packet is resolved, ResponseHandler passes the gift to m_Success or the
 * text to m_Failed.
 */
using System;
using System.Xml.Linq;

namespace Network.Packets
{
    public class BuyGift : Packet
    {
        Property m_Gift = null;
        private Action<Property> m_Success = null;
        private Action<string> m_Failed = null;

        public BuyGift(ulong _PlayerID, string _TypeID, Action<Property> _Success, Action<string> _Failed)
            : base(string.Format("GIFT -p{0} -t{1}", _PlayerID, _TypeID), delegate { }, null, null, true)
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
                        // A CODE other than OK or ERROR leaves IsOK false and stores no error
                        // text.
                        if (code.Value == "ERROR")
                        {
                            ErrorMSG = rElement.GetStrAttr("MSG");
                        }
                        else if (code.Value == "OK")
                        {
                            IsOK = true;
                            m_Gift = NetUtils.ParseGift(_Packet.SelectSingleElement("/R/P/GIFT"));
                        }
                    }
                    else
                        throw new Exception("Error in GIFT response format: Cant find 'CODE' attribute in R node");
                }
            }
            catch (Exception e)
            {
                Print.LogException(e);
                // Parse failures are logged and reported with a localized generic text.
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
                    m_Success(m_Gift);
            }
            else if (m_Failed != null)
                m_Failed(ErrorMSG);
        }
    }
}
