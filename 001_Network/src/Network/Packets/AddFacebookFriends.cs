/*
 * Builds a friends-adding request whose ids field is one string of identifiers; failures pass
 * ErrorMSG to _Failed when set.
 */
using System;

namespace Network.Packets
{
    public class AddFacebookFriends : Packet
    {
        public AddFacebookFriends(string _FriendsIDs, Action _Success, Action<string> _Failed)
            : base(PacketType.ADD_FRIENDS, _Success, delegate {
                if (_Failed != null)
                    _Failed(ErrorMSG);
            })
        {
            packet.Add("ids", _FriendsIDs);
        }
    }

}
