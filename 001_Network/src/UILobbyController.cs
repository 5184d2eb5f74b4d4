/*
 * Coordinates a lobby's table list: registered collections, displays and friend filters are
 * notified as tables are fetched, sorted and selected. Each refresh runs through a coroutine that
 * waits half a second and stamps the request with its start time, so only results from the latest
 * request are applied. After PushValues, a repeating invoke starts a refresh every two minutes. In
 * friends mode the tables come from a SearchUser request grouped per friend; otherwise the
 * subclass fetches them. If the shown list stays empty for five seconds, TryEaseFilters turns
 * friends mode off and refreshes.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using AltLinq;
using System.Collections;

public abstract class UILobbyController : MonoBehaviour
{
	private const float REFRESH_RATE = 0.5f;
	private const float UPDATE_TABLES_RATE = 120f; // 2 minutes.

	public enum GameMode
	{
		MultiPlay,
		SinglePlay,
	}

	public class UISettings
	{
		public bool ShowFriends;
		
		public UISettings()
		{
		}
	}
	
	// ----------------------------------------------
	// AS PÚBLICAS
	// ----------------------------------------------

	public void Init( PlayerInfo _SelectedFriend, Action _Return )
	{
		// Friends mode is on only when a friend is given; no refresh starts here.
		this.SelectedPlayer = _SelectedFriend;
		this.ShowFriends = _SelectedFriend != null;
		this.Return = _Return;
	}
	/// <summary>
	/// The sets are created in Awake, and null members are skipped when they are iterated.
	/// </summary>
	public HashSet<IUITableCollection> TableCollections { get; private set; }
	public HashSet<IUITableDisplay> TableDisplays { get; private set; }
	public HashSet<IUIFriendsFilter> TableFilters { get; protected set; }
	public PlayerInfo SelectedPlayer { get; set; }
	public abstract bool ShowCreatePrivateTables { get; }

	public abstract UIBasePrivateView CreatePrivateTableView( UIDraggable _TableList );
	public abstract void CreatePrivateTable();
	public abstract void UpdateValuesToDefault();

	/// <summary>
	/// The last array passed to ShowTables, sorted in place when a sorter is set.
	/// </summary>
	protected TableInfo[] CurrentTables {get;set;}
	protected abstract void RefreshTableNoFriends( float _InternalTimeStamp );
	// ------------------------------------------------
	// AS PROTECTED
	// ------------------------------------------------
	
	protected float m_StartRefreshTime;
	private UISettings m_Settings = new UISettings();

	/// <summary>
	/// Maps each friend found playing to the tables that contain them, and is rebuilt on every
	/// friend search.
	/// </summary>
	protected Dictionary<PlayerInfo, TableInfo[]> m_TableCollection;
	
	public UILobbyController.UISettings Settings
	{
		get { return m_Settings; }
	}
	public Action Return { get; private set; }
	public bool ShowFriends { get; private set; }

	/// <summary>
	/// Time.time when the shown list became empty; null while tables exist or after easing.
	/// </summary>
	private Nullable<float> m_TablesEmptySince;

	public TableInfo CurrentTable
	{
		get { return m_CurrentTable; }
		private set
		{
			// Assigning the same table again returns early, so displays are not notified twice.
			if( value == m_CurrentTable )
				return;
			m_CurrentTable = value;
			if( TableDisplays != null )
			{
				foreach ( var display in TableDisplays )
				{
					if( display == null )
						continue;
					display.SelectTable( value );
				}
			}
		}
	}

	public virtual void PushValues()
	{
		// The method is called by name, so a rename breaks it. The first call runs at once, and
		// OnDisable cancels the repeat.
		InvokeRepeating( "RefreshTableDelay", 0f, UPDATE_TABLES_RATE );
	}
	
	public virtual void SelectFriend( PlayerInfo _Friend )
	{
		SelectedPlayer = _Friend;
		// A friend with no entry gets an empty array, which starts the empty-list timer in
		// ShowTables.
		TableInfo[] tablesOfFriend = new TableInfo[ 0 ];
		if( m_TableCollection.Count > 0 && m_TableCollection.ContainsKey( _Friend ) )
			tablesOfFriend = m_TableCollection[ _Friend ].ToArray();
		ShowTables( tablesOfFriend );
		
		if( TableFilters != null )
		{
			foreach ( var filter in TableFilters )
			{
				if( filter == null )
					continue;
				filter.DisplayFriends( m_TableCollection.Keys.ToArray(), _Friend );
			}
		}
	}
	private TableInfo m_CurrentTable;
	private float m_LastUpdateTime;

	public virtual void SelectTable( TableInfo _Table )
	{
		CurrentTable = _Table;
	}

	/// <summary>
	/// es la función que recibe la variable del toggle en la parte derecha
	/// pero esa misma función también actualiza desde el código, por eso se envía el _updateCategory
	/// NOTE: ok, lo que hago es que esta función hace el pull request al server de las mesas con/sin amigos
	/// </summary>
	/// <param name="_UpdateCategory">actualiza también el toggle de la izquierda</param>
	public virtual bool UpdateShowFriend( bool _Value, bool _UpdateCategory, bool _Refresh = true )
	{
		// Turning friends mode on fails, returning false and changing nothing, only when no player
		// is selected and the user has no friends.
		if( SelectedPlayer == null && _Value && !FriendManager.instance.CheckUserHasFriends() )
		{
			return false;
		}
		if( !_Value )
			SelectedPlayer = null;
        ShowFriends = _Value;
		if( TableFilters != null )
		{
			foreach ( var filter in TableFilters )
			{
				if( filter == null )
					continue;
				filter.SwitchDisplayFriend( _Value, _UpdateCategory );
			}
		}
		if( TableCollections != null )
		{
			foreach ( var display in TableCollections )
			{
				if( display == null )
					continue;
				display.ShowFriends = _Value;
			}
		}
		
		// RequestFriendTables passes false so it can sync the toggles without starting another
		// refresh.
		if( _Refresh )
			RefreshTables();
		
		return true;
	}

	public virtual void FindMaxPossibleBuyin()
	{
	}
	
	public void SortTables( Comparison<TableInfo> _TableSorter )
	{
		// The sorter is kept and applied to every later ShowTables call.
		m_TableSorter = _TableSorter;
		ShowTables();
	}
	
	public void RefreshTables()
	{
		if( !gameObject.activeInHierarchy )
		{
			// Coroutines cannot start on an inactive object, so the refresh is deferred until
			// OnEnable.
			m_RefreshPending = true;
			return;
		}
		foreach( var tableCollection in TableCollections )
		{
			if( tableCollection == null )
				continue;
			// Each collection's loader is created before the delayed fetch begins.
			tableCollection.CreateLoader();
		}
		StartCoroutine( RefreshTableCoroutine() );
	}
		
	private bool m_RefreshPending;

	private void OnEnable()
	{
		if( m_RefreshPending )
		{
			m_RefreshPending = false;
			RefreshTables();
		}
	}

	private void OnDisable()
	{
		CancelInvoke( "RefreshTableDelay" );
		if( m_TablesEmptySince != null )
		{
			// Disabling while the list is empty eases filters at once instead of waiting five
			// seconds.
			TryEaseFilters();
			m_TablesEmptySince = null;
		}
	}
	
	private void Update()
	{
		// Example: the list empties at 10.0 and is eased at 15.0. If TryEaseFilters returns false
		// because friends mode is off, the stamp is kept and easing is retried every frame.
		if( m_TablesEmptySince != null && Time.time - m_TablesEmptySince.Value >= 5f )
		{
			if( TryEaseFilters() )
			{
				m_TablesEmptySince = null;
			}
		}
	}
	
	protected virtual bool TryEaseFilters()
	{
		if( ShowFriends )
		{
			// Easing turns friends mode off, updates the category toggle and refreshes.
			UpdateShowFriend( false, true, true );
			return true;
		}
		return false;
	}

	protected virtual void Awake()
	{
		TableCollections = new HashSet<IUITableCollection>();
		TableDisplays = new HashSet<IUITableDisplay>();
		TableFilters = new HashSet<IUIFriendsFilter>();
	}

	protected bool IsFreshRefresh( float _InternalTimeStamp )
	{
		// Exact float equality holds because the caller compares a copy of the same stamp.
		return _InternalTimeStamp == m_StartRefreshTime;
	}
	
	// ------------------------------------------------
	// AS PRIVADAS
	// ------------------------------------------------
	private void RefreshTableDelay()
	{
		StartCoroutine( RefreshTableCoroutine() );
	}
	
	private IEnumerator RefreshTableCoroutine()
	{
		// Two refreshes within half a second overwrite the stamp, so the first coroutine exits
		// after its wait and only the last one fetches.
		m_StartRefreshTime = Time.realtimeSinceStartup;
		var internalTimeStamp = m_StartRefreshTime;
		yield return new WaitForSeconds( REFRESH_RATE );
		if( !gameObject.activeInHierarchy || this == null || !IsFreshRefresh( internalTimeStamp ) ) // ugly test, but gameObject was the only way to prove that the CoRoutine was being called maliciously
			yield break;

		if( ShowFriends )
		{
			var friends = FriendManager.instance.Friends.ToArray();
			// ok, si es que tengo amigos específicos los filtro
			if( SelectedPlayer == null || friends.Any( _Friend => _Friend.ID == SelectedPlayer.ID ) )
				RequestFriendTables( internalTimeStamp, friends, SelectedPlayer );
			else
				RequestFriendTables( internalTimeStamp, new PlayerInfo[] { SelectedPlayer }, SelectedPlayer );
		}
		else
		{
			RefreshTableNoFriends( internalTimeStamp );
		}
	}

	private void RequestFriendTables( float _InternalTimeStamp, PlayerInfo[] _Players, PlayerInfo _SelectedUser )
	{
		GameClient.instance.Send( new Network.Packets.SearchUser( _Players,
			_Tables =>
			{
				// The response is dropped if this object was destroyed, a newer refresh started,
				// or the object is inactive.
				if( this == null || !IsFreshRefresh( _InternalTimeStamp ) || !gameObject.activeInHierarchy )
					return;
				// Tables are de-duplicated by ID because one table can be returned for several
				// friends.
				var friendTables = new List<TableInfo>( _Tables ).DistinctBy( _Table => _Table.ID ).ToList();
				// These are the searched players seated at the returned tables, one per ID, in
				// table order.
				var usersPlaying = friendTables.SelectMany( _Table => _Table.Players ).Where( _TablePlayer => _Players.Any( _Player => _Player.ID == _TablePlayer.ID ) ).DistinctBy( _Player => _Player.ID ).ToList();
                if( _SelectedUser != null )
                {
                    // ok, vamos a mover las mesas y usuarios en donde está el _SelectedUser arriba de todo
                    var user = usersPlaying.FirstOrDefault( u => u.ID == _SelectedUser.ID );
                    if( user != null )
                    {
                        usersPlaying.Remove( user );
                        usersPlaying.Insert( 0, user );
                        var table = friendTables.FirstOrDefault( t => t.Players.Any( p => p.ID == _SelectedUser.ID ) );
                        if( table != null )
                        {
                            // Only the first table containing the selected user is moved to the
                            // top.
                            friendTables.Remove( table );
                            friendTables.Insert( 0, table );
                        }
                    }
                }
				
				m_TableCollection = new Dictionary<PlayerInfo, TableInfo[]>();
				foreach ( var userOnline in usersPlaying )
				{
					// Each friend maps to every table they sit at, so a table with two friends
					// appears under both.
					m_TableCollection.Add( userOnline, friendTables.Where( _Table => _Table.HasPlayer( userOnline.ID ) ).ToArray() );
				}
				if( _SelectedUser == null || !usersPlaying.Any( _UserOnline => _SelectedUser.ID == _UserOnline.ID ) )
					_SelectedUser = usersPlaying.FirstOrDefault();

                // aqui va la lógica de cargar todos los tipos de mesa para ese usuario seleccionado
				// cada filtro va recibir tambien la lista de amigos para que se arme con ese listado de amigos
				UpdateShowFriend( true, false, false );
				// Filters receive only the friends who are playing, not the whole friend list.
				foreach ( var filter in TableFilters )
				{
					filter.DisplayFriends( usersPlaying.ToArray(), _SelectedUser );
				}
				// Tables keep the selected-first order unless a sorter set through SortTables
				// reorders them.
				ShowTables( friendTables.ToArray() );
			},
			Print.LogError ) );
	}

	protected void ShowTables( TableInfo[] _Tables )
	{
		CurrentTables = _Tables;
		if( !CurrentTables.Any() )
		{
			// The timer starts only on the first empty result, so repeated empty refreshes do not
			// push the deadline back.
			if( m_TablesEmptySince == null )
				m_TablesEmptySince = Time.time;
		}
		else
		{
			m_TablesEmptySince = null;
		}
		ShowTables();
	}

	private Comparison<TableInfo> m_TableSorter;
	
	private void ShowTables()
	{
		if( CurrentTables != null )
		{
			if( m_TableSorter != null )
			{
				// Array.Sort reorders CurrentTables in place, so later reads see the sorted order.
				Array.Sort( CurrentTables, m_TableSorter );
			}

			foreach ( var display in TableCollections )
			{
				if( display == null )
					continue;
				display.UpdateTableView( CurrentTables );
				var displayBehaviour = display as UnityEngine.MonoBehaviour;
				if( displayBehaviour != null )
					Print.Log( "Showing tables in " + displayBehaviour.gameObject.name );
			}
		}
	}
}
