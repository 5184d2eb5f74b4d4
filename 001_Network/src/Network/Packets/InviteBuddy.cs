/*
 * Builds an invite request naming a player id and desk id; on failure a non-null _Failed receives
 * ErrorMSG.
 */
using System;

namespace Network.Packets
{
    public class InviteBuddy : Packet
    {
        public InviteBuddy(ulong _PlayerID, ulong _DeskID, Action _Success, Action<string> _Failed)
            : base(PacketType.INVITE_BUDDY, _Success, delegate {
                if (_Failed != null)
                    _Failed(ErrorMSG);
            })
        {
            packet.Add("id", _PlayerID);
            packet.Add("desk", _DeskID);
        }
    }

}
