/*
 * Sends ACCEPTBUDDY with the event id. On a resolved reply, success goes through the base handler
 * and failure passes the server's error text to _Failed.
 */
using System;

namespace Network.Packets
{
    public class AcceptBuddy : Packet
    {
        private Action<string> m_Failed = null;

        // Accepts the friend request the user event _EventID carries.
        public AcceptBuddy(ulong _EventID, Action _Success, Action<string> _Failed)
            : base(string.Format("ACCEPTBUDDY -e{0}", _EventID), _Success, delegate { }, null, true)
        {
            m_Failed = _Failed;
        }

        public override void ResponseHandler()
        {
            // An unresolved reply ends here without calling either callback.
            if (!Resolved)
                return;
            if (IsOK)
                base.ResponseHandler();
            else if (m_Failed != null)
                m_Failed(ErrorMSG);
        }
    }
}
