/*
 * Fetches the daily bonus state. ResponseParser builds a DailyBonusInfo from the DAILY_BONUS
 * element. Once the packet is resolved, ResponseHandler gives that object to the success callback
 * on OK, or the error text to the failure callback.
 */
using System;
using System.Xml.Linq;

namespace Network.Packets
{
    public class SeeDailyBonus : Packet {
        private DailyBonusInfo m_DailyBonusInfo;
        private Action<DailyBonusInfo> m_Success;
        private Action<string> m_Failed;

        public SeeDailyBonus(Action<DailyBonusInfo> _Success, Action<string> _Failed)
            : base("SEEDAILYBONUS", delegate { }, null, null, true)
        {
            m_Success = _Success;
            m_Failed = _Failed;
        }

        public override void ResponseParser(XContainer _Packet) {
            try {
                var node = _Packet.SelectSingleElement("/R/R");
                if (node != null) {
                    var attr = node.Attribute("CODE");
                    if (attr != null) {
                        if (attr.Value == "ERROR") {
                            ErrorMSG = node.GetStrAttr("MSG");
                        } else if (attr.Value == "OK") {
                            IsOK = true;
                        }
                        // Built for any reply that has a CODE attribute, ERROR included, since it
                        // sits outside the OK branch; on ERROR the handler still reports only
                        // ErrorMSG.
                        m_DailyBonusInfo = new DailyBonusInfo(_Packet.SelectSingleElement("/R/P/DAILY_BONUS"));

                    } else {
                        throw new Exception("Error in SEEDAILYBONUS response format: Cant find 'CODE' attribute in R node");
                    }
                }
            } catch (Exception e) {
                Print.LogException(e);
                ErrorMSG = Language.Get("ERROR_INVALID_RESPONSE_FORMAT", false, (string) null);
            }
        }

        public override void ResponseHandler() {
            if (!Resolved) {
                return;
            }
            if (IsOK) {
                if (m_Success != null) {
                    m_Success(m_DailyBonusInfo);
                }
            } else if (m_Failed != null) {
                m_Failed(ErrorMSG);
            }
        }
    }
}
