using System;

namespace Network.Packets
{
    public class BuyItem : Packet
    {
        /// <summary>
        /// Buys an item for a player. On success it hands back the requested item id.
        /// </summary>
        public BuyItem(int _PlayerID, int _ItemID, Action<int> _Success, Action<string> _Failed)
            : base(PacketType.BUY_ITEM, delegate {
                if (_Success != null)
                    _Success(_ItemID);
            },
                    delegate {
                        if (_Failed != null)
                            _Failed(ErrorMSG);
                    }
            )
        {
            packet.Add("plID", _PlayerID);
            packet.Add("itemID", _ItemID);
        }
    }

}
