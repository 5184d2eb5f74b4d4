/*
 * Registers the device for push messages through Google Cloud Messaging and routes incoming
 * notification payloads to game actions. The registration id is kept in player prefs; once
 * registration succeeds, or a stored id is still valid, a coroutine waits 120 seconds and then
 * sets the account's push token state to Request, which the next Update turns into a SetPushToken
 * packet. On Awake and on resume, scheduled local notifications are cancelled and pending remote
 * payloads are queued as offline events. Each Update drains new payloads, then replays the offline
 * and deferred queues. A payload is handled only while the account is logged in and the client is
 * connected: a "url" key opens a link, and "desk_id" plus "server_id" open a table.
 */
using UnityEngine;
using System;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using AltLinq;
using Network.Packets;
using Network.Packets.Transport;
using Prime31;
using Network;

public class RemoteNotificationManager : AbstractManager 
{	
	/// <summary>
	/// Wraps one notification payload; fromOnline marks payloads that arrived while the app was
	/// running, and ignoreOnline lets those be dropped instead of acted on.
	/// </summary>
	public class EventDescr
	{
		public bool				fromOnline;
		public IDictionary 		eventData;
		public bool				ignoreOnline = true;
	}
	
	private const string							APP_VERSION				= "APP_VERSION";
	private const string							GCM_REGISTRATIONID		= "GCM_REGISTRATION_ID";
	private const string 							LOCAL_NOTIFICATIONS_KEY = "LOCAL_NOTIFICATIONS_KEY";

	private static RemoteNotificationManager		instance;
	private static float							REQUEST_REMOTE_NOTIFICATION_TIMEOUT = 120f;
	
	static RemoteNotificationManager()
	{
		initialize( typeof(RemoteNotificationManager) );
	}

	private static string RegistrationId {
		set{ PlayerPrefsController.SetString(GCM_REGISTRATIONID, value); }
		get{ return PlayerPrefsController.GetString(GCM_REGISTRATIONID, null); }
	}

	void Awake()
	{
		instance = this;
		
		GoogleCloudMessagingManager.Instance.RegisterSuccess += RegistrationSucceeded;
		GoogleCloudMessagingManager.Instance.RegisterFail += RegistrationFailed;
		
		// The ids of scheduled local notifications are stored as a comma-separated list, e.g.
		// "3,7" becomes [3, 7]; an entry that is not an integer makes int.Parse throw.
		var notifications = PlayerPrefsController.GetString(LOCAL_NOTIFICATIONS_KEY, string.Empty);
		Print.Log("[PP] " + notifications); 
		if(string.IsNullOrEmpty(notifications))
			m_ScheduledNotification = new List<int>();
		else 
			m_ScheduledNotification = new List<int>( notifications.Split(',').Select(x => int.Parse(x)));
		ClearNotifications();
	}

	void OnApplicationQuit()
	{
		GoogleCloudMessagingManager.Instance.RegisterSuccess -= RegistrationSucceeded;
		GoogleCloudMessagingManager.Instance.RegisterFail -= RegistrationFailed;
	}

	List<int> m_ScheduledNotification;

	void Update()
	{
		// The Request state is set by RegisterDeviceToken; switching to Exist first means the
		// token is sent only once per request.
		if(Account.instance.PushTokenType == PushTokenType.Request)
		{
			Account.instance.PushTokenType = PushTokenType.Exist;
			SetPushToken packet = new SetPushToken(RegistrationId, AppConfig.REMOTE_TYPE_ID, null, Print.LogError);
			GameClient.instance.Send(packet);
		}
		ProcessNotifications(true);
	}

	void OnApplicationPause(bool _Pause)
	{
		if(!_Pause)
		{
			ClearNotifications();
		}
	}
	
	
	public static void StartRemoteNotifications()
	{
		Print.Log("GCM RegistrationId: " + RegistrationId);

		if (AppConfig.GCM_SENDER_ID != null)
		{		
			// Registers again when no id is stored or when the stored app version differs from the
			// current one (a missing version reads as "0"); otherwise the stored id is reused and
			// only the delayed token request is started.
			if(RegistrationId == null || AppConfig.VERSION != PlayerPrefsController.GetString(APP_VERSION, "0"))
			{
				RegistrationId = null;
				GoogleCloudMessagingManager.Instance.Register(AppConfig.GCM_SENDER_ID);
				PlayerPrefsController.SetString(APP_VERSION, AppConfig.VERSION);
			}
			else instance.StartCoroutine("RegisterDeviceToken");
		}
	}

	public static void StopRemoteNotifications()
	{
		instance.StopCoroutine("RegisterDeviceToken");	
		Account.instance.PushTokenType = PushTokenType.Unknown;
	}

	public static void AddEvent(EventDescr _Event)
	{
		// Queued events are replayed on the next online pass of ProcessNotifications.
		instance.m_Offline.Add(_Event);
	}

	System.Collections.IEnumerator RegisterDeviceToken()
	{
		yield return new WaitForSeconds(REQUEST_REMOTE_NOTIFICATION_TIMEOUT);
		
		Account.instance.PushTokenType = PushTokenType.Request;
	}

	void SaveNotifications()
	{
		PlayerPrefsController.SetString(LOCAL_NOTIFICATIONS_KEY, string.Join(",", m_ScheduledNotification.Select(x => x.ToString()).ToArray()));
	}

	void CancelAllLocalNotifications()
	{
		foreach(var index in m_ScheduledNotification)
			HWUtils.CancelNotification(index);
		m_ScheduledNotification.Clear();
		SaveNotifications();
	}
	
	private void NotificationRecieved(Dictionary<string, object> _Parameters)
	{  
		Utils.logObject(_Parameters );
		if(_Parameters != null)
		{
			ProcessNotification(true,new EventDescr {eventData = _Parameters, fromOnline = true, ignoreOnline = IsIgnoreOnline(_Parameters)});
		}
	}

	private void RegistrationSucceeded(string _RegistrationId)
	{
		RegistrationId = _RegistrationId;
		Print.Log("GCM registered. Registration id: " + _RegistrationId);
		instance.StartCoroutine("RegisterDeviceToken");
	}

	private void RegistrationFailed(string _RegistrationFailed)
	{
		Print.LogError("GCM registraion failed: " + _RegistrationFailed);
	}

	void ClearNotifications()
	{
		CancelAllLocalNotifications();
		ProcessNotifications(false);
	}

	void ProcessLocalNotifications(bool _Online)
	{
	}

	void ProcessRemoteNotifications(bool _Online)
	{
		// Each payload that fails to parse, or whose ignore_online value is not numeric, is
		// skipped by the empty catch, and the remaining payloads are still processed.
		foreach(var json in GoogleCloudMessagingManager.Instance.GetNotificaions(!_Online))
		{
			try
			{
				IDictionary eventData = MiniJSON.Deserialize(json) as IDictionary;
				if(eventData != null)
				{
					Utils.logObject(eventData);
					ProcessNotification(_Online, new EventDescr {eventData = eventData, fromOnline = _Online, ignoreOnline = IsIgnoreOnline(eventData)});
				}
			}
			catch(Exception)
			{
			}
		}
		GoogleCloudMessagingManager.Instance.ClearNotifications();
	}

	void ProcessNotifications(bool _Online)
	{
		ProcessLocalNotifications(_Online);
		ProcessRemoteNotifications(_Online);

		if(_Online && m_Offline.Count > 0)
		{
			// The queue is swapped for a new list before the loop, so ProcessNotification can add
			// to the queues while the old list is being enumerated.
			var pending = m_Offline;
			m_Offline = new List<EventDescr>();
			foreach(var descr in pending)
				ProcessNotification(_Online, descr);
		}

		// Deferred events are replayed only when connected; otherwise ProcessNotification would
		// just defer them again.
		if(_Online && m_Deffered.Count > 0 && IsConnected())
		{
			var pending = m_Deffered;
			m_Deffered = new List<EventDescr>();
			foreach(var descr in pending)
				ProcessNotification(_Online, descr);
		}
	}

	List<EventDescr> m_Offline = new List<EventDescr>();
	List<EventDescr> m_Deffered = new List<EventDescr>();

	void ProcessNotification(bool _Online, EventDescr _event)
	{
		try 
		{
			if(!_Online)
			{
				m_Offline.Add(_event);
				return;
			}
			// Drops live payloads marked to be ignored; payloads queued while offline have
			// fromOnline false and are always passed on.
			if(_event.fromOnline && _event.ignoreOnline)
			{
				return;
			}
			if(!IsConnected())
			{
				m_Deffered.Add(_event);
				return;
			}
			// Both handlers run, so a single payload that carries a url and table keys triggers
			// both actions.
			ProccessNotification_URL(_Online, _event);
			ProccessNotification_TableInvite(_Online, _event);
		}
		catch(Exception ex)
		{
			Print.LogException(ex);
		}
	}

#region URL
	void ProccessNotification_URL(bool _Online, EventDescr _event)
	{
		if(!_event.eventData.Contains("url"))
			return;
		GameManager.instance.OpenURL(_event.eventData["url"] as string, true, false);
	}
#endregion

#region TableInvite
	void ProccessNotification_TableInvite(bool _Online, EventDescr _event)
	{
		if(!_event.eventData.Contains("desk_id") || !_event.eventData.Contains("server_id"))
			return;
		var tMan = TableManager.instance;
		// desk_id must be a decimal string; ulong.Parse throws otherwise, and
		// ProcessNotification's catch logs the exception.
		var desc = new TableInfo {ID = ulong.Parse(_event.eventData["desk_id"] as string), ServerID = _event.eventData["server_id"] as string, GameID = AppConfig.GAME_ID};

		tMan.RequestInfo(desc, 
		(_Table) => 
		{ 
			if(!TableManager.instance.HasTableView(_Table))
			{
				TableManager.instance.Observe(_Table, () => { MenuMain.Instantiate(); }, false);
			}
		},
		Print.LogError);
	}
#endregion

	bool IsIgnoreOnline (System.Collections.IDictionary _event) {
		// A missing key counts as ignore; "0" gives false and any other number gives true.
		return (!_event.Contains("ignore_online")) || ulong.Parse(_event["ignore_online"] as string) != 0;
	}

	bool IsConnected()
	{
		return Account.instance.Status == AccountStatus.Logged && GameClient.instance.IsConnected;
	}


	DateTime					AddTimerOffset (DateTime _Date)
	{
		return _Date + (DateTime.Now - HWUtils.getTime());
	}
}
