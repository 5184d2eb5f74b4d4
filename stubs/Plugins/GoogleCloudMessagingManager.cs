// Stand-in for the Google Cloud Messaging push plugin: no push service here, registration fails and no notification arrives.
using System;
using System.Collections.Generic;

public class GoogleCloudMessagingManager
{
    private static readonly GoogleCloudMessagingManager s_Instance = new GoogleCloudMessagingManager();

    public static GoogleCloudMessagingManager Instance { get { return s_Instance; } }

    public event Action<string> RegisterSuccess;
    public event Action<string> RegisterFail;

    public void Register(string senderId)
    {
        if (RegisterFail != null)
            RegisterFail("not available");
    }

    // JSON payloads of the notifications received; none here.
    public IEnumerable<string> GetNotificaions(bool launched)
    {
        return new string[0];
    }

    public void ClearNotifications()
    {
    }
}
