/*
 * Keeps the game's one server connection going from Unity's frame loop. It gets a host and port
 * from launch parameters or from an HTTP query to a CM server (with retries), opens a NetState on
 * them and checks that state each frame. Outgoing requests wait in m_Requests under their packet
 * ID. The socket thread marks them Resolved through ProcessPacket, and the main thread then runs
 * their handlers or cancels them on timeout. Server messages that match no request become actions,
 * which ProcessEvent queues and ProcessNetState runs on the main thread.
 */
using System;
using System.Collections.Generic;
using Network;

using UnityEngine;

using System.Net.Sockets;

using System.Xml.Linq;
using Network.Packets;
using Object = UnityEngine.Object;

[AddComponentMenu("Scripts/Network/GameClient")]
public class GameClient : MonoBehaviour
{
    private const float RESOLVING_HOST_TIMEOUT = 5f;
    /// <summary>
    /// Resolve attempts Update makes for the current server ID. After that many it clears the ID
    /// and tries again without it; with no ID left, it reports failure.
    /// </summary>
    private const int RESOLVING_TRY_NUM = 4;
    /// <summary>
    /// Seconds, on NetState's Time clock, that a sent request with a Cancel handler may wait for
    /// its reply before CheckPackagesTimeout cancels and drops it.
    /// </summary>
    private const float PACKET_TIMEOUT = 30f;

    /// <summary>
    /// Assigned in Awake. NetState hands every received document to the client through this field,
    /// so the component that ran Awake last is the one that gets them.
    /// </summary>
    public static GameClient instance;

    public int m_ServerPort = 0;
    public string m_ServerHost = string.Empty;

    /// <summary>
    /// Handed to each new NetState, which uses its first 16 UTF-8 bytes as the cipher key for both
    /// directions.
    /// </summary>
    public string m_Secret = string.Empty;
    /// <summary>
    /// Seconds after Connect before NotifyFailedConnection fires, unless Update sees the state
    /// Running first and cancels that timer.
    /// </summary>
    public float m_Timeout = 5.0f;

    /// <summary>
    /// Pending requests by packet ID, shared with the socket thread. Reads and writes lock on the
    /// dictionary itself.
    /// </summary>
    private Dictionary<int, Packet> m_Requests = new Dictionary<int, Packet>();
    /// <summary>
    /// CM host indices (1 to 3) already tried in the current round. GetCMUrl steps past these and
    /// starts a fresh round once all three are used.
    /// </summary>
    private List<int> m_CMResolveFailMap = new List<int>();

    private NetState m_NetState;
    private string m_ServerID = string.Empty;
    private string m_LastConnectedServerID = string.Empty;
    /// <summary>
    /// This flag and m_WaitForReconnect are set together by the resolve callbacks. Update reads the
    /// pair each frame to decide between connecting and resolving again.
    /// </summary>
    private bool m_ServerResolved;
    private bool m_WaitForReconnect;
    /// <summary>
    /// True only while an HTTP resolve is in flight. A reply or timeout that comes after it is
    /// cleared is ignored.
    /// </summary>
    private bool m_ResolvingHost = false;
    /// <summary>
    /// Incremented by each GetCMUrl call and reset on success. A value of 1 lets the first attempt
    /// prefer a configured address.
    /// </summary>
    private int m_ResolveAttemptCounter = 0;

    /// <summary>
    /// Collects GetTime round-trip times in seconds; PingTime reports their Average.
    /// </summary>
    private Integral m_PingTime = new Integral(5);
    
    /// <summary>
    /// Seconds without sending before Update sends a GetTime. That send moves LastSendedTime
    /// forward, so on a quiet link it repeats roughly every 7 seconds.
    /// </summary>
    private static double TIMEOUT_SEND_GETTIME = 7f;
    /// <summary>
    /// Seconds without receiving before Update drops the link. This is checked only in frames where
    /// no GetTime was due.
    /// </summary>
    private static double TIMEOUT_RECV_DISCONNECT = 15f;

    /// <summary>
    /// Server clock minus client clock in milliseconds, held as ulong. If the server is behind, the
    /// subtraction wraps around, and adding it back in ServerTime wraps again to the correct server
    /// time.
    /// </summary>
    private ulong m_ClientServerTimeDiff;
    private int m_RemoveRequestsIndex = 0;
    /// <summary>
    /// Scratch list of keys to remove. It is filled while enumerating m_Requests because the
    /// dictionary can't be changed inside that foreach.
    /// </summary>
    private int[] m_RemoveRequests = new int[1024];
    
    /// <summary>
    /// Parsers tried in order by ProcessEvent; the first one to return a handler claims the
    /// message.
    /// </summary>
    private NetEvent[] m_Events = new NetEvent[] { new EventNotify(), new EventServer() };
    /// <summary>
    /// Handlers built on the socket thread and run on the main thread by ProcessNetState; access
    /// locks on the queue itself.
    /// </summary>
    private Queue<Action> m_EventBuffer = new Queue<Action>();

    #region unity metods

    // Use this for initialization
    void Awake()
    {
        // NetState calls back through this static, so it has to be set before any connection is
        // opened.
        instance = this;
    }

    void OnApplicationQuit()
    {
        Print.Log("[GameClient] Application quit");
        // Both flags are false, so no Quit packet is sent; the socket is simply closed.
        Disconnect(false, false);
    }

    // Update is called once per frame
    void Update()
    {
        // A resolve has finished: reset the attempt count and open the socket to the host just
        // found.
        if (m_ServerResolved && m_WaitForReconnect)
        {
            Print.Log(string.Format("m_resolved: {0}, waitForReconnect: {1}", m_ServerResolved, m_WaitForReconnect));
            Print.Log("GameClient connect 2");
            m_ResolveAttemptCounter = 0;
            Connect(false);
            m_WaitForReconnect = false;
        }

        // A resolve has failed. Retry up to RESOLVING_TRY_NUM times. After that, drop the
        // requested server ID and start over without it; report failure only when no ID is left to
        // drop.
        if (!m_ServerResolved && m_WaitForReconnect)
        {
            Print.Log(string.Format("m_resolved: {0}, waitForReconnect: {1}", m_ServerResolved, m_WaitForReconnect));
            // Cleared before the retry starts, so each failure causes one retry; the retry's
            // callback sets it again.
            m_WaitForReconnect = false;

            if (m_ResolveAttemptCounter < RESOLVING_TRY_NUM)
            {
                ResolveServerHostHttp();
            }
            else
            {
                m_ResolveAttemptCounter = 0;

                if (!string.IsNullOrEmpty(m_ServerID))
                {
                    m_ServerID = string.Empty;
                    m_LastConnectedServerID = string.Empty;
                    ResolveServerHostHttp();
                }
                else
                {
                    NotifyFailedConnection();
                }
            }
        }

        // Nothing below applies until Connect has built a NetState.
        if (m_NetState == null)
        {
            return;
        }

        if (m_NetState.State == NetState.Status.Running)
        {
            // The failure timer is still pending only in the first Running frame after Connect, so
            // success is announced once per connection.
            if (IsInvoking("NotifyFailedConnection"))
            {
                NotifySuccessConnection();
            }

            // Checked again because handlers run in the previous step can disconnect and set
            // m_NetState to null.
            if (m_NetState != null && m_NetState.State == NetState.Status.Running)
            {
                ProcessNetState();
            }

            if (m_NetState != null && m_NetState.State == NetState.Status.Running)
            {
                // DateTime ticks (100 ns units), the same clock NetState uses to stamp its last
                // send and receive.
                TimeSpan delta = new TimeSpan(DateTime.Now.Ticks - m_NetState.LastSendedTime);
                TimeSpan ddelta = new TimeSpan(DateTime.Now.Ticks - m_NetState.LastReceivedTime);

                if (delta.TotalSeconds > TIMEOUT_SEND_GETTIME)
                {
                    // Captured by the reply callback so the round trip is measured from this
                    // frame.
                    float startPingTime = Time.realtimeSinceStartup;
                    Send(new GetTime(delegate(ulong _ServerTime)
                    {
                        m_PingTime.Add(Time.realtimeSinceStartup - startPingTime);
                        // Local time is read when the reply is handled. For example, a server
                        // stamp of 1,000,500 ms against a local 1,000,000 gives a difference of
                        // 500.
                        m_ClientServerTimeDiff = _ServerTime - (ulong)Utility.GetUnixMilliTimeStamp();
                    }));
                }
                else if (ddelta.TotalSeconds > TIMEOUT_RECV_DISCONNECT)
                {
                    DisconnectWithFireEvent(false, false);
                }
            }
        }
        else
        {
            // Stops the disconnect event from firing twice in the same frame.
            bool isEventFired = false;

            if (m_NetState.State == NetState.Status.Disconnect)
            {
                Print.Log("[GameClient] NetState disconnect status");

                // Runs the replies and events that arrived before the link went down.
                ProcessNetState();
                isEventFired = true;

                EventSink.InvokeDisconnectedFromServer();
            }
            else if (m_NetState.State == NetState.Status.CantConnect)
            {
                Print.Log("[GameClient] NetState cant connect status");

                isEventFired = true;

                EventSink.InvokeConnectionFailed();
            }

            // Here the state can only be Disconnect, CantConnect or Invalid. Each one tears down
            // the NetState, so later frames return early.
            if (m_NetState != null && m_NetState.State != NetState.Status.Connecting)
            {
                Print.Log("[GameClient] free all connections");
                Disconnect(false, false);

                // Only Invalid gets here; the other two states already raised their own event
                // above.
                if (!isEventFired)
                {
                    EventSink.InvokeDisconnectedFromServer();
                }
            }
        }

        // Returns at once if the branch above has just disconnected.
        CheckPackagesTimeout();
    }

    private void OnDestroy()
    {
        if (m_NetState != null)
        {
            m_NetState.Dispose();
        }
    }
    #endregion

    #region properties

    public bool IsConnected
    {
        get { return m_NetState != null && m_NetState.State == NetState.Status.Running; }
    }

    public float PingTime
    {
        get { return m_PingTime.Average; }
    }

    public string ConnectedServerID { get; set; }

    /// <summary>
    /// Local clock shifted by the offset from the latest GetTime reply; until a reply arrives it
    /// equals ClientTime.
    /// </summary>
    public ulong ServerTime
    {
        get
        {
            return (ulong)Utility.GetUnixMilliTimeStamp() + m_ClientServerTimeDiff;
        }
    }

    public ulong ClientTime
    {
        get { return (ulong)Utility.GetUnixMilliTimeStamp(); }
    }

    /// <summary>
    /// Builds the CM lookup path. It holds the game type from AppConfig, the wanted server ID
    /// (which may be empty) and a new rand value on every read. The trailing &amp; lets
    /// ResolveServer append the request parameters directly.
    /// </summary>
    private string ServerRequestCommandHttp
    {
        get
        {
            string gameControl = string.Empty;

            // Poker takes precedence over Roulette if both flags are set; anything else is treated
            // as Blackjack.
            if (AppConfig.IS_POKER)
                gameControl = "Poker";
            else if (AppConfig.IS_ROULETTE)
                gameControl = "Roulette";
            else
                gameControl = "Blackjack";

            return string.Format("/{0}?server={1}&rand={2}&", gameControl, m_ServerID, Utility.LongRandom(0, long.MaxValue, new System.Random()).ToString());
        }
    }

    #endregion

    #region common methods

    public void DisconnectWithFireEvent(bool _Quit, bool _Temporary)
    {
        Disconnect(_Quit, _Temporary);
        EventSink.InvokeDisconnectedFromServer();
    }

    /// <summary>
    /// Points the client at another server ID and drops the link. m_ServerResolved is cleared, so a
    /// later Connect has to resolve the new ID first. With _ResendPackets a temporary Quit is sent
    /// and pending requests are kept; otherwise they are all cancelled.
    /// </summary>
    public void ChangeServer(string _ServerID, bool _ResendPackets, bool _CheckPreviousConnection)
    {
        Print.Log(string.Format("ChangeServer, ID: {0}, ResendPackets: {1}", _ServerID, _ResendPackets));

        // Switching to the ID that was resolved last is refused and reported as a failed
        // connection.
        if (_CheckPreviousConnection && _ServerID == m_LastConnectedServerID)
        {
            Print.LogError(string.Format("You're connected to {0} server already!", _ServerID));
            NotifyFailedConnection();
            return;
        }

        m_ServerID = _ServerID;
        m_ServerResolved = false;

        if (_ResendPackets)
        {
            GameClient.instance.DisconnectWithFireEvent(false, true);
        }
        else
        {
            this.Disconnect(false);
            this.ClearRequests();
        }
    }

    /// <summary>
    /// Closes any current link first. If no host is known, it starts a resolve and returns; the
    /// resolve callback then sets the flags that make Update call Connect(false) again. Otherwise
    /// it opens the socket and starts the failure timer.
    /// </summary>
    public void Connect(bool _ResolveServerForced)
    {
        Print.Log(string.Format("Connect, forced resolve: {0}", _ResolveServerForced));

        if (_ResolveServerForced)
        {
            m_ServerResolved = false;
        }

        Disconnect(false);

        if (!m_ServerResolved)
        {
            ResolveServerHostHttp();
            return;
        }

        m_NetState = new NetState(m_ServerHost, m_ServerPort, m_Secret);
        // Cancelled by NotifySuccessConnection, Disconnect or NotifyFailedConnection itself.
        Invoke("NotifyFailedConnection", m_Timeout);
    }

    /// <summary>
    /// Cancels the failure timer even when no NetState exists. The Quit packet goes out only for
    /// _Quit or _Temporary, and only if the link is Running; otherwise NetState.Send refuses it.
    /// </summary>
    public void Disconnect(bool _Quit, bool _Temporary = false)
    {
        Print.Log("[GameClient] Disconnect, quit: " + _Quit);

        if (m_NetState != null)
        {
            if (_Quit || _Temporary)
            {
                m_NetState.Send(new Quit(_Temporary));
            }

            m_NetState.Dispose();
        }

        m_NetState = null;

        CancelInvoke("NotifyFailedConnection");
    }

    /// <summary>
    /// Requests stay registered even when the link is down, so ResendRequests or a timeout can deal
    /// with them later. The packet ID is returned in every case.
    /// </summary>
    public int Send(Packet _packet)
    {
        // The request is registered before it goes out: its reply may come back before Send returns.
        if (_packet.IsRequest)
        {
            lock (m_Requests)
                m_Requests[_packet.ID] = _packet;
        }

        if (m_NetState != null && m_NetState.State == NetState.Status.Running)
        {
            // OnSendPacket runs only when NetState accepted the bytes and started sending them.
            if (m_NetState.Send(_packet))
            {
                _packet.OnSendPacket();
            }
        }
        else
        {
            string stateInfo = "m_NetState == null";

            if (m_NetState != null) stateInfo = "m_NetState.State == " + m_NetState.State;

            Print.LogError("Send fail: " + stateInfo + "Packet: " + _packet.Data);
        }

        return _packet.ID;
    }
    
    /// <summary>
    /// Empties the table and replays it. Requests already answered run their handler now, those
    /// marked Resend go out again and are re-registered by Send, and the rest are cancelled. Send
    /// can lock m_Requests again here because C# locks are re-entrant on the same thread.
    /// </summary>
    public void ResendRequests()
    {
        lock (m_Requests)
        {
            // Works on a copy because Send adds entries back into m_Requests while this loop runs.
            Dictionary<int, Packet> pendingRequests = new Dictionary<int, Packet>(m_Requests);
            m_Requests.Clear();

            foreach (var pendingRequest in pendingRequests.Values)
            {
                if (pendingRequest.Resolved)
                {
                    pendingRequest.ResponseHandler();
                }
                else if (pendingRequest.Resend)
                {
                    Send(pendingRequest);
                }
                else
                {
                    if (pendingRequest.Cancel != null)
                    {
                        pendingRequest.Cancel();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Clear requests
    /// </summary>
    /// <param name="_IncludeResended">If false, only non-resended packets will be cleared</param>
    public void ClearRequests(bool _IncludeResended = true)
    {
        // Works on a copy because entries are removed inside the loop.
        var pendingRequests = new Dictionary<int, Packet>(m_Requests);

        foreach (var pendingRequest in pendingRequests.Values)
        {
            // With _IncludeResended false, requests marked Resend are kept for a later
            // ResendRequests.
            if (!_IncludeResended && pendingRequest.Resend) continue;

            lock (m_Requests)
                m_Requests.Remove(pendingRequest.ID);

            if (pendingRequest.Cancel != null)
            {
                pendingRequest.Cancel();
            }
        }
    }

    #endregion

    #region private methods

    private void NotifySuccessConnection()
    {
        CancelInvoke("NotifyFailedConnection");
        EventSink.InvokeConnectionSuccess();
    }

    /// <summary>
    /// Runs directly or from the timer that Connect starts. Cancelling first stops a second,
    /// timer-driven call.
    /// </summary>
    private void NotifyFailedConnection()
    {
        Print.Log("[GameClient] Failed connection");

        CancelInvoke("NotifyFailedConnection");

        Disconnect(false);
        EventSink.InvokeConnectionFailed();
    }

    private void ProcessNetState()
    {
        // Nothing runs during a scene load; resolved requests and queued events wait for a later
        // frame.
        if (Application.isLoadingLevel)
        {
            return;
        }

        try
        {
            lock (m_Requests)
            {
                m_RemoveRequestsIndex = 0;

                // Two passes: first collect the resolved IDs, then run and remove them, because
                // the dictionary can't change during enumeration.
                foreach (KeyValuePair<int, Packet> _Packet in m_Requests)
                {
                    if (_Packet.Value.Resolved)
                    {
                        m_RemoveRequests[m_RemoveRequestsIndex] = _Packet.Key;
                        m_RemoveRequestsIndex += 1;
                    }
                }

                for (int i = 0; i < m_RemoveRequestsIndex; i++)
                {
                    // Checked again because a handler run earlier in this loop may have removed
                    // later entries.
                    if (m_Requests.ContainsKey(m_RemoveRequests[i]))
                    {
                        m_Requests[m_RemoveRequests[i]].ResponseHandler();
                        m_Requests.Remove(m_RemoveRequests[i]);
                    }
                }
            }

            lock (m_EventBuffer)
            {
                while (m_EventBuffer.Count != 0)
                {
                    m_EventBuffer.Dequeue()();
                    EventBuffer.Process();

                    // A handler that starts a scene load stops the loop; the rest of the queue
                    // stays for a later frame.
                    if (Application.isLoadingLevel)
                    {
                        return;
                    }
                }
            }
        }
        catch (Exception e)
        {
            Print.LogException(e);
        }
    }

    /// <summary>
    /// Called from the socket thread for documents that matched no request. Only the handler is
    /// built here; ProcessNetState runs it later on the main thread. Returns false when no NetEvent
    /// recognises the document.
    /// </summary>
    public bool ProcessEvent(XContainer _Packet, long _Tick)
    {
        foreach (var ev in m_Events)
        {
            Action handler = ev.ParseEvent(_Tick, _Packet);

            if (handler != null)
            {
                lock (m_EventBuffer)
                {
                    m_EventBuffer.Enqueue(handler);
                }

                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Matches a reply to its request by the ID attribute of the R element inside the root R. The
    /// request's parser runs on the socket thread, and setting Resolved then lets the main thread
    /// run the handler. Returns false for unknown IDs or when that element is missing, so the
    /// caller tries ProcessEvent.
    /// </summary>
    public bool ProcessPacket(XContainer _Packet)
    {
        var r_node = _Packet.SelectSingleElement("/R/R");

        if (r_node != null)
        {
            var id_attr = r_node.Attribute("ID");

            if (id_attr != null)
            {
                int id = int.Parse(id_attr.Value);

                Packet packet;
                bool known;
                // Runs on the socket thread while the main thread adds and removes requests.
                lock (m_Requests)
                    known = m_Requests.TryGetValue(id, out packet);

                if (known)
                {
                    packet.ResponseParser(_Packet);
                    // Set only after ResponseParser returns, so ProcessNetState doesn't run the
                    // handler on a half-parsed reply.
                    packet.Resolved = true;
                    return true;
                }
            }
        }

        return false;
    }
    
    /// <summary>
    /// Reads the CM reply as colon-separated fields, taking the third as host and the fourth as
    /// port; for example 'a:b:host:9000' gives host 'host' and port 9000. Any exception is handled
    /// like an HTTP error and leads to another attempt.
    /// </summary>
    private void OnServerHostResolveParseResponse(string _Response)
    {
        // A reply is dropped if HostResolveTimeOut or an error has already cleared the in-flight
        // flag.
        if (!m_ResolvingHost)
        {
            Print.Log("Resolve was ignored");
            return;
        }

        try
        {   
            // Reads the property again, so the logged rand differs from the one that was sent.
            Print.Log(string.Format("CM request: {0}", ServerRequestCommandHttp));
            string response = _Response;
            Print.Log(string.Format("CM response: {0}", response));
            string[] servers = response.Split(":".ToCharArray());
            m_ServerHost = servers[2];
            m_ServerPort = int.Parse(servers[3]);
            Print.Log(string.Format("Obtained server adress: {0}:{1}", m_ServerHost, m_ServerPort));

            MetricsManager.instance.SendOnMainThread(MetricsEventType.CM_RECEIVED, new Dictionary<string, string>
            {
                {"url", m_ServerHost}
            });   

            // Resolved and waiting are now both set, so Update connects on its next frame; the
            // attempt count and the list of tried CM hosts start fresh.
            m_ResolvingHost = false;
            m_ServerResolved = true;
            m_WaitForReconnect = true;
            m_ResolveAttemptCounter = 0;
            // Recorded so ChangeServer can refuse a switch to this same ID.
            m_LastConnectedServerID = m_ServerID;
            m_CMResolveFailMap.Clear();
        }
        catch (Exception e)
        {
            Print.Log("Obtain server host response error: " + e.Message);

            MetricsManager.instance.SendOnMainThread(MetricsEventType.CM_ERROR);

            m_ResolvingHost = false;
            m_ServerResolved = false;
            // Not resolved but waiting, so Update starts another resolve on its next frame.
            m_WaitForReconnect = true;
        }

        Print.Log("End server host resolve");
    }


    /// <summary>
    /// Попытка подключиться к серверу по параметрам, полученным при запуске клиента.
    /// </summary>
    /// <param name="_ServerInfo"></param>
    private void OnLaunchServerResolve(GameManager.ServerInfoFromUri _ServerInfo)
    {
        // Makes the same state changes as a successful CM reply, but takes host and port from the
        // launch parameters.
        try
        {
            Print.Log(string.Format("OnLaunchServerResolve: {0}", _ServerInfo));
            m_ServerHost = _ServerInfo.ServerHost;
            m_ServerPort = _ServerInfo.ServerPort;

            MetricsManager.instance.SendOnMainThread(MetricsEventType.CM_RECEIVED, new Dictionary<string, string>
            {
                {"url", m_ServerHost}
            });   

            m_ResolvingHost = false;
            m_ServerResolved = true;
            m_WaitForReconnect = true;
            m_ResolveAttemptCounter = 0;
            m_LastConnectedServerID = m_ServerID;
            m_CMResolveFailMap.Clear();
        }
        catch (Exception e)
        {
            Print.Log("Obtain server host response error: " + e.Message);

            MetricsManager.instance.SendOnMainThread(MetricsEventType.CM_ERROR);

            m_ResolvingHost = false;
            m_ServerResolved = false;
            m_WaitForReconnect = true;
        }

        Print.Log("End server host resolve");
    }

    /// <summary>
    /// Launch parameters take precedence over the CM lookup and are used only once.
    /// </summary>
    private void ResolveServerHostHttp()
    {
        var serverInfo = GameManager.instance.LaunchServerInfo;

        if (serverInfo != null)
        {
            OnLaunchServerResolve(serverInfo);
            // Данные получены, очищаем, чтобы при  переподключении (нажатия кнопок назад/сменить стол) данные не использовались.
            GameManager.instance.ClearLaunchServer();
            return;
        }

        ResolveServer();
    }

    /// <summary>
    /// Http запрос к CM-серверам о сервере, к которому необходимо подключиться.
    /// </summary>
    private void ResolveServer()
    {
        // Calling GetCMUrl also counts this as one resolve attempt.
        string cmUrl = GetCMUrl();
        int cmPort = 20011;

        // Marks a resolve in flight so OnServerHostResolveParseResponse accepts its result.
        m_ResolvingHost = true;

        // The callback runs later. Both the error path and the reply path end by setting
        // m_WaitForReconnect for Update.
        HttpManager.GET("resolve CM", string.Format("http://{0}:{1}{2}{3}", 
            cmUrl, 
            cmPort,
            ServerRequestCommandHttp,
            Utility.GetRequestParams()), (WWW www) =>
        {
            if (!string.IsNullOrEmpty(www.error))
            {
                Print.Log("Obtain server host error: " + www.error);
                
                MetricsManager.instance.Send(MetricsEventType.CM_ERROR);

                m_ResolvingHost = false;
                m_ServerResolved = false;
                m_WaitForReconnect = true;
            }
            else
            {
                OnServerHostResolveParseResponse(www.text);
            }
        });

        MetricsManager.instance.Send(MetricsEventType.CM_REQUEST, new Dictionary<string, string>
        {
            {"url", cmUrl}
        });
    }

    /// <summary>
    /// Picks the CM host to query. The first attempt, or every attempt while ServerAltForce is set,
    /// uses ServerAltAddress or CM4_SERVER_HOST when configured. Otherwise it draws an index from 1
    /// to 3 and steps past indices already tried: with 1 and 2 tried, a draw of 1 moves to 2 and
    /// then to 3.
    /// </summary>
    private string GetCMUrl()
    {
        // Clearing after three entries leaves at most two tried indices, so the loop below always
        // finds a free one.
        if (m_CMResolveFailMap.Count >= 3)
        {
            m_CMResolveFailMap.Clear();
        }

        m_ResolveAttemptCounter++;

        if (m_ResolveAttemptCounter == 1 || RemoteConfig.ServerAltForce)
        {
            if (!string.IsNullOrEmpty(RemoteConfig.ServerAltAddress))
            {
                return RemoteConfig.ServerAltAddress;
            }

            if (!string.IsNullOrEmpty(AppConfig.CM4_SERVER_HOST))
            {
                return AppConfig.CM4_SERVER_HOST;
            }
        }

        // Unity's integer Range excludes the upper bound, so this gives 1, 2 or 3.
        int index = UnityEngine.Random.Range(1, 4);

        while (m_CMResolveFailMap.Contains(index))
        {
            // Wraps 3 back to 1.
            index = (index % 3) + 1;
        }

        m_CMResolveFailMap.Add(index);
        return string.Format("cm{0}.{1}", index, AppConfig.AUTOMATION_DOMAIN_NAME);
    }

    /// <summary>
    /// Abandons a resolve still in flight, so its late reply is ignored, and asks Update to try
    /// again.
    /// </summary>
    private void HostResolveTimeOut()
    {
        if (!m_ResolvingHost)
        {
            return;
        }

        Print.Log("HostResolveTimeOut");

        m_ResolvingHost = false;
        m_ServerResolved = false;
        m_WaitForReconnect = true;
    }

    /// <summary>
    /// Cancels requests sent more than PACKET_TIMEOUT seconds ago on NetState's clock. Only
    /// requests with a Cancel handler and a non-negative SendTime are timed. That clock stops while
    /// not Running. For example, SendTime 100.0 and Time 131.0 gives 31 seconds, so the request is
    /// cancelled.
    /// </summary>
    private void CheckPackagesTimeout()
    {
        if (m_NetState == null)
        {
            return;
        }

        lock (m_Requests)
        {
            m_RemoveRequestsIndex = 0;

            foreach (KeyValuePair<int, Packet> _Packet in m_Requests)
            {
                if (
                    _Packet.Value.Cancel != null
                    && _Packet.Value.SendTime >= 0
                    && (m_NetState.Time - _Packet.Value.SendTime) > PACKET_TIMEOUT
                )
                {
                    m_RemoveRequests[m_RemoveRequestsIndex] = _Packet.Key;
                    m_RemoveRequestsIndex += 1;
                }
            }

            for (int i = 0; i < m_RemoveRequestsIndex; i++)
            {
                m_Requests[m_RemoveRequests[i]].Cancel();
                m_Requests.Remove(m_RemoveRequests[i]);
            }
        }
    }

    #endregion
}
