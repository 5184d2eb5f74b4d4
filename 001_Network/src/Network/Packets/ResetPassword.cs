using System;
using UnityEngine;

namespace Network.Packets
{
    public class ResetPassword : Packet
    {
        private Action<string> m_Failed = null;

        // Asks the server to mail a new password to the account's e-mail (the player is not logged
        // in). Fails with the server's MSG text, e.g. for an unknown e-mail.
        public ResetPassword(string _Email, Action _Success, Action<string> _Failed, Action _Cancel)
            : base(string.Format("RESETPASSWORD -u{0}", WWW.EscapeURL(_Email)), _Success, delegate { }, _Cancel, false)
        {
            m_Failed = _Failed;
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
