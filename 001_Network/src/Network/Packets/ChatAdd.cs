/*
 * Builds a chat request with desk id and message text; on failure a non-null _Failed receives
 * ErrorMSG.
 */
using System;

namespace Network.Packets
{
    public class ChatAdd : Packet
    {
        public ChatAdd(ulong _DeskID, string _Text, Action _Success, Action<string> _Failed)
            : base(PacketType.CHAT_ADD, _Success, delegate {
                if (_Failed != null)
                    _Failed(ErrorMSG);
            })
        {
            packet.Add("desk", _DeskID);
            packet.Add("text", _Text);

        }
    }
}
