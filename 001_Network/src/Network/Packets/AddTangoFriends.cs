/*
 * Sends ADDTANGOFRIENDS with the IDs comma-joined, with Resend set and no ID or callbacks.
 */
namespace Network.Packets
{
    public class AddTangoFriends : Packet
    {
        public AddTangoFriends(string[] _IDList)
            : base(string.Format("ADDTANGOFRIENDS -f{0}", string.Join(",", _IDList)), true)
        {
        }
    }
}
