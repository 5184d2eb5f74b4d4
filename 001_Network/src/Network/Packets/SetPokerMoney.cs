using System;

namespace Network.Packets
{
    /// <summary>
    /// Sends a money string. Both callbacks receive ErrorMSG.
    /// </summary>
    public class SetPokerMoney : Packet
    {
        public SetPokerMoney(string _PokerMoney, Action<string> _Success, Action<string> _Failed)
            : base(PacketType.SET_POKER_MONEY, delegate {
                if (_Success != null)
                    _Success(ErrorMSG);
            }, delegate {
                if (_Failed != null)
                    _Failed( ErrorMSG);
            })
        {
            packet.Add("money", _PokerMoney);
        }
    }

}
