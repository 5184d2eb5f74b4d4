/*
 * Adapts Tapjoy events to VideoProvider. RequestVideo stores callbacks through the base, resets
 * both flags and sends a new preloading TapjoyEvent with this object as listener.
 * SendEventSucceeded records whether content exists and fails the request if not; ContentIsReady
 * marks it downloaded and completes the request successfully, so success needs both callbacks.
 * ShowVideo plays only when both flags are set, and ContentDidDisappear reports completion.
 */
using System;
using System.Collections.Generic;

public class TapjoyVideoProvider : VideoProvider, ITapjoyEvent 
{
	public TapjoyVideoProvider() : base()
    {
    }
	
	public override bool VideoAvailable
    {
        get
        {
			Print.Log(string.Format("Tapjoy content available: {0}, Tapjoy content ready: {1}", m_TapjoyContentAvailable, m_TapjoyContentReady));
            return (m_TapjoyContentAvailable == true && m_TapjoyContentReady == true); 
        }
    }

    public override string ProviderId
    {
        get
        {
            return "tapjoy";
        }
    }

    public override void RequestVideo(Dictionary<string, string> _Params, Action _OnSuccess, Action _OnFail)
    {
        RequestVideo( _OnSuccess, _OnFail );
		
		string event_name = string.Empty;
		string event_parameter = string.Empty;
		// A missing event_name or event_parameter is sent as an empty string.
		if(_Params.ContainsKey("event_name"))
		{
			event_name = _Params["event_name"];
		}
		if(_Params.ContainsKey("event_parameter"))
		{
			event_parameter = _Params["event_parameter"];
		}
		
		Print.Log(string.Format("Request tapjoy video event: {0}, parameter: {1}", event_name, event_parameter));
		
		// Flags from an earlier request are cleared so VideoAvailable stays false until this
		// request's callbacks arrive.
		m_TapjoyContentAvailable = false;
		m_TapjoyContentReady = false;
		m_TapjoyEvent = new TapjoyEvent(event_name, event_parameter, this);
		m_TapjoyEvent.EnablePreload(true);
		m_TapjoyEvent.Send();
    }

    public override void ShowVideo(Action _OnCompleteVideoOffeer)
    {
        base.ShowVideo(_OnCompleteVideoOffeer);

        if (m_TapjoyContentAvailable)
        {
            if (m_TapjoyContentReady)
            {
                m_TapjoyEvent.Show();
                SendStatus(Status.VIDEO_PLAY_START);
                Print.Log("Tapjoy show video");
            }
            else
            {
                Print.Log("Tapjoy content not finished downloading");
            }
        }
        else
        {
            Print.Log("No Tapjoy content available");
        }
    }
	
	/// <summary>
	/// Available content alone does not run the success callback; that waits for ContentIsReady.
	/// </summary>
	public void SendEventSucceeded(TapjoyEvent _TapjoyEvent, bool _ContentIsAvailable)
	{
		Print.LogError(string.Format("Tapjoy send event succeded, content is avaialable: {0}", _ContentIsAvailable));
		m_TapjoyContentAvailable = _ContentIsAvailable;
        if (!m_TapjoyContentAvailable)
        {
            OnFailRequest_EventHandler();
        }
	}
	
	public void ContentIsReady(TapjoyEvent _TapjoyEvent, int _Status)
	{
		Print.Log(string.Format("Tapjoy content is ready with status {0}", _Status));
		// A status below 1 leaves the request pending with no callback run.
		if (_Status >= 1)
		{
			m_TapjoyContentReady = true;
			OnSuccessRequest_EventHandler();
		}
	}
	
	/// <summary>
	/// No outcome is checked: any disappearance sends VIDEO_PLAY_FINISH and runs the completion
	/// callback.
	/// </summary>
	public void ContentDidDisappear(TapjoyEvent _TapjoyEvent)
	{
		Print.Log("Tapjoy on complete videooffer");
		OnCompleteVideoOffer_EventHandler();
	}
	
	public void SendEventFailed(TapjoyEvent _TapjoyEvent, string _Error)
	{
		Print.Log(string.Format("Tapjoy send event failed: {0}", _Error));
        OnFailRequest_EventHandler();
	}
	
	public void ContentDidAppear(TapjoyEvent _TapjoyEvent) {}
	public void DidRequestAction(TapjoyEvent _TapjoyEvent, TapjoyEventRequest _Request) {}
	
	TapjoyEvent m_TapjoyEvent;
	
	bool m_TapjoyContentAvailable;
	bool m_TapjoyContentReady;
}
