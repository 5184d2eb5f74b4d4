/*
 * Asks the server to add a player as a buddy and reports failure as text. The empty fail delegate
 * given to the base constructor only makes the packet a request with an ID; real failures go to
 * m_Failed. Because ResponseParser does not make the packet current, its error text waits in
 * Packet's pending slot until Resolved is set. ResponseHandler then routes success through the
 * base handler, or passes the text to m_Failed.
 */
using System;
using System.Xml.Linq;

namespace Network.Packets
{
    public class AddBuddy : Packet
    {
        private Action<string> m_Failed = null;

        public AddBuddy(ulong _PlayerID, Action _Success, Action<string> _Failed, Action _Cancel)
            : base(string.Format("ADDBUDDY -p{0}", _PlayerID), _Success, delegate { }, _Cancel, true)
        {
            m_Failed = _Failed;
        }

        /// <summary>
        /// Codes 1 to 3 map to localized texts; any other code gives an empty string.
        /// </summary>
        private static string ResponseCodeToString(int _Code)
        {
            switch (_Code)
            {
                case 1:
                    return Language.Get("PACKET_CODE_ADD_BUDDY_1");
                case 2:
                    return Language.Get("PACKET_CODE_ADD_BUDDY_2");
                case 3:
                    return Language.Get("PACKET_CODE_ADD_BUDDY_3");
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// On OK, the reply counts as success only when /R/P/CODE has VALUE 1. Any other value
        /// fails with the text of its code.
        /// </summary>
        override public void ResponseParser(XContainer _Packet)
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
                            string errorId = rElement.GetStrAttr("ERROR_ID", string.Empty);
                            // An empty or missing ERROR_ID gives the generic text. Otherwise the
                            // key is built from it, so ERROR_ID 4 gives ADDBUDDY_ERROR_4.
                            ErrorMSG = string.IsNullOrEmpty(errorId) ? Language.Get("ERROR_PACKET_CANT_ADD_BUDDY") : Language.Get("ADDBUDDY_ERROR_" + errorId);
                        }
                        else if (code.Value == "OK")
                        {
                            var resultInfo = _Packet.SelectSingleElement("/R/P/CODE").GetIntAttr("VALUE");
                            IsOK = resultInfo == 1;
                            if (!IsOK)
                                ErrorMSG = ResponseCodeToString(resultInfo);
                        }
                    }
                    else
                        throw new Exception("Error in ADDBUDDY response format: Cant find 'CODE' attribute in R node");
                }
            }
            catch (Exception e)
            {
                Print.LogException(e);
                // Any exception, including a missing CODE, is logged and replaced by the generic
                // add-buddy error.
                ErrorMSG = Language.Get("ERROR_PACKET_CANT_ADD_BUDDY");
            }
        }

        public override void ResponseHandler()
        {
            if (!Resolved)
                return;
            // When IsOK is false the base handler is skipped, so the empty fail delegate is never
            // called.
            if (IsOK)
                base.ResponseHandler();
            else if (m_Failed != null)
                m_Failed(ErrorMSG);
        }
    };
}
