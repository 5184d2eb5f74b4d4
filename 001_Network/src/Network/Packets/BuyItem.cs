/*
 * Builds a buy request carrying the player and item identifiers; both callbacks are wrapped so a
 * null _Success or _Failed is skipped, and _Cancel is stored on the packet.
 */
using System;

namespace Network.Packets
{
    public class BuyItem : Packet
    {
        public BuyItem(ulong _PlayerID, string _ItemID, Action _Success, Action<string> _Failed, Action _Cancel)
            : base(PacketType.BUY_ITEM, delegate {
                if (_Success != null)
                    _Success();
            },
                    delegate {
                        if (_Failed != null)
                            _Failed(ErrorMSG);
                    }
            )
        {
            Cancel = _Cancel;
            packet.Add("plID", _PlayerID);
            packet.Add("itemID", _ItemID);
        }
    }

}
