/*
 * Sends TN_PLAYNOW with the desk type as -t, so 5 gives "TN_PLAYNOW -t5"; the callbacks go to the
 * tournament base.
 */
using System;

namespace Network.Packets
{
    public class PlayNowPokerShootout : PlayNowPokerTournamentBase
    {
        public PlayNowPokerShootout(long _DeskType, Action _Success, Action<string> _Failed, Action _Cancel)
            : base(string.Format("TN_PLAYNOW -t{0}",_DeskType), _Success, _Failed, _Cancel)
        {
        }
    }
}
