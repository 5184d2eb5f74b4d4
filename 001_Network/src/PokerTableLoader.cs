/*
 * Opens and joins poker tables from the menu and from server pushes. Play either shows the buy-in
 * dialog or checks the minimum chips, then Join builds a Session, loads the table and starts a
 * coroutine that sends JOIN only once a view for that Session has its State. PlayNow sends its
 * request and sets a waiting flag; the PlayNow and PlayNowFailed push handlers act only while that
 * flag is set and clear it. Tournament pushes open the named desk unless a view for it already
 * exists. The push handlers are attached in Awake and detached in OnDestroy.
 */
using System;
using System.Collections;
using System.Linq;
using UnityEngine;
using Network.Packets;

/// <summary>
/// Opens poker tables: loads the "Table" scene for a session (its table observes the desk), then
/// sends JOIN for a seat with the buy-in. Play now and tournaments wait for the server's push
/// naming the desk.
/// </summary>
public class PokerTableLoader : SceneTableLoader
{
	/// <summary>
	/// Seconds of real time JoinWhenLoaded waits for the table before it gives up and sends no
	/// JOIN.
	/// </summary>
	private const float JOIN_WAIT_TIMEOUT = 30f;

	private static PokerTableLoader m_Instance;

	/// <summary>
	/// Set while a play-now request awaits its push, so a push arriving at any other time opens no
	/// table.
	/// </summary>
	private bool m_WaitingPlayNow;
	/// <summary>
	/// The play-now caller's return action, kept for the push handler, which has no other way to
	/// reach it.
	/// </summary>
	private Action m_PlayNowReturn;

	public override GameID SupportGameID { get { return GameID.POKER; } }

	private void Awake()
	{
		m_Instance = this;
		EventSink.PlayNow += EventSink_PlayNow;
		EventSink.PlayNowFailed += EventSink_PlayNowFailed;
		EventSink.PlayNowTournament += EventSink_PlayNowTournament;
	}

	private void OnDestroy()
	{
		EventSink.PlayNow -= EventSink_PlayNow;
		EventSink.PlayNowFailed -= EventSink_PlayNowFailed;
		EventSink.PlayNowTournament -= EventSink_PlayNowTournament;
		if (m_Instance == this)
			m_Instance = null;
	}

	#region TableLoader

	public override void Play(TableInfo _Table, Action _Return, bool _ChipsDialog, bool _PlayNow)
	{
		// A place of -1 means no seat was chosen; Join then takes FreePlace.
		Play(_Table, -1, _Return, _ChipsDialog, _PlayNow);
	}

	public override void Play(TableInfo _Table, int _Place, Action _Return, bool _ChipsDialog, bool _PlayNow)
	{
		if (_ChipsDialog)
		{
			UIDialogChipsBuyInGame.Instantiate(_Table, Account.instance.DialogHolder, _Amount => Join(_Table, _Place, _Amount, _Return, _PlayNow), null);
			return;
		}

		// A table without Buyin skips the chip check, and DefaultBuyIn then gives 0.
		if (_Table.Buyin != null && !GameManager.instance.IsEnoughChips(_Table.Buyin.MinBuyin, null))
			return;
		Join(_Table, _Place, DefaultBuyIn(_Table), _Return, _PlayNow);
	}

	public override void Create(TableInfo _Table, Action _Return)
	{
		Play(_Table, _Return, true, false);
	}

	public override void Observe(TableInfo _Table, Action _Return)
	{
		ShowLoader();
		// Observing only loads the table; no JOIN follows.
		LoadTable(new Session(_Table, true, false, false, _Return));
	}

	public override void RequestInfo(TableInfo _Table, Action<TableInfo> _Success, Action<string> _Failed)
	{
		GameClient.instance.Send(new Desk(_Table.ID, _Success, _Failed));
	}

	// The answer comes as a push (EventSink.PlayNow / PlayNowFailed).
	public override void PlayNow(Action _Return)
	{
		// A novice first plays the tutorial hand (or skips it), then goes on to the game.
		if (Account.instance.PokerNovice != false)
		{
			// A null PokerNovice counts as novice too. After the tutorial, _Return runs and
			// PlayNow is entered again, which reaches the request only once PokerNovice is false.
			PokerTutorialTable.Play(() => { if (_Return != null) _Return(); PlayNow(_Return); });
			return;
		}
		m_WaitingPlayNow = true;
		m_PlayNowReturn = _Return;
		UIProcessing.Instantiate();
		// No success action: the table arrives as a push, so only the error path clears the wait
		// here.
		GameClient.instance.Send(new PlayNowPoker((int)Account.instance.ID, null, _Error =>
		{
			m_WaitingPlayNow = false;
			UIProcessing.DestroyInstance();
			ShowError(_Error, null);
		}));
	}

	public override void Leave(TableInfo _Table, Action _Success)
	{
		GameClient.instance.Send(new LeavePokerDesk(_Table.ID, _Success));
	}

	#endregion

	#region Tournaments

	public static void PlaySitnGoTournament(long _BuyIn)
	{
		UIProcessing.Instantiate();
		GameClient.instance.Send(new PlayNowPokerSitnGo(_BuyIn, UIProcessing.DestroyInstance, _Error =>
		{
			UIProcessing.DestroyInstance();
			ShowError(_Error, null);
		}, UIProcessing.DestroyInstance));
	}

	// _Round is 1..3; _Retry is offered when the server refuses, _Done runs once it accepts.
	public static void PlayShootoutTournament(int _Round, Action _Retry = null, Action _Done = null)
	{
		ShootoutTournamentDeskType[] deskTypes = Account.instance.ShootoutTournamentDeskTypes;
		// The chip check runs only when desk types exist and _Round is in range; otherwise the
		// request still goes with the 0-based round _Round - 1.
		if (deskTypes != null && _Round >= 1 && _Round <= deskTypes.Length && !GameManager.instance.IsEnoughChips(deskTypes[_Round - 1].TournamentBuyIn, null))
			return;

		UIProcessing.Instantiate();
		GameClient.instance.Send(new PlayNowPokerShootout(_Round - 1, () =>
		{
			UIProcessing.DestroyInstance();
			if (_Done != null)
				_Done();
		}, _Error =>
		{
			UIProcessing.DestroyInstance();
			ShowError(_Error, _Retry);
		}, UIProcessing.DestroyInstance));
	}

	#endregion

	private void EventSink_PlayNow(PlayNowEventArgs _Args)
	{
		if (!m_WaitingPlayNow)
			return;
		m_WaitingPlayNow = false;
		UIProcessing.DestroyInstance();
		// Seat -1, no buy-in dialog, play-now flag set.
		Play(_Args.TableInfo, -1, m_PlayNowReturn, false, true);
	}

	private void EventSink_PlayNowFailed(EventArgs _Args)
	{
		if (!m_WaitingPlayNow)
			return;
		m_WaitingPlayNow = false;
		UIProcessing.DestroyInstance();
		// A null error shows the generic invalid-response text.
		ShowError(null, null);
	}

	// The server seats the player at a tournament table itself.
	private void EventSink_PlayNowTournament(PlayNowTournamentEventArgs _Args)
	{
		if (TableManager.instance != null && TableManager.instance.SwitchToTableViewIfAvaliable(table => table.Session != null && table.Session.Table != null && table.Session.Table.ID == _Args.TableInfo.ID))
			return;
		ShowLoader();
		// A table opened by the server returns to the main menu when left.
		LoadTable(new Session(_Args.TableInfo, false, true, false, () => MenuMain.Instantiate()));
	}

	private void Join(TableInfo _Table, int _Place, long _Amount, Action _Return, bool _PlayNow)
	{
		Session session = new Session(_Table, true, false, _PlayNow, _Return);
		ShowLoader();
		LoadTable(session);
		// The seat is resolved now, from the TableInfo as passed in.
		StartCoroutine(JoinWhenLoaded(session, _Place < 0 ? FreePlace(_Table) : _Place, _Amount));
	}

	// JOIN goes once the table has observed the desk, so the seat's events find a built table.
	private IEnumerator JoinWhenLoaded(Session _Session, int _Place, long _Amount)
	{
		float start = Time.realtimeSinceStartup;
		while (!IsLoaded(_Session))
		{
			// Real time is used, so a changed time scale does not change the timeout.
			if (Time.realtimeSinceStartup - start > JOIN_WAIT_TIMEOUT)
			{
				Print.LogError("Table " + _Session.Table.ID + " did not load; not joining");
				yield break;
			}
			yield return null;
		}

		GameClient.instance.Send(new JoinPokerTable(_Session.Table.ID, _Place, _Amount, _DPlace =>
		{
			// The recorded buy-in is what DefaultBuyIn offers next time.
			_Session.Spectate = false;
			_Session.Table.YourBuyIn = _Amount;
		}, _Error => ShowError(_Error, null)));
	}

	private static bool IsLoaded(Session _Session)
	{
		if (TableManager.instance == null)
			return false;
		// Views are matched by the same Session object, not by table ID.
		PokerEventBased table = TableManager.instance.GetTableView(view => view.Session == _Session) as PokerEventBased;
		return table.IsNotNULL() && table.State != null;
	}

	// The first place nobody sits at (the server picks another one if it is taken meanwhile).
	private static int FreePlace(TableInfo _Table)
	{
		for (int place = 0; place < _Table.Places; place++)
		{
			// With places 0 and 1 taken at a 6-place table, this gives 2; when all are taken, 0 is
			// returned.
			if (!_Table.Players.OfType<PokerPlayerInfo>().Any(player => player.Place == place))
				return place;
		}
		return 0;
	}

	// Half way between the limits, or the last buy-in, never more than the player has.
	private static long DefaultBuyIn(TableInfo _Table)
	{
		if (_Table.Buyin == null)
			return 0;
		double max = Math.Min(Account.instance.Info.RealAmount, _Table.Buyin.MaxBuyin);
		// For example, RealAmount 500, MinBuyin 100, MaxBuyin 1000: max is 500 and the amount is
		// (100 + 500) / 2 = 300; a last buy-in of 800 gives min(800, 500) = 500.
		double amount = _Table.YourBuyIn > 0 ? Math.Min(_Table.YourBuyIn, max) : (_Table.Buyin.MinBuyin + max) * 0.5;
		// The cast drops any fraction.
		return (long)Math.Max(amount, _Table.Buyin.MinBuyin);
	}

	private static void ShowError(string _Error, Action _Retry)
	{
		string text = string.IsNullOrEmpty(_Error) ? Language.Get("ERROR_INVALID_RESPONSE_FORMAT") : _Error;
		// Without _Retry the dialog only informs; with it, the positive button runs _Retry and the
		// other closes the dialog.
		if (_Retry == null)
		{
			UIDialogText.Instantiate(UIDialogModal.DEFAULT_ID, Language.Get("GENERAL_INFO"), text);
			return;
		}
		UIDialogText.Instantiate(UIDialogModal.DEFAULT_ID, Language.Get("GENERAL_INFO"), text, new UIContentButton[] {
			new UIContentButton() { Text = Language.Get("DIALOG_QUIT_YES"), Type = UIContentButton.ButtonType.Positive, Delegate = _Retry },
			new UIContentButton() { Text = Language.Get("DIALOG_QUIT_NO") },
		}, true);
	}
}
