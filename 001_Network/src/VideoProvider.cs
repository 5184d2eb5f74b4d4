/*
 * Base for video-ad providers: keeps the current request's success and fail callbacks and the
 * completion callback, and reports each stage as a metrics event and a statistics entry. The
 * subclasses here call the protected RequestVideo first in their RequestVideo and call the base in
 * ShowVideo, so the protected handlers have callbacks to run.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public abstract class VideoProvider 
{
    public enum Status
    {
        VIDEO_REQUESTED,
        VIDEO_REQUEST_SUCCESS,
        VIDEO_REQUEST_FAIL,
        VIDEO_PLAY_START,
        VIDEO_PLAY_FINISH,
        VIDEO_PLAY_FAILS
    }
    
    public abstract string ProviderId { get; }
    public abstract bool VideoAvailable { get; }
    /// <summary>
    /// Parameters are dependent on provider(like event_name = 60froyo for tapjoy)
    /// </summary>
    /// <param name="_Params"></param>
    /// <param name="_OnSuccess"></param>
    /// <param name="_OnFail"></param>
    public abstract void RequestVideo(Dictionary<string, string> _Params, Action _OnSuccess, Action _OnFail);
	protected Dictionary<string, string> RequestParameters { get; private set; }
	
	public virtual void ShowVideo(Action _OnCompleteVideoOffer)
    {
        m_OnCompleteVideoOffer = _OnCompleteVideoOffer;
    }
		
	public virtual void Uninitialize() {}

    protected void OnCompleteVideoOffer_EventHandler()
    {
        SendStatus( VideoProvider.Status.VIDEO_PLAY_FINISH );

        // A missing completion callback is only logged; a stored callback is kept and runs again
        // on any later completion.
        if (m_OnCompleteVideoOffer != null)
        {
            m_OnCompleteVideoOffer();
        }
        else
        {
            Print.Log("OnCompleteVideoOffer for " + ProviderId + " is empty");
        }
    }

    protected void OnSuccessRequest_EventHandler()
    {
        SendStatus( VideoProvider.Status.VIDEO_REQUEST_SUCCESS );

        if( m_OnSuccessRequest != null )
        {
            m_OnSuccessRequest();
        }
    }

    protected void OnFailRequest_EventHandler()
    {
        SendStatus( VideoProvider.Status.VIDEO_REQUEST_FAIL );

        if( m_OnFailRequest != null )
        {
            m_OnFailRequest();
        }
    }

    /// <summary>
    /// A new request replaces both callbacks, so callbacks from an unfinished earlier request are
    /// no longer run.
    /// </summary>
    protected void RequestVideo(Action _OnSuccess, Action _OnFail)
    {
        SendStatus(VideoProvider.Status.VIDEO_REQUESTED);
        m_OnSuccessRequest = _OnSuccess;
        m_OnFailRequest = _OnFail;
    }

    protected void SendStatus(Status _Status)
    {
        ulong uid = Account.instance != null ? Account.instance.ID : Account.LastUID;

        // If for some reason ID is INVALID use last cached account ID
        if (uid == PlayerInfo.INVALID_ID)
        {
            uid = Account.LastUID;
        }

        // Adjust event name
        MetricsEventType eventType = (MetricsEventType) Enum.Parse(typeof(MetricsEventType), _Status.ToString());
        
        // The provider id is URL-escaped for metrics but passed raw to StatisticManager.
        MetricsManager.instance.Send(eventType, new Dictionary<string, string>() {{"provider_id", WWW.EscapeURL(ProviderId)}});
		StatisticManager.LogVideoOfferEvent( _Status, ProviderId );
    }
    
    private Action m_OnSuccessRequest;
    private Action m_OnFailRequest;
    private Action m_OnCompleteVideoOffer;
}
