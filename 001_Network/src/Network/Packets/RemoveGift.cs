/*
 * Builds a removal request for one gift by id, with gt fixed at 1; failures pass ErrorMSG to a
 * non-null _Failed.
 */
using System;

namespace Network.Packets
{
    public class RemoveGift : Packet
    {
        public RemoveGift(int _GiftID, Action _Success, Action<string> _Failed)
            : base(PacketType.REMOVE_GIFT, _Success, delegate {
                if (_Failed != null)
                    _Failed(ErrorMSG);
            })
        {
            packet.Add("gt", 1); // 0 - text message / 1 - social gift
            packet.Add("id", _GiftID);
        }
    }
}
