// Stand-in for the Adventize offer-wall SDK: the offer wall reports no offers.
using System;
using UnityEngine;

public static class AdventizeSDK
{
    public static void StartSession(string appId, string secret)
    {
    }

    public static void GetOffers(Action<Adventize.OfferWallItem[]> onOffers, Action onError)
    {
        // No offers is reported the way an offer wall without fill does: through the error callback.
        Debug.Log("AdventizeSDK.GetOffers: no offers");
        if (onError != null)
            onError();
    }
}

namespace Adventize
{
    public class OfferWallItem
    {
        public string Name { get; set; }
        public string Description { get; set; }
        public string IconUrl { get; set; }
        public string ClickUrl { get; set; }
        public string Cost { get; set; }
        public long Payout { get; set; }
    }
}
