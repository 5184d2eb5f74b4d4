/*
 * Builds a play-now request sending only the player id; the success handler receives the response
 * object and unpacks it through dynamic member access into seven values for _Success.
 */
using System;

namespace Network.Packets
{
    public class PlayNowPoker : Packet
    {
        public PlayNowPoker(int _PlayerID, Action<PokerGameType, int, string, int, int, int, int> _Success, Action<string> _Failed)
            : base(PacketType.PLAY_NOW,
                    delegate(object _Obj) {
                        // insType is cast to int before mapping to a game type, while insID goes
                        // through unchanged as the last argument.
                        if (_Success != null)
                            _Success(GetPokerGameType((int)((dynamic)_Obj).insType), GetID((dynamic)_Obj), GetMethod((dynamic)_Obj), GetMinPlayers((dynamic)_Obj), GetSmallBlind((dynamic)_Obj), GetFee((dynamic)_Obj), ((dynamic)_Obj).insID);
                    },
                    delegate {
                        if (_Failed != null)
                            _Failed(ErrorMSG);
                    }
             )
        {
            packet.Add("id", _PlayerID);
        }
    }
}
