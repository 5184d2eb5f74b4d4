/*
 * Claims a quest's reward with GETQUESTREWARD. Success reaches the plain Action through the base
 * handler. The empty fail delegate only makes the packet a request; failures go to m_Failed with
 * the error text.
 */
using System;
using System.Xml.Linq;

namespace Network.Packets
{
    public class ClaimQuestReward : Packet
    {
        private Action<string> m_Failed = null;

        public ClaimQuestReward(ulong _QuestID, Action _Success, Action<string> _Failed)
            : base(string.Format("GETQUESTREWARD -q{0}", _QuestID), _Success, delegate { }, null, true)
        {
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
                    }
                    else
                        throw new Exception("Error in GETQUESTREWARD response format: Cant find 'CODE' attribute in R node");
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
            // Only CODE OK sets IsOK. ERROR, any other code and a reply with no /R/R node all end
            // in m_Failed.
            if (IsOK)
                base.ResponseHandler();
            else if (m_Failed != null)
                m_Failed(ErrorMSG);
        }
    }
}
