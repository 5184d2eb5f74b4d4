using System;

namespace Network.Packets
{
    /// <summary>
    /// Same as the play-now request, but for a tournament: the subclasses give the TN_PLAYNOW
    /// command. The table itself arrives later in a "tn_playnow" notification.
    /// </summary>
    public class PlayNowPokerTournamentBase : Packet
    {
        private Action<string> m_Failed = null;

        public PlayNowPokerTournamentBase(string _Command, Action _Success, Action<string> _Failed, Action _Cancel)
            : base(_Command, _Success, delegate { }, _Cancel, true)
        {
            m_Failed = _Failed;
        }

        public override void ResponseHandler()
        {
            if (!Resolved)
                return;
            if (IsOK)
                base.ResponseHandler();
            else if (m_Failed != null)
                m_Failed(ErrorMSG);
        }
    }
}
