/*
 * Sends TN_PLAYNOW with the buy-in as -b instead of a desk type; the callbacks go to the
 * tournament base.
 */
using System;

namespace Network.Packets
{
    public class PlayNowPokerSitnGo : PlayNowPokerTournamentBase
    {
        public PlayNowPokerSitnGo(long _BuyIn, Action _Success, Action<string> _Failed, Action _Cancel)
            : base(string.Format("TN_PLAYNOW -b{0}", _BuyIn), _Success, _Failed, _Cancel)
        {
        }
    }
}
