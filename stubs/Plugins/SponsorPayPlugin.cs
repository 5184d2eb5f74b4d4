// Stand-in for the SponsorPay (Fyber) Unity plugin's missing half: the ad service reports no offers.
using UnityEngine;

namespace SponsorPay
{
    public delegate void BrandEngageRequestResponseReceivedHandler(bool offersAvailable);
    public delegate void BrandEngageRequestErrorReceivedHandler(string message);
    public delegate void BrandEngageResultHandler(string message);

    public class SponsorPayPlugin
    {
        public event BrandEngageRequestResponseReceivedHandler OnBrandEngageRequestResponseReceived;
        public event BrandEngageRequestErrorReceivedHandler OnBrandEngageRequestErrorReceived;
        public event BrandEngageResultHandler OnBrandEngageResultReceived;

        public void RequestBrandEngageOffers(string currencyId, bool queryVCS)
        {
            Debug.Log("SponsorPayPlugin.RequestBrandEngageOffers: no offers");
            if (OnBrandEngageRequestResponseReceived != null)
                OnBrandEngageRequestResponseReceived(false);
        }

        public void StartBrandEngage()
        {
            // Nothing to play without an offer.
            if (OnBrandEngageResultReceived != null)
                OnBrandEngageResultReceived("ERROR");
        }
    }

    // Error and transaction payloads of a Virtual Currency Server answer (VCSResponse); none ever arrives here.
    public class RequestError
    {
    }

    public class SuccessfulCurrencyResponse
    {
    }
}
