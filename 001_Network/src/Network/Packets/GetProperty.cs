using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace Network.Packets
{
    public class GetProperty : Packet
    {
        private Property[] m_Gifts = null;
        /// <summary>
        /// Total count as reported by the server. It can differ from the number of GIFT nodes
        /// parsed into m_Gifts.
        /// </summary>
        private int m_GiftsCount = 0;

        /// <summary>
        /// Null input gives an empty array. Each GIFT node becomes one Property, in document order.
        /// </summary>
        private Property[] ParseAllGifts(IEnumerable<XElement> _Gifts)
        {
            List<Property> gifts = new List<Property>();
            if (_Gifts != null)
            {
                foreach (XElement node in _Gifts)
                {
                    gifts.Add(NetUtils.ParseGift(node));
                }
            }

            return gifts.ToArray();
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
                            XElement giftsElement = _Packet.SelectSingleElement("/R/P/GIFTS");
                            // A missing GIFTS node makes an OK reply a format error. An empty
                            // GIFTS node still succeeds with no gifts.
                            if (null == giftsElement)
                                throw new Exception("Error in GETGIFTS response format: Cant find 'GIFTS' node in P node");

                            // When GIFTS_COUNT is missing, the count defaults to 0.
                            m_GiftsCount = giftsElement.GetIntAttr("GIFTS_COUNT", 0);
                            // The relative path selects only the direct GIFT children of the GIFTS
                            // node.
                            m_Gifts = ParseAllGifts(giftsElement.SelectElements("GIFT"));
                            IsOK = true;
                        }
                    }
                    else
                        throw new Exception("Error in GETGIFTS response format: Cant find 'CODE' attribute in R node");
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
