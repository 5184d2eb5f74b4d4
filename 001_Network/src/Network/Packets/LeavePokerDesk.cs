/*
 * Sends LEAVEDESK for one desk and passes _Success straight to the base.
 */
using System;

namespace Network.Packets
{
    public class LeavePokerDesk : Packet
    {
        public LeavePokerDesk(ulong _DeskId, Action _Success)
            : base(string.Format("LEAVEDESK -d{0}", _DeskId), _Success, null, null, true)
        {
        }
    }
}
