using System;

namespace Network.Packets
{
    /// <summary>
    /// Sends city, state and country. Success always reports true.
    /// </summary>
    public class SetLocation : Packet
    {
        /// <summary>
        /// The location must not be null; its fields are read in the constructor.
        /// </summary>
        public SetLocation(Location _Location, Action<bool> _Success, Action<string> _Failed)
            : base(PacketType.SET_LOCATION, delegate { 
                        if (_Success != null)
                            _Success(true); 
                    },
                    delegate {
                        if (_Failed != null)
                            _Failed(ErrorMSG);
                    }
             )
        {
            packet.Add("city", _Location.city);
            packet.Add("state", _Location.state);
            packet.Add("country", _Location.country);
        }
    }

}
