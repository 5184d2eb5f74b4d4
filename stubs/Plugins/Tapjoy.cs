// Stand-in for the Tapjoy Unity plugin's event API: the ad service answers every event with no content.
using UnityEngine;

public interface ITapjoyEvent
{
    void SendEventSucceeded(TapjoyEvent tapjoyEvent, bool contentIsAvailable);
    void SendEventFailed(TapjoyEvent tapjoyEvent, string error);
    void ContentIsReady(TapjoyEvent tapjoyEvent, int status);
    void ContentDidAppear(TapjoyEvent tapjoyEvent);
    void ContentDidDisappear(TapjoyEvent tapjoyEvent);
    void DidRequestAction(TapjoyEvent tapjoyEvent, TapjoyEventRequest request);
}

// An action the content asks the app to take; never raised here.
public class TapjoyEventRequest
{
}

public class TapjoyEvent
{
    private readonly string m_Name;
    private readonly string m_Parameter;
    private readonly ITapjoyEvent m_Callback;

    public TapjoyEvent(string eventName, string eventParameter, ITapjoyEvent callback)
    {
        m_Name = eventName;
        m_Parameter = eventParameter;
        m_Callback = callback;
    }

    public void EnablePreload(bool enable)
    {
    }

    public void Send()
    {
        Debug.Log(string.Format("TapjoyEvent.Send '{0}' '{1}': no content", m_Name, m_Parameter));
        if (m_Callback != null)
            m_Callback.SendEventSucceeded(this, false);
    }

    public void Show()
    {
        Debug.Log("TapjoyEvent.Show: no content");
    }
}
