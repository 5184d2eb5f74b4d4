/*
 * Registers a push token, sending a fixed vendor string, the token and a remote type id; no cancel
 * callback is set.
 */
using System;

namespace Network.Packets
{
    public class SetPushToken : Packet
    {
        public SetPushToken(string _Token, int _RemoteTypeID, Action _Success, Action<string> _Failed): base(PacketType.SET_PUSH_TOKEN, _Success, delegate 
        {
            if (_Failed != null)
                _Failed(ErrorMSG);
    })
        {
            packet.Add("vendor", "androPush");
            packet.Add("token", _Token);
            packet.Add("remoteType", _RemoteTypeID);
        }
    }
}
