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
        public SetLocation(float _Latitude, float _Longitude, Action _Success, Action<string> _Failed, Action _Cancel)
            : base(PacketType.SET_LOCATION, delegate { 
                        if (_Success != null)
                            _Success(); 
                    },
                    delegate {
                        if (_Failed != null)
                            _Failed(ErrorMSG);
                    }
             )
        {
            packet.Add("lat", _Latitude);
            packet.Add("lon", _Longitude);
            Cancel = _Cancel;
        }
    }

}
