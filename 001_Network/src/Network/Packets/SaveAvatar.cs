/*
 * Builds a request with no fields of its own; failures pass ErrorMSG to _Failed, and _Cancel is
 * stored.
 */
using System;

namespace Network.Packets
{
    public class SaveAvatar : Packet
    {
        public SaveAvatar(Action _Success, Action<string> _Failed, Action _Cancel)
            : base(PacketType.SAVE_AVATAR, _Success, delegate {
                if (_Failed != null)
                    _Failed(ErrorMSG);
            })
        {
            Cancel = _Cancel;
        }
    }

}
