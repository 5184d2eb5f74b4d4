using System;
using Network.Packets;
using Promises;
using UnityEngine;

// Lives while the player is logged in (Account.DoLogin creates it, DoLogout destroys it). When the
// connection drops it connects again, logs in with the auth token and resends the pending requests;
// a "reconnect" notification moves the session to the server it names the same way.
[AddComponentMenu("Scripts/Network/Connector")]
public class Connector : MonoBehaviour
{
    public static Connector instance;

    // True from a lost connection until the session is back; periodic requests wait meanwhile.
    public bool Blocked { get; private set; }

    // Counts the attempts, so the answer to an abandoned one is ignored.
    private int m_Attempt = 0;

    void Awake()
    {
        instance = this;
        EventSink.DisconnectedFromServer += EventSink_DisconnectedFromServer;
        EventSink.Reconnect += EventSink_Reconnect;
    }

    void OnDestroy()
    {
        EventSink.DisconnectedFromServer -= EventSink_DisconnectedFromServer;
        EventSink.Reconnect -= EventSink_Reconnect;
        if (instance == this)
            instance = null;
    }

    // The reconnect starts on the next frame: GameClient raises this event in the middle of its
    // Update and, once the handlers return, drops whatever connection it then holds.
    private void EventSink_DisconnectedFromServer()
    {
        Print.Log("[Connector] Connection lost");
        Blocked = true;
        Invoke("Reconnect", 0f);
    }

    // The server sends the session elsewhere: leave this one keeping the pending requests; the
    // disconnect that follows connects to the new server.
    private void EventSink_Reconnect(ReconnectEventArgs _Args)
    {
        Print.Log("[Connector] Reconnect to server " + _Args.ServerID);
        GameClient.instance.ChangeServer(_Args.ServerID, true, false);
    }

    public void Reconnect()
    {
        int attempt = ++m_Attempt;
        LoginManager.LoginConnect<Login.ResponseArgs>(() =>
        {
            Deferred<Login.ResponseArgs> login = new Deferred<Login.ResponseArgs>();
            GameClient.instance.Send(new LoginToken(Account.instance.AuthToken, login.Success, login.Fail, login.Cancel));
            return login;
        })
        .OnSuccess((Login.ResponseArgs _Response) =>
        {
            if (this == null || attempt != m_Attempt)
                return;
            Print.Log("[Connector] Session restored");
            Account.instance.SetAuthData(_Response.AuthToken, Account.instance.LoginType);
            Blocked = false;
            GameClient.instance.ResendRequests();
        })
        .OnFail((string _Error) => OnReconnectFailed(attempt, _Error))
        .OnCancel((string _Error) => OnReconnectFailed(attempt, _Error));
    }

    // The session could not be restored (no connection, or the token was refused): the player is
    // offered to retry (Reconnect) or, with Escape, to quit; the connector stays blocked meanwhile.
    private void OnReconnectFailed(int _Attempt, string _Error)
    {
        if (this == null || _Attempt != m_Attempt)
            return;
        Print.LogWarning("[Connector] Reconnect failed: " + _Error);
        UIDialogDisconnected.Instantiate(Reconnect, Application.Quit);
    }
}
