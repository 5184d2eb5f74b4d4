/*
 * Collects server events raised through EventSink, filters some of them, and records each one in a
 * per-category history list that is written as XML under a folder per account ID. Events that are
 * not offline are queued and shown one at a time in Update, with at least PRESENT_TIME seconds
 * between dialogs and nothing shown while a dialog is open. Callers can hold back chosen event
 * types with StartDelayEvents and release them with StopDelayEvents. LoadHistory must run after
 * Account.instance is set, because history file paths use the account ID.
 */
using System.IO;
using System;
using System.Reflection;
using System.Collections.Generic;

using UnityEngine;
using System.Xml.Serialization;


[UnityEngine.AddComponentMenu("Scripts/Managers/EventManager")]
class EventManager : UnityEngine.MonoBehaviour
{
	const String LAST_ACCOUNTS_KEY = "LAST_LOGGED_ACCOUNTS";
	
	
	public static EventManager instance;

	public static event Action<ServerEventType> OnUpdateEvents;
	
	Dictionary<ServerEventType, EventsList> m_History = new Dictionary<ServerEventType, EventsList>();
	public Dictionary<ServerEventType, EventsList> History { get { return m_History; } }
	
	/// <summary>
	/// Builds a new array on each read, so callers can't change a shared copy.
	/// </summary>
	public static System.Type[] GameEventTypes
	{ get {  return new Type[] { typeof(AchievementGotEventArgs), typeof(LevelEarnedEventArgs) }; } }
	
	string[] LastAccounts
	{
		get
		{
			string text = PlayerPrefsController.GetString(LAST_ACCOUNTS_KEY, null);
			if (string.IsNullOrEmpty(text))
				return new string[0];
			return text.Split(new char[] { ',' });
		}
		set
		{
			PlayerPrefsController.SetString(LAST_ACCOUNTS_KEY, string.Join(",", value));
		}
	}
	
	/// <summary>
	/// Sets which categories get a history list. Message has an empty file name, so its list has
	/// Flush false: it is kept in memory and never read from or written to disk.
	/// </summary>
	private static readonly Dictionary<ServerEventType, String> m_FileNames
		= new Dictionary<ServerEventType, String>() 
		{{ ServerEventType.Achievements, "event_achievements.xml" },
		 { ServerEventType.Chips, "event_chips.xml" },
		 { ServerEventType.Friends, "event_friends.xml" },
		 { ServerEventType.Gifts, "event_gifts.xml" },
		 { ServerEventType.Message, String.Empty },
		 { ServerEventType.Other, "event_other.xml" }};
	
	/// <summary>
	/// Events waiting to be shown, in arrival order. Update takes one from the front at a time.
	/// </summary>
	Queue<ServerEventArgs> m_EventQueue = new Queue<ServerEventArgs>();
	
	const int MAX_HISTORY_ELEMENTS = 100;
	
	const float PRESENT_TIME = 1.0f;
	/// <summary>
	/// Starts at PRESENT_TIME so the first queued event is shown on the first Update, with no wait.
	/// </summary>
	float m_PresentTimer = PRESENT_TIME;
	
	/// <summary>
	/// Delay matching uses the exact runtime type (GetType), so a subclass of a delayed type is not
	/// held back.
	/// </summary>
	HashSet<System.Type> m_EventDelayedTypes = new HashSet<System.Type>();
	List<ServerEventArgs> m_EventDelayed = new List<ServerEventArgs>();
	
	/// <summary>
	/// True while a presented dialog is open. Update shows nothing while it is set.
	/// </summary>
	bool m_DialogOpened;
	
	
	public EventManager()
	{
	}
	
	void Awake()
	{
		instance = this;
	}
	
	void OnDestroy()
	{
		instance = null;
	}
	
	void OnEnable()
	{
		// Subscribed in OnEnable and removed in OnDisable, so the handlers follow the
		// component's enabled state.
		EventSink.Crosslogin += new CrossloginEventHandler(EventSink_Crosslogin);
		EventSink.Broadcast += new BroadcastEventHandler(EventSink_ServerEvent);
		EventSink.ServerMessage += new ServerMessageEventHandler(EventSink_ServerEvent);
		EventSink.LevelEarned += new LevelEarnedEventHandler(EventSink_ServerEvent);
		
		EventSink.GiftReceived += new GiftReceivedEventHandler(EventSink_ServerEvent);
		EventSink.GiftOffer += new GiftOfferEventHandler(EventSink_ServerEvent);
		EventSink.AchievementGot += new AchievementGotEventHandler(EventSink_ServerEvent);
		
		
		EventSink.GameInvite += new GameInviteEventHandler(EventSink_ServerEvent);
		EventSink.MessageReceive += new MessageReceiveEventHandler(EventSink_MessageReceive);
		EventSink.BalanceUpdate += new BalanceUpdateEventHandler(EventSink_BalanceUpdated);
		EventSink.PlayerHelp += new PlayerHelpEventHandler(EventSink_ServerEvent);
		EventSink.Lossbonus += new LossbonusEventHandler(EventSink_ServerEvent);
		EventSink.BoughtGold += new BoughtGoldEventHandler(EventSink_ServerEvent);
		EventSink.BoughtLotteryTickets += new BoughtLotteryTicketsEventHandler(EventSink_ServerEvent);
		EventSink.EarnedChips += new EarnedChipsEventHandler(EventSink_ServerEvent);
		EventSink.InviteBonus += new InviteBonusEventHandler(EventSink_ServerEvent);
		EventSink.EverydayLottery += new EverydayLotteryEventHandler(EventSink_EverydayLottery);
		EventSink.ChipsGifted += new ChipsGiftedEventHandler(EventSink_ServerEvent);
		EventSink.BoughtChips += new BoughtChipsEventHandler(EventSink_ServerEvent);
		EventSink.BoughtVip += new BoughtVipEventHandler(EventSink_ServerEvent);
		
		EventSink.AcceptedAsBuddy += new AcceptedAsBuddyEventHandler(EventSink_AcceptedAsBuddy);
		EventSink.FriendshipRequest += new FriendshipRequestEventHandler(EventSink_ServerEvent);
		
		EventSink.TournamentWin += new TournamentWinEventHandler(EventSink_TournamentWin);
		EventSink.QuestUpdated += new QuestUpdatedEventHandler(EventSink_QuestUpdated);
		
		EventSink.FriendStatusChanged += new FriendStatusChangedEventHandler(EventSink_FriendStatusChanged);
		EventSink.FriendOnline += new FriendOnlineEventHandler(EventSink_FriendOnline);
		
		EventSink.NewTableCategoryAvaialbe += new NewTableCategoryAvailableEventHandler(EventSink_NewTableCategoryAvaialbe);
	}
	
	void OnDisable()
	{
		EventSink.Crosslogin -= new CrossloginEventHandler(EventSink_Crosslogin);
		EventSink.Broadcast -= new BroadcastEventHandler(EventSink_ServerEvent);
		EventSink.ServerMessage -= new ServerMessageEventHandler(EventSink_ServerEvent);
		EventSink.LevelEarned -= new LevelEarnedEventHandler(EventSink_ServerEvent);

		EventSink.GiftReceived -= new GiftReceivedEventHandler(EventSink_ServerEvent);
		EventSink.GiftOffer -= new GiftOfferEventHandler(EventSink_ServerEvent);
		EventSink.AchievementGot -= new AchievementGotEventHandler(EventSink_ServerEvent);
		
		EventSink.GameInvite -= new GameInviteEventHandler(EventSink_ServerEvent);
		EventSink.MessageReceive -= new MessageReceiveEventHandler(EventSink_MessageReceive);
		EventSink.BalanceUpdate -= new BalanceUpdateEventHandler(EventSink_BalanceUpdated);
		EventSink.PlayerHelp -= new PlayerHelpEventHandler(EventSink_ServerEvent);
		EventSink.Lossbonus -= new LossbonusEventHandler(EventSink_ServerEvent);
		EventSink.BoughtGold -= new BoughtGoldEventHandler(EventSink_ServerEvent);
		EventSink.BoughtLotteryTickets -= new BoughtLotteryTicketsEventHandler(EventSink_ServerEvent);
		EventSink.EarnedChips -= new EarnedChipsEventHandler(EventSink_ServerEvent);
		EventSink.InviteBonus -= new InviteBonusEventHandler(EventSink_ServerEvent);
		EventSink.EverydayLottery -= new EverydayLotteryEventHandler(EventSink_EverydayLottery);
		EventSink.ChipsGifted -= new ChipsGiftedEventHandler(EventSink_ServerEvent);
		EventSink.BoughtChips -= new BoughtChipsEventHandler(EventSink_ServerEvent);
		EventSink.BoughtVip -= new BoughtVipEventHandler(EventSink_ServerEvent);
		
		EventSink.AcceptedAsBuddy -= new AcceptedAsBuddyEventHandler(EventSink_AcceptedAsBuddy);
		EventSink.FriendshipRequest -= new FriendshipRequestEventHandler(EventSink_ServerEvent);
		
		EventSink.TournamentWin -= new TournamentWinEventHandler(EventSink_TournamentWin);
		EventSink.QuestUpdated -= new QuestUpdatedEventHandler(EventSink_QuestUpdated);
		
		EventSink.FriendStatusChanged -= new FriendStatusChangedEventHandler(EventSink_FriendStatusChanged);
		EventSink.FriendOnline -= new FriendOnlineEventHandler(EventSink_FriendOnline);
				
		EventSink.NewTableCategoryAvaialbe -= new NewTableCategoryAvailableEventHandler(EventSink_NewTableCategoryAvaialbe);
	}
	
	public void ClearEventQueue()
    {
		m_EventQueue.Clear();
	}
	
	void Update()
	{
		// present the events by queuing packets and take care that between any two packets there is a small delay
		if((m_EventQueue.Count == 0) || m_DialogOpened)
			return;
		
		// take care that between any two packets there is a small delay
		m_PresentTimer += Time.deltaTime;
		// Timing example: when a dialog closes, its Return handler sets the timer to 0, so with
		// PRESENT_TIME 1.0 the next event appears about one second later.
		if (m_PresentTimer >= PRESENT_TIME)
		{
			m_PresentTimer = 0.0f;
			
			// pop up the event packet for presentation
			PresentServerEvent( m_EventQueue.Peek() );
			
			// remove the element from the queue
			m_EventQueue.Dequeue();
		}
	}
	
	
	/// <summary>
	/// Releases held events in the order they were held and appends them after anything already
	/// queued. Types that were never delayed are ignored.
	/// </summary>
	public void StopDelayEvents(params System.Type[] _Types)
	{
		foreach(System.Type type in _Types)
		{
			if(m_EventDelayedTypes.Contains(type) == true)
			{
				m_EventDelayedTypes.Remove(type);
				foreach(ServerEventArgs serverEvent in m_EventDelayed)
				{
					if(serverEvent.GetType().Equals(type) == true)
						m_EventQueue.Enqueue(serverEvent);
				}
				// Removal is done after the foreach loop because removing items during enumeration
				// would throw.
				m_EventDelayed.RemoveAll(obj => obj.GetType().Equals(type));
			}
		}
			
	}
	
	public void StartDelayEvents(params System.Type[] _Types)
	{
		foreach(System.Type type in _Types)
		{
			if(m_EventDelayedTypes.Contains(type) == false)
				m_EventDelayedTypes.Add(type);
		}
	}
	
	public void ComputeUnreadCount(ServerEventType _Type)
	{
		EventsList list = null;
		if (m_History.TryGetValue(_Type, out list) == true)
			list.ComputeUnreadCount();
	}
	
	public void SaveHistory(ServerEventType _Type)
	{
		EventsList list = null;
		if (m_History.TryGetValue(_Type, out list) == true)
			list.SaveHistory();
	}
	
	/// <summary>
	/// Replaces every history list with a fresh one. Each EventsList constructor loads its own
	/// file, so this must run after the account is known.
	/// </summary>
	public void LoadHistory()
	{
		Type[] types = GetDerivedTypes();
		
		m_History = new Dictionary<ServerEventType, EventsList>();
		foreach (KeyValuePair<ServerEventType, String> nameByType in m_FileNames)
			m_History.Add(nameByType.Key, new EventsList(nameByType.Key, nameByType.Value, types));
		
		instance.OnLogin(Account.instance.Info.ID);
	}
	
	
	public void RemoveMessages(Predicate<MessageReceiveEventArgs> _Predicate)
	{
		EventsList messageList = null;
		if (m_History.TryGetValue(ServerEventType.Message, out messageList) == true && messageList != null)
		{
			// Also removes any item that is not a MessageReceiveEventArgs, so the message list
			// keeps only messages.
			int removed = messageList.List.RemoveAll((e) =>
			{
				MessageReceiveEventArgs args = e as MessageReceiveEventArgs;
				return ((args == null) || _Predicate(args));
			});
			// The count is recomputed and the file saved only when something was removed, so a
			// call that matches nothing has no side effects. SaveHistory also raises
			// OnUpdateEvents.
			if (removed > 0)
			{
				messageList.ComputeUnreadCount();
				messageList.SaveHistory();
			}
		}
	}
	
	
	public void OnLogin(ulong _AccountId)
	{
	}
	
	//================================   EVENT HANDLERS   ================================
	
	void EventSink_EverydayLottery(EverydayLotteryEventArgs _Args)
	{
		if(_Args != null)
			EventSink_ServerEvent(_Args);
	}
	
	/// <summary>
	/// Refreshes the friend list with the screen locked before queuing the event, so the new buddy
	/// is present when the event is handled.
	/// </summary>
	void EventSink_AcceptedAsBuddy(ServerEventArgs _Args)
	{
		FriendManager.instance.RefreshFriends(true);
		EventSink_ServerEvent(_Args);
	}
	
	//================================   CROSS LOGIN   ================================	
	void EventSink_Crosslogin()
	{
		MenuLogin.Relogin("MESSAGES_EVENT_CROSSLOGIN_TEXT");
	}
	
	//================================   SERVER EVENT   ================================
	
	void EventSink_FriendOnline(FriendOnlineEventArgs _Args)
	{
		// Online notices are dropped entirely, with no history entry, when the account has them
		// turned off.
		if ((_Args == null) || (Account.instance.EnableFriendsOnlineStatuses == false))
			return;
		EventSink_ServerEvent(_Args);
	}
	
	/// <summary>
	/// Turns a status change into a FriendOnline event only for known friends who have just come
	/// online. That event then passes through EventSink_FriendOnline and its setting check.
	/// </summary>
	void EventSink_FriendStatusChanged(FriendStatusChangedEventArgs _Args)
	{
		if ((_Args == null) || (FriendManager.instance == null))
			return;
		
		PlayerInfo player = FriendManager.instance.GetFriend(_Args.ID);
		if ((_Args.Online == true) && (player != null))
			EventSink.InvokeFriendOnline(new FriendOnlineEventArgs(player));
	}
	void EventSink_NewTableCategoryAvaialbe(NewTableCategoryAvailableEventArgs _Args)
	{
		if ((_Args == null))
			return;
		EventSink_ServerEvent(_Args);
	}
	
	void EventSink_QuestUpdated(QuestUpdatedEventArgs _Args)
	{
		// Only quests that are done and not yet claimed are recorded or shown. Other quest updates
		// are ignored.
		if (_Args.Quest.Done && !_Args.Quest.Claimed)
			EventSink_ServerEvent(_Args);
		else
			return;
	}
	
	void EventSink_TournamentWin(TournamentWinEventArgs _Args)
	{
		// A tournament win that has a table is neither recorded nor shown.
		if(_Args.HasTable() == false)
			EventSink_ServerEvent(_Args);
	}
	
	void EventSink_ServerEvent(ServerEventArgs _Args)
	{
		EnqueueEvent(_Args);
	}
	
	/// <summary>
	/// Does not queue the balance event itself. It checks whether the new balance opens a higher
	/// table category and, if it does, raises NewTableCategoryAvailable, which this class queues
	/// through its own handler.
	/// </summary>
	void EventSink_BalanceUpdated(BalanceUpdateEventsArgs _Args)
	{
		if (Account.instance != null && ExtensionUINode.IsNotNULL(MultiviewManager.instance))
		{
			var view = MultiviewManager.instance.CurrentView as Table;
			// No notice while the current view is a tournament table.
			if (ExtensionUINode.IsNotNULL(view) && view.Session.Tournament)
			{
				Print.Log("It is Tournament Table, don't show notification");
				return;
			}
			var players = TableManager.instance.GetPlayingTables();
			// No notice when more than one table is being played.
			if (AltLinq.Enumerable.Count(players) > 1)
			{
				Print.Log("Count of Playing Tables > 1, don't show notificaiton");
				return;
			}
			
			int newMaxCategoryId = Account.instance.GetMaxAvailableDeskCategoryID(AppConfig.GAME_ID, _Args.Amount);
			int currMaxCategoryId = Account.instance.GetMaxPlayedDeskCategoryID(AppConfig.GAME_ID);
			
			Print.Log(string.Format("Balance Changed, MaxCategory={0}, CurrentCategory={1}, Amount={2}",
								newMaxCategoryId, currMaxCategoryId, _Args.Amount));
			// Example: if the amount makes category 3 available and the highest played category is
			// 2, the highest played category is set to 3 and the event fires once. A later balance
			// at the same level compares 3 with 3 and does nothing. A result of 0 never fires.
			if(newMaxCategoryId > currMaxCategoryId && newMaxCategoryId != 0)
			{
				Account.instance.SetMaxPlayedDeskCategoryID(AppConfig.GAME_ID, newMaxCategoryId);
				EventSink.InvokeNewTableCategoryAvailabe(new NewTableCategoryAvailableEventArgs(newMaxCategoryId));
			}
		}
	}
	
	void EventSink_MessageReceive(MessageReceiveEventArgs _Args)
	{
		// Messages from this account or from non-friends are passed to DeleteEvent, yet they still
		// continue to EnqueueEvent below.
		if ((_Args.Message.PlayerID == Account.instance.ID) || (FriendManager.instance.IsFriend(_Args.Message.PlayerID) == false))
		      _Args.DeleteEvent(null);

		EventSink_ServerEvent(_Args);
	}
	
	//================================   PRESENT   ================================
	
	System.Type[] GetDerivedTypes()
	{
		// XmlSerializer has to be given every concrete subclass it may meet inside
		// List<ServerEventArgs>. Scanning all loaded assemblies finds the subclasses of the three
		// base types used in stored events.
		List<Type> types = new List<Type>();
		
		Assembly[] appAssemblies = System.AppDomain.CurrentDomain.GetAssemblies();
		foreach (Assembly assembly in appAssemblies)
		{
			try
			{
				Type[] assemblyTypes = assembly.GetTypes();
				foreach (Type type in assemblyTypes)
				{
					if (type.IsSubclassOf(typeof(ServerEventArgs)) ||
						type.IsSubclassOf(typeof(PlayerInfo)) ||
						type.IsSubclassOf(typeof(TableInfo)))
						types.Add(type);
				}
			}
			catch (Exception e)
			{
				Debug.LogError(e);
			}
		}
		
		return types.ToArray();
	}
	
	
	/// <summary>
	/// Called by Update, which removes the event from the queue right after this returns, whether
	/// or not a view was created.
	/// </summary>
	void PresentServerEvent(ServerEventArgs _Args)
	{
		if (_Args == null)
			return;
		
		IServerEventView dialog = null;
		
		// The view is created modal. If the event gives no IServerEventView, the flag stays false
		// and the branch below resets the timer.
		dialog = _Args.CreateView(null, new UnityEngine.Rect(), UIContentStyle.Modal) as IServerEventView;
		
		Action removeDialog = new Action(() => {
			
			m_DialogOpened = false;
			m_PresentTimer = 0;
					
			if (dialog != null)
				dialog.Remove(false);
			
		});
		
		if (dialog != null)
		{
			m_DialogOpened = true;
			// Closing the dialog clears the flag and restarts the gap timer, which lets Update
			// move on to the next event.
			dialog.Return = delegate()
			{
				m_DialogOpened = false;
				m_PresentTimer = 0;
			};
		}

		if (m_DialogOpened == false)
		   removeDialog();
	}
	
	/// <summary>
	/// Records the event before deciding whether to show it, so offline and delayed events still
	/// appear in history.
	/// </summary>
	public void EnqueueEvent(ServerEventArgs _Args)
	{
		EventsList history = null;
		// Events whose type has no history list, or is NotLoggable, are not recorded. Message
		// events are recorded only in memory.
		if (m_History.TryGetValue(_Args.Type, out history) == true && history != null && _Args.Type != ServerEventType.NotLoggable)
			history.PushEvent(_Args);
		
		// Offline events are never shown as dialogs. Ones that have no history list are deleted
		// with DeleteEvent.
		if (_Args.Offline == true)
		{
			if (history == null)
				_Args.DeleteEvent(null);
		}
		else if (m_EventDelayedTypes.Contains(_Args.GetType()) == false)
		{
			m_EventQueue.Enqueue(_Args);
		}
		else
		{
			m_EventDelayed.Add(_Args);
		}
	}
	
	/// <summary>
	/// One history category: the events in memory, the name of their XML file, and a count of
	/// unread items. PushEvent and RemoveMessages keep the file in step with the list.
	/// </summary>
	public class EventsList
	{
		public List<ServerEventArgs> List { get; private set; }
		public string FileName { get; private set; }
		public int Unread { get; private set; }
		public ServerEventType Type { get; private set; }
		
		/// <summary>
		/// An empty file name turns off all disk reads and writes for this list.
		/// </summary>
		public bool Flush { get { return string.IsNullOrEmpty(FileName) == false; } }
		
		/// <summary>
		/// The extra types passed to XmlSerializer so that subclasses of the stored types can be
		/// written and read back.
		/// </summary>
		Type[] Types { get; set; }
		
		public EventsList(ServerEventType _Type, string _FileName, Type[] _Types)
		{
			Type = _Type;
			FileName = _FileName;
			Types = _Types;
			
			List = new List<ServerEventArgs>();
			Unread = 0;
			LoadHistory();
		}
		
		public void PushEvent(ServerEventArgs _Args)
		{
			// Duplicates are found by ID. Events with INVALID_ID are never treated as duplicates,
			// so each one is added.
			if ((_Args.ID == ServerEventArgs.INVALID_ID) || (List.Find(obj => obj.ID == _Args.ID) == null))
			{
				List.Add(_Args);
				CleanList();
				// Each accepted event rewrites the whole file.
				SaveHistory();
			}
		}
		
		/// <summary>
		/// Trims the list down to MAX_HISTORY_ELEMENTS by removing the oldest INVALID_ID entries
		/// first. Example: 102 entries with one INVALID_ID entry drops to 101 and stops there,
		/// because events that have a real ID are never removed.
		/// </summary>
		public void CleanList()
		{
			while (List.Count > MAX_HISTORY_ELEMENTS)
			{
				bool foundOfflineEvent = false;
				for (int i = 0; i < List.Count; ++i)
				{
					if (List[i].ID == ServerEventArgs.INVALID_ID)
					{
						List.RemoveAt(i);
						foundOfflineEvent = true;
						break;
					}
				}
				if (foundOfflineEvent == false)
					break;
			}
		}
		
		/// <summary>
		/// Write errors are logged and swallowed, and the unread count and OnUpdateEvents still
		/// follow, so the UI updates even when the file could not be saved.
		/// </summary>
		public void SaveHistory()
		{
			if (Flush == true)
			{
				TextWriter writer = null;
				try
				{
					string filename = this.GetHistoryFileName();
					writer = new StreamWriter(filename);
					// Serializes the runtime type of List together with Types, so that derived
					// event classes round-trip.
					XmlSerializer serializer = new XmlSerializer(List.GetType(), Types);
					serializer.Serialize(writer, List);
				}
				catch (Exception e)
				{
					Print.LogError(e.ToString());
				}
				finally
				{
					if (writer != null)
						writer.Close();
				}
			}
			
			ComputeUnreadCount();
			
			if(OnUpdateEvents != null)
				OnUpdateEvents(Type);
		}
		
		/// <summary>
		/// A missing file or any read error leaves an empty list, so a corrupt file wipes this
		/// category's history the next time it is saved.
		/// </summary>
		public void LoadHistory()
		{
			if (Flush == true)
			{
				try
				{
					string filename = this.GetHistoryFileName();
					if (File.Exists(filename) == true)
					{
						using (TextReader reader = new StreamReader(filename))
					{
						XmlSerializer serializer = new XmlSerializer(List.GetType(), Types);
						List = (List<ServerEventArgs>)serializer.Deserialize(reader);
					}
					Print.Log("History loaded from: " + filename);
					}
					else
					{
						List = new List<ServerEventArgs>();
					}
				}
				catch (InvalidOperationException e)
				{
					Print.LogWarning("Unable to load the history file: " + GetHistoryFileName() + ", with exception: " + e.ToString());
					List = new List<ServerEventArgs>();
				}
				catch (Exception e)
				{
					Print.Log("Unable to load the history file: " + GetHistoryFileName() + ", with exception: " + e.ToString());
					List = new List<ServerEventArgs>();
				}
			}
			
			ComputeUnreadCount();
		}
		
		public void ComputeUnreadCount()
		{
			Unread = 0;
			foreach (var item in List)
			{
				if (item.IsUnread == true)
					Unread++;
			}
		}
		
		/// <summary>
		/// Resolves the path from the current Account.instance ID, so which file is used depends on
		/// who is logged in at the time of the call.
		/// </summary>
		private string GetHistoryFileName()
		{
			return GetHistoryFileName(Account.instance.ID, FileName);
		}
		
		private static string GetHistoryFileName(ulong _AccountId, string _FileName)
		{
			String userDataDir = Path.Combine(Application.persistentDataPath, _AccountId.ToString());
			if (Directory.Exists(userDataDir) == false)
				Directory.CreateDirectory(userDataDir);
			
			return Path.Combine(userDataDir, _FileName);
		}
	}
}
