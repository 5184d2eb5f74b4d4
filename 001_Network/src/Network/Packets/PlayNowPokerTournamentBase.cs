using System;

namespace Network.Packets
{
    /// <summary>
    /// Same as the play-now request, but it adds a freeOnly flag.
    /// </summary>
    public class PlayNowPokerTournamentBase : Packet
    {
        public PlayNowPokerTournamentBase(int _PlayerID, bool _FreeOnly, Action<PokerGameType, int, string, int, int, int, int> _Success, Action<string> _Failed)
            : base(PacketType.PLAY_NOW,
                    delegate(object _Obj) {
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
            // The flag is sent as an integer: 1 for free only, 0 otherwise.
            packet.Add("freeOnly", _FreeOnly ? 1 : 0);
        }
    }
}
