/*
 * Sends ACCEPT_GIFT with the offer ID and 1 or 0; with no callbacks, no ID is appended.
 */
using System;

namespace Network.Packets
{
    public class AcceptGift : Packet
    {
        public AcceptGift(UInt64 _OfferID, bool _Accept)
            : base(string.Format("ACCEPT_GIFT -o{0} -a{1}", _OfferID, _Accept ? "1" : "0"), null, null, null, false)
        {
        }
    }
}
