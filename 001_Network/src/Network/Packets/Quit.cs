/*
 * Two packets that expect no reply payload. Quit sends QUIT, with -r1 appended when _Reconnect is
 * true. SetStatus sends a free-text status and, once resolved, returns that same string to its
 * success callback.
 */
using System;

namespace Network.Packets
{
    public class Quit : Packet
    {
        public Quit(bool _Reconnect = false)
            : base(!_Reconnect ? "QUIT" : "QUIT -r1", null, null, null, true)
        {
        }
    }

    public class SetStatus : Packet
    {
        /// <summary>
        /// Public and mutable; SetStatus itself does not check the status length against it.
        /// </summary>
        public static int MaxLength = 40;

        private string m_Status;
        private Action<string> m_Success;
        private Action<string> m_Failed;

        // The status is URL-escaped like other free text; success gives back the status sent.
        public SetStatus(string _Status, Action<string> _Success, Action<string> _Failed, Action _Cancel)
            : base(string.Format("SETSTATUS -s{0}", UnityEngine.WWW.EscapeURL(_Status)), delegate { }, null, _Cancel, true)
        {
            m_Status = _Status;
            m_Success = _Success;
            m_Failed = _Failed;
        }

        public override void ResponseHandler()
        {
            if (!Resolved)
                return;
            if (IsOK)
            {
                if (m_Success != null)
                    m_Success(m_Status);
            }
            else if (m_Failed != null)
                m_Failed(ErrorMSG);
        }
    }
}
