/*
 * Keeps the friend list for the logged-in account and refreshes it from the server on a 30 second
 * repeat and on request. Each refresh keeps the existing PlayerInfo objects for friends who are
 * still present and updates their data, adds new friends, drops removed ones, and prunes stored
 * messages from anyone who is no longer a friend. Listeners get OnUpdateList when people were
 * added or removed, and OnUpdateStatus when online states change, either through a refresh or
 * through FriendStatusChanged events.
 */
using System.Collections.Generic;

using UnityEngine;
using Prime31;
using Network;
using Network.Packets;


public class FriendManager : AbstractManager
{
	
	public static FriendManager instance;
	
	/// <summary>
	/// Guards against overlapping GetBuddyList requests. It is cleared in each of the three
	/// callbacks so that later refreshes can run.
	/// </summary>
	bool m_Updating;


	public static event System.Action OnUpdateList;
	public static event System.Action<List<PlayerInfo>> OnUpdateStatus;
	
	List<PlayerInfo> m_Friends = new List<PlayerInfo>();
	public List<PlayerInfo> Friends { get { return m_Friends; } }
	
	static FriendManager()
	{
		AbstractManager.initialize(typeof(FriendManager));
	}
	
	void Awake()
	{
		instance = this;
	}
	
	void OnEnable()
	{
		EventSink.FriendStatusChanged += new FriendStatusChangedEventHandler(EventSink_FriendStatusChanged);
	}
	
	void OnDisable()
	{
		EventSink.FriendStatusChanged -= new FriendStatusChangedEventHandler(EventSink_FriendStatusChanged);
	}
		
	public void Initialize()
	{
		// The repeating refresh starts at once. The m_Updating guard keeps it from overlapping the
		// direct call below.
		InvokeRepeating("RefreshFriendsByTime", 0.0f, 30.0f);
		
		// At init friend list does NOT show since we still have to retrieve the reali-time data
		RefreshFriends(false);
	}
	
	/// <summary>
	/// Also stops the repeating refresh, which Initialize must restart.
	/// </summary>
	public void Unitialize() {
		
		m_Friends.Clear();
		CancelInvoke("RefreshFriendsByTime");
	}
	
	public PlayerInfo GetFriend(ulong _ID)
	{
		foreach (PlayerInfo player in m_Friends)
		{
			if (player.ID == _ID)
				return player;
		}
		return null;
	}
	
	public bool IsFriend(ulong _ID)
	{
		foreach (PlayerInfo friend in m_Friends)
		{
			if (friend.ID == _ID)
				return true;
		}
		return false;
	}
	
	public void RefreshFriends(bool _LockScreen)
	{
		if (m_Updating == true)
			return;
			
	    if (_LockScreen == true)
		    UIProcessing.Instantiate(Language.Get("FRIENDS_UPDATE_FRIENDS_PROCESS"));
		
		m_Updating = true;
		GameClient.instance.Send(new GetBuddyList(delegate(PlayerInfo[] _Friends)
		{
			if (_LockScreen == true)
				UIProcessing.DestroyInstance();
			
			// Existing PlayerInfo objects are reused and updated with CopyFrom, so references held
			// elsewhere stay current.
			List<PlayerInfo> oldFriends = new List<PlayerInfo>(m_Friends);
			m_Friends.Clear();
			bool update = false;
			
			var updated = new List<PlayerInfo>();
			foreach (PlayerInfo oldFriend in oldFriends)
			{
				PlayerInfo _friend = oldFriend;
				PlayerInfo newFriend = System.Array.Find<PlayerInfo>(_Friends, (PlayerInfo f) => f.ID == _friend.ID);
				if (newFriend != null)
				{
					// Friends whose online state changed are collected and reported together in
					// one OnUpdateStatus call.
					if (newFriend.Online != oldFriend.Online)
						updated.Add(oldFriend);
	
					oldFriend.CopyFrom(newFriend);
					m_Friends.Add(oldFriend);
				}
				else
				{
					update = true;
				}
			}
			
			foreach (PlayerInfo _newFriend in _Friends)
			{
				PlayerInfo newFriend = _newFriend;
				// Skips this account's own ID and anyone already merged above.
				if ((newFriend.ID != Account.instance.ID) && (m_Friends.Exists(obj => obj.ID == newFriend.ID) == false))
				{
					m_Friends.Add(newFriend);
					update = true;
				}
			}
			
			// Runs on every successful refresh, so messages from removed friends, or messages with
			// no content, are deleted from history.
			EventManager.instance.RemoveMessages(m => (m.Message == null) || (m_Friends.Exists(f => f.ID == m.Message.PlayerID) == false));
			
			if (update == true)
			{
				if (OnUpdateList != null)
					OnUpdateList();
			}
			
			if (updated.Count > 0)
			{
				if (OnUpdateStatus != null)
					OnUpdateStatus(updated);
			}
			
			m_Updating = false;
		}
		, delegate(string _Message)
		{
				// On failure the list is left unchanged. Only the lock screen and the guard flag
				// are reset.
				if (_LockScreen == true)
					UIProcessing.DestroyInstance();
				
				m_Updating = false;
			}
		, delegate()
		{
				if (_LockScreen == true)
					UIProcessing.DestroyInstance();
				
				m_Updating = false;
				}));
	}
	
	public bool CheckUserHasFriends()
	{
		bool friendListPresent = (m_Friends != null) && (m_Friends.Count > 0);
		
		// With no friends, offers a dialog whose positive button opens the friends menu on the
		// all-friends page when InviteManager.IsSupport is true, and on the online page when it is
		// not.
		if (friendListPresent == false)
			UIDialogText.Instantiate(UIDialogModal.DEFAULT_ID,
				Language.Get("NO_FRIENDS_DIALOG_TITLE"),
				Language.Get("NO_FRIENDS_DIALOG_MESSAGE"),
				new UIContentButton[] { 
					new UIContentButton() {Text = Language.Get("GENERAL_OK")},
					new UIContentButton() {
						Text = Language.Get("FRIENDS_INVITE_DIALOG_INVITE_FRIENDS"),
						Type = UIContentButton.ButtonType.Positive,
						Delegate = () => MenuFriends.Instantiate(InviteManager.IsSupport ? UIFriends.PageType.AllFriends : UIFriends.PageType.OnlineFriends)
						
					}},
				true);	
		
		return friendListPresent;
	}
	
	public void RefreshFriendsByTime()
	{
		// Skips the timed refresh while the connector is blocked or the client is offline.
		if (!Connector.instance.Blocked && GameClient.instance.IsConnected)
			RefreshFriends(false);
	}
	
	void EventSink_FriendStatusChanged(FriendStatusChangedEventArgs _Args)
	{
		foreach (PlayerInfo player in m_Friends)
		{
			// Only a real change updates Online and notifies listeners, so repeated identical
			// status events cause no updates.
			if ((player.ID == _Args.ID) && (player.Online != _Args.Online))
			{
				player.Online = _Args.Online;
				if (OnUpdateStatus != null)
					OnUpdateStatus(new List<PlayerInfo>() { player });
			}
		}
	}
}
