/*
 * Fetches one page of a player's gifts. The parsed page goes to m_Success together with the
 * requested start and the server's total count; otherwise the error text goes to m_Failed. An
 * empty success delegate makes the packet a request with an ID, and results are delivered once the
 * packet is resolved.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace Network.Packets
{
    public class GetProperty : Packet
    {
        private Property[] m_Gifts = null;
        private int m_GiftsCount = 0;
        private int m_Start = 0;
        private Action<int, int, Property[]> m_Success = null;
        private Action<string> m_Failed = null;

        // Asks for _Count gifts of the player from index _Start; the callback gets the start, the
        // server's total count and the page.
        public GetProperty(ulong _PlayerID, int _Start, int _Count, Action<int, int, Property[]> _Success, Action<string> _Failed)
            : base(string.Format("GETGIFTS -p{0} -s{1} -c{2}", _PlayerID, _Start, _Count), delegate { }, null, null, true)
        {
            // The start index is kept only to echo it back to the callback. Example: _Start 20 and
            // _Count 10 send -s20 -c10, and a reply with GIFTS_COUNT 45 and ten GIFT nodes calls
            // m_Success(20, 45, ten gifts).
            m_Start = _Start;
            m_Success = _Success;
            m_Failed = _Failed;
        }

        /// <summary>
        /// Null input gives an empty array; each GIFT node becomes one gift, in order.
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
                            // An OK reply without a GIFTS node is treated as malformed: the throw
                            // leads to the generic text and a failure.
                            if (null == giftsElement)
                                throw new Exception("Error in GETGIFTS response format: Cant find 'GIFTS' node in P node");

                            // A missing GIFTS_COUNT attribute counts as 0.
                            m_GiftsCount = giftsElement.GetIntAttr("GIFTS_COUNT", 0);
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

        public override void ResponseHandler()
        {
            if (!Resolved)
                return;
            if (IsOK)
            {
                if (m_Success != null)
                    m_Success(m_Start, m_GiftsCount, m_Gifts);
            }
            else if (m_Failed != null)
                m_Failed(ErrorMSG);
        }
    }
}
