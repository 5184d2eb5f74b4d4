/*
 * Registers a new profile from a login, password and nick, each URL-escaped, with Resend off.
 * Success reaches the plain Action through the base handler. Failures go to m_Failed with a
 * localized text chosen by the server's ERROR_ID.
 */
using System;
using System.Xml.Linq;
using UnityEngine;

namespace Network.Packets
{
    public class CreateProfile : Packet
    {
        private Action<string> m_Failed = null;

        public CreateProfile(string _Login, string _Password, string _Nick, Action _Success, Action<string> _Failed, Action _Cancel)
            : base(string.Format("CREATEPROFILE -u{0} -p{1} -n{2}", WWW.EscapeURL(_Login), WWW.EscapeURL(_Password), WWW.EscapeURL(_Nick)), _Success, delegate { }, _Cancel, false)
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
                            string errorID = rElement.GetStrAttr("ERROR_ID", string.Empty);
                            string msg = rElement.GetStrAttr("MSG", string.Empty);
                            // The key is LOGIN_ERROR_ plus ERROR_ID, so ERROR_ID 3 gives
                            // LOGIN_ERROR_3; the server's MSG is also passed to Language.Get.
                            ErrorMSG = Language.Get("LOGIN_ERROR_" + errorID, true, msg);
                        }
                        else
                        {
                            // Any code other than ERROR counts as success only if it is exactly
                            // OK.
                            IsOK = code.Value == "OK";
                        }
                    }
                    else
                        throw new Exception("Error in CREATEPROFILE response format: Cant find 'CODE' attribute in R node");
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
                base.ResponseHandler();
            else if (m_Failed != null)
                m_Failed(ErrorMSG);
        }
    }
}
