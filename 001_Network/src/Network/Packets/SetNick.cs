/*
 * Builds a nickname change; on success _Success receives the nick that was sent, captured from the
 * argument rather than read from the response, and _Cancel is stored.
 */
using System;

namespace Network.Packets
{
    public class SetNick : Packet
    {
        public SetNick(string _Nick, Action<string> _Success, Action<string> _Failed, Action _Cancel)
            : base(PacketType.SET_NICK, delegate {
                        if (_Success != null)
                            _Success(_Nick);
                    },
                    delegate {
                        if (_Failed != null)
                            _Failed(ErrorMSG);
                    }
            )
        {
            packet.Add("plNick", _Nick);
            Cancel = _Cancel;
        }
    }

}
