/*
 * Claims the daily bonus and passes the parsed bonus info to m_Success, or the error text to
 * m_Failed. The empty success delegate given to the base only makes the packet a request with an
 * ID. Results are stored by ResponseParser and delivered by ResponseHandler once the packet is
 * resolved.
 */
using System;
using System.Xml.Linq;

namespace Network.Packets
{
    public class ClaimDailyBonus : Packet
    {
        DailyBonusInfo m_DailyBonusInfo = null;
        private Action<DailyBonusInfo> m_Success = null;
        private Action<string> m_Failed = null;

        public ClaimDailyBonus(Action<DailyBonusInfo> _Success, Action<string> _Failed)
            : base("CLAIMDAILYBONUS", delegate { }, null, null, true)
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
                        if (code.Value == "ERROR")
                        {
                            ErrorMSG = rElement.GetStrAttr("MSG");
                        }
                        else if (code.Value == "OK")
                        {
                            IsOK = true;
                        }
                        // The bonus info is built for any CODE value, including ERROR, but it is
                        // handed on only when IsOK is true.
                        m_DailyBonusInfo = new DailyBonusInfo(_Packet.SelectSingleElement("/R/P/DAILY_BONUS"));
                    }
                    else
                        throw new Exception("Error in CLAIMDAILYBONUS response format: Cant find 'CODE' attribute in R node");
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
                    m_Success(m_DailyBonusInfo);
            }
            else if (m_Failed != null)
                m_Failed(ErrorMSG);
        }
    }
}
