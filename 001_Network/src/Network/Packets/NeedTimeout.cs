/*
 * Sends NEED_TIMEOUT for a desk and passes no callbacks to the base.
 */
namespace Network.Packets
{
    public class NeedTimeout : Packet
    {
        public NeedTimeout(ulong _DeskId)
            : base(string.Format("NEED_TIMEOUT -d{0}", _DeskId), null, null, null, true)
        {
        }
    }
}
