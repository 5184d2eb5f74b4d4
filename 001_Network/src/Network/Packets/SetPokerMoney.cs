/*
 * Builds a request setting poker money for a desk, sending the desk id and amount; both callbacks
 * are null-checked, failure passes ErrorMSG, and _Cancel is stored.
 */
using System;

namespace Network.Packets
{
    public class SetPokerMoney : Packet
    {
        public SetPokerMoney(ulong _DeskID, long _PokerMoney, Action _Success, Action<string> _Failed, Action _Cancel)
            : base(PacketType.SET_POKER_MONEY, delegate {
                if (_Success != null)
                    _Success();
            }, delegate {
                if (_Failed != null)
                    _Failed( ErrorMSG);
            })
        {
            packet.Add("desk", _DeskID);
            packet.Add("money", _PokerMoney);
            Cancel = _Cancel;
        }
    }

}
