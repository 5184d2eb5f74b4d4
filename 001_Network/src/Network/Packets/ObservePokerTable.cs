using System;
using System.Xml.Linq;

namespace Network.Packets
{
    public class ObservePokerTable : Packet
    {
        #region Properties
        private PokerTableState m_PokerTableState = null;
        private ulong m_DeskId = 0;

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
                            // m_DeskId is never set in this class, so the state is built with desk
                            // ID 0.
                            m_PokerTableState = new PokerTableState(_Packet.SelectSingleElement("/R/P"), m_DeskId);
                            IsOK = true;
                        }
                    }
                    else
                    {
                        throw new Exception("Error in OBSERVE response format: Cant find 'CODE' attribute in R node");
                    }
                }
            }
            catch (Exception ex)
            {
                // Parse exceptions, including those from the PokerTableState constructor, are
                // logged and reported with the generic message.
                Print.LogException(ex);
                ErrorMSG = Language.Get("ERROR_INVALID_RESPONSE_FORMAT");
            }
        }

        #endregion
    }
}
