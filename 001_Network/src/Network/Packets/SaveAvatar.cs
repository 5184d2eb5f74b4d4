using System;

namespace Network.Packets
{
    /// <summary>
    /// Saves the avatar for the player id.
    /// </summary>
    public class SaveAvatar : Packet
    {
        public SaveAvatar(int _EgocentricPlayerID, Action _Success, Action<string> _Failed)
            : base(PacketType.SAVE_AVATAR, _Success, delegate {
                if (_Failed != null)
                    _Failed(ErrorMSG);
            })
        {
            packet.Add("plID", _EgocentricPlayerID);
        }
    }

}
