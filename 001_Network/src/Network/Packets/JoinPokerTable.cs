using System;
using System.Xml.Linq;

namespace Network.Packets
{
    public class JoinPokerTable : Packet
    {
        #region Properties

        private int m_Place = 0;

        #endregion

        #region Methods

        /// <summary>
        /// A missing /R/R node leaves IsOK false and ErrorMSG unset.
        /// </summary>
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
                            // D_PLACE is the seat given back by the server; a missing STATE node
                            // throws and becomes the generic format error.
                            m_Place = _Packet.SelectSingleElement("/R/P/STATE").GetIntAttr("D_PLACE");
                            IsOK = true;
                        }
                    }
                    else
                    {
                        throw new Exception("Error in JOIN response format: Cant find 'CODE' attribute in R node");
                    }
                }
            }
            catch (Exception ex)
            {
                // Parse exceptions are logged and reported with the localized generic format
                // message.
                Print.LogException(ex);
                ErrorMSG = Language.Get("ERROR_INVALID_RESPONSE_FORMAT");
            }
        }

        #endregion
    }
}
