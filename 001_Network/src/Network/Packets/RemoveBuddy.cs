/*
 * Builds a request removing the player with the given id; _Cancel is kept on the packet, and
 * failures report ErrorMSG to _Failed.
 */
using System;

namespace Network.Packets
{
    public class RemoveBuddy : Packet
    {
        public RemoveBuddy(ulong _PlayerID, Action _Success, Action<string> _Failed, Action _Cancel)
            : base(PacketType.REMOVE_BUDDY, _Success, delegate {
                if (_Failed != null)
                    _Failed(ErrorMSG);
            })
        {
            packet.Add("id", _PlayerID);
            Cancel = _Cancel;
        }
    }

}
