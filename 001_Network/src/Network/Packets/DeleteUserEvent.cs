/*
 * Sends a DELETEUSEREVENT command carrying the event id and routes the reply: an OK reply goes to
 * the base handling, a failure passes the error text to the failure callback.
 */
using System;

namespace Network.Packets
{
    public class DeleteUserEvent : Packet
    {
        private Action<string> m_Failed = null;

        // Removes a user event from the server once the player has seen it.
        public DeleteUserEvent(ulong _EventID, Action _Success, Action<string> _Failed)
            : base(string.Format("DELETEUSEREVENT -e{0}", _EventID), _Success, delegate { }, null, true)
        {
            m_Failed = _Failed;
        }

        public override void ResponseHandler()
        {
            // Nothing runs before the reply resolves, so neither callback fires early.
            if (!Resolved)
                return;
            if (IsOK)
                base.ResponseHandler();
            else if (m_Failed != null)
                m_Failed(ErrorMSG);
        }
    }
}
