/*
 * Sends ANTE for a desk and hands no callbacks to the base.
 */
namespace Network.Packets
{
    public class PokerAnte : Packet
    {
        public PokerAnte(ulong _DeskId)
            : base(string.Format("ANTE -d{0}", _DeskId), null, null, null, true)
        {
        }
    }
}
