/*
 * Packs both coordinates as floats under lat and lon; the success and failure callbacks are
 * wrapped so a null one is skipped, failure passes ErrorMSG, and _Cancel is stored on the packet.
 */
using System;

namespace Network.Packets
{
    /// <summary>
    /// Sends the latitude and longitude.
    /// </summary>
    public class SetLocation : Packet
    {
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
