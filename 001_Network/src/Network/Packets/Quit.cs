namespace Network.Packets
{
    public class Quit : Packet
    {
        /// <summary>
        /// Passing true appends -r1 to the QUIT command.
        /// </summary>
        public Quit(bool _Reconnect = false)
            : base(!_Reconnect ? "QUIT" : "QUIT -r1", null, null, null, true)
        {
        }
    }

    public class SetStatus : Packet
    {
        /// <summary>
        /// Static and writable, so a change here affects every reader.
        /// </summary>
        public static int MaxLength = 40;
    }
}
