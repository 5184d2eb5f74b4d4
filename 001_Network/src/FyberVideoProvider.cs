/*
 * Adapts the SponsorPay plugin to VideoProvider. The constructor subscribes three plugin events;
 * RequestVideo stores callbacks through the base and asks the plugin for offers, and the response
 * or error handler records availability and runs the success or fail callback. ShowVideo starts
 * the engagement only when offers were reported, and the result handler reports completion.
 * Uninitialize removes the three subscriptions.
 */
using System;
using System.Collections.Generic;
using SponsorPay;

public class FyberVideoProvider : VideoProvider 
{
	public FyberVideoProvider(SponsorPayPlugin _FyberPlugin) : base()
    {
		m_FyberPlugin = _FyberPlugin;

        // With a null plugin nothing is subscribed and m_OffersAvailable stays false.
        if (m_FyberPlugin == null)
        {
			Print.Log("Fyber plugin is null");
            return;
        }

		m_FyberPlugin.OnBrandEngageRequestResponseReceived += new BrandEngageRequestResponseReceivedHandler(OnSPBrandEngageResponseReceived);
		m_FyberPlugin.OnBrandEngageRequestErrorReceived += new BrandEngageRequestErrorReceivedHandler(OnSPBrandEngageErrorReceived);
		m_FyberPlugin.OnBrandEngageResultReceived += new BrandEngageResultHandler(OnMBEResultReceived);
    }

    public override bool VideoAvailable
    {
        get
        {
			Print.Log(string.Format("Fyber offers avialable: {0}", m_OffersAvailable));
			return m_OffersAvailable;
        }
    }

    public override string ProviderId
    {
        get
        {
            return "fyber";
        }
    }
	
	public override void RequestVideo(Dictionary<string, string> _Params, Action _OnSuccess, Action _OnFail)
    {
        // The base overload sends VIDEO_REQUESTED and stores both callbacks before the plugin is
        // asked, so the plugin's response finds this request's callbacks.
        RequestVideo( _OnSuccess, _OnFail );

		Print.Log("Request Fyber video");

		// A missing currency_id is sent as an empty string.
		string CurrencyId = string.Empty;
		if(_Params.ContainsKey("currency_id"))
		{
			CurrencyId = _Params["currency_id"];
		}
		m_FyberPlugin.RequestBrandEngageOffers(CurrencyId, false);
    }

    public override void ShowVideo( Action _OnCompleteVideoOffer )
    {
        base.ShowVideo( _OnCompleteVideoOffer );
		if(m_OffersAvailable == true) 
		{
            Print.Log("Fyber show video");
            SendStatus( VideoProvider.Status.VIDEO_PLAY_START );
			m_FyberPlugin.StartBrandEngage();
		}
		else
		{
			Print.Log("No fyber offers are currently available");
		}
    }
    
    public override void Uninitialize()
    {
        base.Uninitialize();
        // Removal with a new delegate works because delegates for the same method and target
        // compare equal.
        m_FyberPlugin.OnBrandEngageRequestResponseReceived -= new BrandEngageRequestResponseReceivedHandler(OnSPBrandEngageResponseReceived);
        m_FyberPlugin.OnBrandEngageRequestErrorReceived -= new BrandEngageRequestErrorReceivedHandler(OnSPBrandEngageErrorReceived);
        m_FyberPlugin.OnBrandEngageResultReceived -= new BrandEngageResultHandler(OnMBEResultReceived);    
    }

	public void OnSPBrandEngageResponseReceived(bool _OffersAvailable)
	{
		m_OffersAvailable = _OffersAvailable;
		Print.Log(string.Format("Fyber offers available: {0}", m_OffersAvailable));
        if (!m_OffersAvailable)
        {
            OnFailRequest_EventHandler();
        }
        else
        {
            OnSuccessRequest_EventHandler();
        }
	}

    public void OnSPBrandEngageErrorReceived(string _Message)
	{
		Print.Log(string.Format("Fyber error received: {0}", _Message));
		// Clearing the flag keeps VideoAvailable false after an error.
		m_OffersAvailable = false;
		OnFailRequest_EventHandler();
	}
    
    public void OnMBEResultReceived(string _Message)
	{
		Print.Log(string.Format("Fyber on complete videooffer. Result {0}", _Message));
		// Completion runs for every result, so "CLOSE_ABORTED" and "ERROR" send VIDEO_PLAY_FINISH
		// first and then VIDEO_PLAY_FAILS.
		OnCompleteVideoOffer_EventHandler();
		
		if(_Message == "CLOSE_ABORTED" || _Message == "ERROR")
		{
            SendStatus( VideoProvider.Status.VIDEO_PLAY_FAILS );
		}
	}

    private SponsorPayPlugin m_FyberPlugin;
	private bool m_OffersAvailable;
}
