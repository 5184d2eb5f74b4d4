using System;

namespace Network.Packets
{
    /// <summary>
    /// Posts a chat line. Success has no callback; only failures are reported.
    /// </summary>
    public class ChatAdd : Packet
    {
        public ChatAdd(int _PlayerID, string _Text, Action<string> _Failed)
            : base(PacketType.CHAT_ADD, null, delegate {
                if (_Failed != null)
                    _Failed(ErrorMSG);
            })
        {
            packet.Add("id", _PlayerID);
            packet.Add("text", _Text);

        }
    }
}
