/*
 * Builds a transfer request with a player id and a signed long amount; failure hands ErrorMSG to
 * _Failed, and _Cancel is stored.
 */
using System;

namespace Network.Packets
{
    public class Transfer : Packet
    {
        public Transfer(ulong _PlayerID, long _Amount, Action _Success, Action<string> _Failed, Action _Cancel)
            : base(PacketType.TRANSFER, _Success, delegate {
                if (_Failed != null)
                    _Failed(ErrorMSG);
            })
        {
            this.packet.Add("id", _PlayerID);
            this.packet.Add("amount", _Amount);
            Cancel = _Cancel;
        }
    }
}
