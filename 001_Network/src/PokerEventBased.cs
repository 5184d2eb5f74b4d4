/*
 * Drives a poker table view from events raised on EventSink, keeping a PokerTableState snapshot,
 * the PlayerPoker objects and their per-place views in step with the game. DoAwake subscribes
 * every handler and DoDestroy removes the same set. Initialize must run before the handlers act,
 * because they use State, Session and BoardCards, which it assigns. UpdateTable rebuilds players,
 * stakes, pocket cards, dealer and turn timer from State. Each handler writes the event into
 * State, into the player found by place index, and into that place's view. GameEnded starts a
 * coroutine that reveals winners, moves their winnings and then calls an overridable hook.
 */
#define POKER_LOG

using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

using UI;
using UI.RichText;

/// <summary>
/// Subclasses can change behaviour through CreatePlayer, DisablePlaceButtons, EnableGiftButtons,
/// ShowWinnersCoroutineDone and any of the virtual event handlers.
/// </summary>
public abstract class PokerEventBased : PokerBase
{
	#region Properties

	public UINode UIRootForPlayers { get; private set; }

	protected UIBoardCards BoardCards { get; private set; }

	/// <summary>
	/// Filled by CreateAndInitPokerPlaces with only the slots in use, in slot order, and handed to
	/// PlayersAnimator.Init in UpdateTable, so places must exist before UpdateTable runs.
	/// </summary>
	private List<UIPokerPlace> m_Places;

	/// <summary>
	/// Assigned in Initialize and then changed by the handlers (Cards, TableMoney, DealerPlace,
	/// Current, Time, Players), so a later UpdateTable rebuilds the view from the latest values.
	/// </summary>
	public PokerTableState State { get; protected set; }

	/// <summary>
	/// Text label for the pot; UpdatePotLabel hides it whenever the pot is zero.
	/// </summary>
	private UILabel m_TablePot;
	/// <summary>
	/// Chip stack that the winners coroutine fills and moves from the pot position to each winner's
	/// view.
	/// </summary>
	private UIChipStack m_ChipStack;
	/// <summary>
	/// Created the first time UpdatePotLabel finds chip styles for a nonzero pot; CollectPot aims
	/// bets at it when it exists and at the pot label otherwise.
	/// </summary>
	private UIImage m_PotImage;

	/// <summary>
	/// NewHand is the only place in this class that writes it, and it writes true; PlayerReturned
	/// reads it to choose between None and StandBy for a player coming back from sit-out.
	/// </summary>
	protected bool m_IsNewHand;

	/// <summary>
	/// Starts true; changed through SetCardsReceived and set true again by CardsReady.
	/// PlayerReturned reads it to decide whether the returning account player goes to
	/// BeforeFirstGame.
	/// </summary>
	private bool m_CardsReceived = true;

	/// <summary>
	/// True only while a tournament game is in progress; CreateAndInitPokerPlaces passes it to
	/// every place it creates.
	/// </summary>
	protected virtual bool DisablePlaceButtons { get { return Session.Tournament && State.GameInProgress; } }

	public virtual bool EnableGiftButtons { get { return true; } }

	protected PlayerManualPoker ManualPlayer
	{
		get
		{
			// Scans Players on every access and returns the first Manual player, or null when
			// there is none.
			PlayerBase manualPlayer = Players.FirstOrDefault(pl => pl != null && pl.Type == PlayerType.Manual);
			return manualPlayer != null ? (PlayerManualPoker)manualPlayer : null;
		}
	}

	/// <summary>
	/// Builds a new array on every call. Null entries in Players stay null after the cast, so
	/// callers have to skip them.
	/// </summary>
	public PlayerPoker[] PokerPlayers { get { return Players.Cast<PlayerPoker>().ToArray(); } }

	public GUIPlayersAnimatorPoker PlayersAnimator { get; private set; }

	public static Vector2 StakeSize { get { return new Vector2(84, 25); } }

	/// <summary>
	/// Centred horizontally around the pot position; with StakeSize 84x25 this gives x = -42, y =
	/// -120 - 12.5 = -132.5, width 84 and height 25.
	/// </summary>
	protected Rect TablePotRect { get { return new Rect(-StakeSize.x / 2, -120 - StakeSize.y / 2, StakeSize.x, StakeSize.y); } }
	#endregion

	#region Overrides

	protected override void DoAwake()
	{
		// Base setup runs first. After it, the players root is created under m_RootForBoard and
		// the animator is made before any handler can reach PlayersAnimator.
		base.DoAwake();

		UIRootForPlayers = UINode.Create(m_RootForBoard, "Players", m_RootForBoard.RectInLCS, true);
		PlayersAnimator = GUIPlayersAnimatorPoker.Instantiate(this);
		// 23 handlers are attached here. DoDestroy removes the same list, and the two lists must
		// stay identical so no handler stays attached once the table is destroyed.
		EventSink.GameStarted += EventSink_GameStarted;
		EventSink.NewHand += EventSink_NewHand;
		EventSink.SmallBlind += EventSink_SmallBlind;
		EventSink.BigBlind += EventSink_BigBlind;
		EventSink.AmountChanged += EventSink_AmountChanged;
		EventSink.CardsReady += EventSink_CardsReady;
		EventSink.Flop += EventSink_Flop;
		EventSink.Turn += EventSink_Turn;
		EventSink.River += EventSink_River;
		EventSink.PlayerEnterGame += EventSink_PlayerEnterGame;
		EventSink.PlayerLeaveGame += EventSink_PlayerLeaveGame;
		EventSink.PlayerSitOut += EventSink_PlayerSitOut;
		EventSink.PlayerReturned += EventSink_PlayerReturned;
		EventSink.PlayerStake += EventSink_PlayerStake;
		EventSink.Call += EventSink_Call;
		EventSink.Raise += EventSink_Raise;
		EventSink.Bet += EventSink_Bet;
		EventSink.Check += EventSink_Check;
		EventSink.Fold += EventSink_Fold;
		EventSink.Ante += EventSink_Ante;
		EventSink.CollectPot += EventSink_CollectPot;
		EventSink.GameEnded += EventSink_GameEnded;
		EventSink.PlayerCards += EventSink_PlayerCards;
	}

	protected override void DoDestroy()
	{
		base.DoDestroy();

		// Mirrors the subscriptions in DoAwake one for one.
		EventSink.GameStarted -= EventSink_GameStarted;
		EventSink.NewHand -= EventSink_NewHand;
		EventSink.SmallBlind -= EventSink_SmallBlind;
		EventSink.BigBlind -= EventSink_BigBlind;
		EventSink.AmountChanged -= EventSink_AmountChanged;
		EventSink.CardsReady -= EventSink_CardsReady;
		EventSink.Flop -= EventSink_Flop;
		EventSink.Turn -= EventSink_Turn;
		EventSink.River -= EventSink_River;
		EventSink.PlayerEnterGame -= EventSink_PlayerEnterGame;
		EventSink.PlayerLeaveGame -= EventSink_PlayerLeaveGame;
		EventSink.PlayerSitOut -= EventSink_PlayerSitOut;
		EventSink.PlayerReturned -= EventSink_PlayerReturned;
		EventSink.PlayerStake -= EventSink_PlayerStake;
		EventSink.Call -= EventSink_Call;
		EventSink.Raise -= EventSink_Raise;
		EventSink.Bet -= EventSink_Bet;
		EventSink.Check -= EventSink_Check;
		EventSink.Fold -= EventSink_Fold;
		EventSink.Ante -= EventSink_Ante;
		EventSink.CollectPot -= EventSink_CollectPot;
		EventSink.GameEnded -= EventSink_GameEnded;
		EventSink.PlayerCards -= EventSink_PlayerCards;
	}

	public virtual void Initialize(Session _Session, PokerTableState _State, bool _CreateControls = true)
	{
		// Session and State are assigned first because InitializePoker and UpdateTable below read
		// them.
		Session = _Session;
		State = _State;

		TableManager.LastTable = Session.Table;

		InitializePoker(_CreateControls);

		GUICamera = Utility.CreateObject<GUICamera>(transform, "GUICamera");
		GUICamera.tag = "ScreenCamera";

		GUIFreeChatMsg = GUIFreeChatView.Instantiate(this);

		// BoardCards and the pot label have to exist before UpdateTable at the end, which fills
		// the board and calls UpdatePotLabel.
		BoardCards = UIBoardCards.Create(m_RootForBoardCards, this, new Vector2(-212, -35));

		// The HD build uses its own pot background style.
		UIStyle potStyle = AppConfig.IS_HD ? UIRender.GetStyle("pot_back_right_hd") : UIRender.GetStyle("pot_back_right");
		m_TablePot = UILabel.Create(m_RootForBoardPot, "Pot", TablePotRect, string.Empty, potStyle);
		// Stays hidden until UpdatePotLabel gets a nonzero value.
		m_TablePot.gameObject.SetActive(false);

		// The stack sits at the pot's top-left corner with zero size; the winners coroutine later
		// moves it away from there.
		m_ChipStack = UIChipStack.Create(m_RootForBoard, new Rect(TablePotRect.x, TablePotRect.y, 0, 0), 10);
		UpdateTable(true);
	}

	/// <summary>
	/// Rebuilds the whole table from State: places go to the animator, board cards are created,
	/// each player gets its stake and money, and the pot, pocket cards, folded dims, dealer and
	/// turn timer follow.
	/// </summary>
	public virtual void UpdateTable(bool _Created)
	{
		if (m_CardCombinationLabel.IsNotNULL())
			m_CardCombinationLabel.Hide();

		// m_Places must already be filled here.
		PlayersAnimator.Init(m_Places);
		BoardCards.CreateCards(State.Cards);
		Log("Players: " + State.Players.Count + " Cards: " + (State.Cards != null ? State.Cards.Length.ToString() : "null") );

		// CreateAndInitializePlayer returns null for an ID that is already seated. The stake and
		// money for that place are still set on the next lines.
		foreach (PokerPlayerInfo playerInfo in State.Players)
		{
			Log("Initializing player: " + playerInfo);
			CreateAndInitializePlayer(playerInfo, _Created);
			PlayersAnimator.SetStake(playerInfo.Place, playerInfo.TableAmount);
			PlayersAnimator.SetMoney(playerInfo.Place, playerInfo.MoneyLeft);
		}

		UpdatePotLabel(State.TableMoney);

		// Splits players by state. A non-folded player with cards goes into pocketPlaces. A folded
		// player goes into foldPlaces. A non-folded player with zero cards goes into neither list.
		// For example, seats 1 (2 cards), 3 (folded) and 5 (0 cards) give pocket [1] and fold [3].
		List<int> pocketPlaces = new List<int>();
		List<int> foldPlaces = new List<int>();
		foreach (PokerPlayerInfo playerInfo in State.Players)
		{
			if (!playerInfo.Folded)
			{
				if (playerInfo.CardsCount > 0)
					pocketPlaces.Add(playerInfo.Place);
			}
			else
			{
				foldPlaces.Add(playerInfo.Place);
			}
		}

		// In a tournament, rebuilding the table does not deal pocket cards again.
		if (!Session.Tournament)
		{
			// Dealt without animation; DealPocketCards skips the account's own place.
			DealPocketCards(pocketPlaces, false);
		}

		DimPlayers(foldPlaces, true);
		PlayersAnimator.SetDealer(State.DealerPlace);
		// Restarts the turn timer for the seat and time last stored in State, which PlayerStake
		// and Ante keep up to date.
		PlayersAnimator.StartTimeout(State.Current, State.Time);
	}

	/// <summary>
	/// PlayerReturned reads this flag when it picks a phase for the account player.
	/// </summary>
	public void SetCardsReceived(bool _Received)
	{
		m_CardsReceived = _Received;
		Log("Cards received: " + _Received);
	}

	#endregion

	#region Event Handlers

	protected virtual void EventSink_GameStarted(GameStartedEventArgs _Args)
	{
		// As in every handler here, nothing happens when CheckEvent rejects the arguments.
		if (!CheckEvent(_Args))
			return;

		LogPokerEvent(_Args, "GameStarted");

		AddChatText(new ChatText() { Text = Language.Get("POKER_TUTORIAL_TIP_36"), Nick = Language.Get("DEALER") }, false);

		// Resets the pot to zero and clears each seated player's revealed cards, pocket cards and
		// highlight, so nothing from the last hand stays on screen.
		Session.GameInProcess = true;

		State.TableMoney = 0;
		UpdatePotLabel(State.TableMoney);

		foreach (PlayerPoker player in Players)
		{
			// Players may hold null entries, and places without a view are skipped as well.
			if (player == null)
				continue;

			GUIPlayerViewPortraitPoker playerView = PlayersAnimator.GetPlayerView(player.PlaceIndex);
			if (playerView.IsNULL())
				continue;

			playerView.HideCardsAboveAvatar();
			playerView.DeletePlayerCards();
			playerView.ResetPlayerCardsHighlight();
		}

		ResetPlayersStates();

		// Ends the winner phase; HighlightedCardCombination is cleared for the new game.
		m_GameEndedPhase = false;
		HighlightedCardCombination = CardCombination.None;
	}

	protected virtual void EventSink_NewHand(NewHandEventArgs _Args)
	{
		if (!CheckEvent(_Args))
			return;

		// Clears the stored board so a later UpdateTable does not bring back the cards of the
		// previous hand.
		State.Cards = null;

		BoardCards.DeleteAllCards(true);

		m_CardCombinationLabel.Hide();

		State.DealerPlace = _Args.DealerPlace;
		PlayersAnimator.SetDealer(State.DealerPlace);
		// m_IsNewHand stays true after this, and PlayerReturned depends on it.
		DidBuyInThisRound = false;
		m_IsNewHand = true;
	}

	protected virtual void EventSink_SmallBlind(SmallBlindEventArgs _Args)
	{
		if (!CheckEvent(_Args))
			return;

		LogCommonActionEvent(_Args, "smallblinds " + _Args.LastBet);

		// Nothing is shown when no player sits at that place.
		PlayerPoker player = GetPlayer(_Args.Who);
		if (player == null)
			return;

		// Sets the player's state key; ResetPlayersStates clears it again later.
		player.State = "POKER_PLAYER_SMALL_BLIND";

		// The stake shows TotalBetAmount, the player's total for the round, not only LastBet.
		PlayersAnimator.SetStake(_Args.Who, _Args.TotalBetAmount);
		PlayersAnimator.SetMoney(_Args.Who, _Args.MoneyLeft);

		GUIPlayerViewPortraitPoker playerView = PlayersAnimator.GetPlayerView(_Args.Who);
		if (playerView.IsNULL())
			return;

		// Removes any dim on the blind poster, for example one set when a newcomer entered.
		playerView.HideDim();

		SoundStore.PlaySfx("PostBet");
	}

	protected virtual void EventSink_BigBlind(BigBlindEventArgs _Args)
	{
		if (!CheckEvent(_Args))
			return;

		LogCommonActionEvent(_Args, "bigblinds " + _Args.LastBet);

		PlayerPoker player = GetPlayer(_Args.Who);
		if (player == null)
			return;

		player.State = "POKER_PLAYER_BIG_BLIND";

		PlayersAnimator.SetStake(_Args.Who, _Args.TotalBetAmount);
		PlayersAnimator.SetMoney(_Args.Who, _Args.MoneyLeft);

		GUIPlayerViewPortraitPoker playerView = PlayersAnimator.GetPlayerView(_Args.Who);
		if (playerView.IsNULL())
			return;

		playerView.HideDim();

		SoundStore.PlaySfx("PostBet");
	}

	/// <summary>
	/// Updates the player's money and shows the change on the view. The change is taken before
	/// Money is overwritten: for Money 500 and Amount 650 the view shows +150, and for Amount 400
	/// it shows -100.
	/// </summary>
	protected virtual void EventSink_AmountChanged(AmountChangedEventArgs _Args)
	{
		if (!CheckEvent(_Args))
			return;

		LogPokerEvent(_Args, _Args.Who + " updated money to " + _Args.Amount);

		PlayerPoker player = GetPlayer(_Args.Who);
		if (player == null)
			return;

		double delta = _Args.Amount - player.Money;

		player.Money = _Args.Amount;

		GUIPlayerViewPortraitPoker playerView = PlayersAnimator.GetPlayerView(_Args.Who);
		if (playerView.IsNotNULL())
		{
			playerView.ShowMoneyChanged(delta);
		}
	}

	/// <summary>
	/// Starts dealing: the board is cleared, the listed places get animated pocket cards (the
	/// account's own place is skipped) and are undimmed, and the cards are marked as received.
	/// </summary>
	protected virtual void EventSink_CardsReady(CardsReadyEventArgs _Args)
	{
		if (!CheckEvent(_Args))
			return;

		LogPokerEvent(_Args, "Cards ready");

		State.Cards = null;
		BoardCards.CreateCards(null);

		DealPocketCards(_Args.Places, true);
		DimPlayers(_Args.Places, false);
		SetCardsReceived(true);
	}

	/// <summary>
	/// Flop, Turn and River share one body. The board is rebuilt from the event's card array rather
	/// than added to, the pot becomes the event's PotAmount, and the action labels are cleared for
	/// the next betting round.
	/// </summary>
	protected virtual void EventSink_Flop(PokerStageEventArgs _Args)
	{
		if (!CheckEvent(_Args))
			return;

		State.Cards = _Args.Cards;
		BoardCards.CreateCards(_Args.Cards);

		State.TableMoney = _Args.PotAmount;
		UpdatePotLabel(State.TableMoney);

		ResetPlayersStates();
	}

	protected virtual void EventSink_Turn(PokerStageEventArgs _Args)
	{
		if (!CheckEvent(_Args))
			return;

		State.Cards = _Args.Cards;
		BoardCards.CreateCards(_Args.Cards);

		State.TableMoney = _Args.PotAmount;
		UpdatePotLabel(State.TableMoney);

		ResetPlayersStates();
	}

	protected virtual void EventSink_River(PokerStageEventArgs _Args)
	{
		if (!CheckEvent(_Args))
			return;

		State.Cards = _Args.Cards;
		BoardCards.CreateCards(_Args.Cards);

		State.TableMoney = _Args.PotAmount;
		UpdatePotLabel(State.TableMoney);

		ResetPlayersStates();
	}

	/// <summary>
	/// Adds the newcomer to State.Players, then creates its player object and dims its view until a
	/// deal undims it.
	/// </summary>
	protected virtual void EventSink_PlayerEnterGame(PlayerEnterGameEventArgs _Args)
	{
		if (!CheckEvent(_Args))
			return;

		LogPokerEvent(_Args, _Args.Nick + " entered game at place " + _Args.Who);

		State.Players.Add(_Args.Player);

		PlayerPoker player = CreateAndInitializePlayer(_Args.Player, false);
		if (player == null)
			return;

		GUIPlayerViewPortraitPoker playerView = PlayersAnimator.GetPlayerView(player.PlaceIndex);
		if (playerView.IsNULL())
			return;

		playerView.ShowDim();

		// When the account itself sits down, its player waits for the next game in
		// BeforeFirstGame.
		if (IsMyPlace(_Args.Player.Place) && ManualPlayer != null)
		{
			ManualPlayer.SetPhase(PokerPlayerPhase.BeforeFirstGame);
		}
	}

	/// <summary>
	/// Finds the leaver through its place view and does nothing if there is none. When the account
	/// leaves, the session becomes spectating and its pocket cards and phase are cleared. After
	/// that the player's info is removed from State.Players and the player object is destroyed.
	/// </summary>
	protected virtual void EventSink_PlayerLeaveGame(PlayerLeaveGameEventArgs _Args)
	{
		if (!CheckEvent(_Args))
			return;

		LogPokerEvent(_Args, _Args.Nick + " leaves game from place " + _Args.Who);

		GUIPlayerViewPortraitPoker playerView = PlayersAnimator.GetPlayerView(_Args.Who);
		if (playerView.IsNULL())
			return;

		if (IsMyPlace(_Args.Who))
		{
			Session.Spectate = true;

			if (playerView.IsNotNULL())
				playerView.DeletePlayerCards();

			if (ManualPlayer != null)
				ManualPlayer.Phase = PokerPlayerPhase.None;
		}

		// Uses the view's player and info rather than the event's nick, so the removed entry is
		// the one actually seated at that place.
		State.Players.Remove((PokerPlayerInfo)playerView.Player.Info);

		UnitializeAndRemovePlayer((PlayerPoker)playerView.Player);	
	}

	/// <summary>
	/// Dims the sitting-out player; for the account's own place its pocket cards are also removed.
	/// </summary>
	protected virtual void EventSink_PlayerSitOut(PlayerSitOutEventArgs _Args)
	{
		if (!CheckEvent(_Args))
			return;

		GUIPlayerViewPortraitPoker playerView = PlayersAnimator.GetPlayerView(_Args.Who);
		if (playerView.IsNotNULL())
			playerView.ShowDim();

		if (IsMyPlace(_Args.Who) && playerView.IsNotNULL())
			playerView.DeletePlayerCards();
	}

	/// <summary>
	/// Only handled for the account's own place: its timer is stopped and a phase is chosen. Coming
	/// from Sitout it goes to None if a hand has started, otherwise to StandBy. From any other
	/// phase it goes to BeforeFirstGame if cards were received, otherwise to StandBy unless it is
	/// already in BeforeFirstGame.
	/// </summary>
	protected virtual void EventSink_PlayerReturned(PlayerReturnedEventArgs _Args)
	{
		if (!CheckEvent(_Args))
			return;

		if (IsMyPlace(_Args.Who))
		{
			PlayersAnimator.EndTimeout(_Args.Who);

			if (ManualPlayer != null)
			{
				if (ManualPlayer.Phase == PokerPlayerPhase.Sitout)
				{
					if (m_IsNewHand)
						ManualPlayer.SetPhase(PokerPlayerPhase.None);
					else
						ManualPlayer.SetPhase(PokerPlayerPhase.StandBy);
				}
				else if (m_CardsReceived)
					ManualPlayer.SetPhase(PokerPlayerPhase.BeforeFirstGame);
				else if (ManualPlayer.Phase != PokerPlayerPhase.BeforeFirstGame)
					ManualPlayer.SetPhase(PokerPlayerPhase.StandBy);
			}
		}
	}

	protected virtual void EventSink_PlayerStake(PlayerStakeEventArgs _Args)
	{
		if (!CheckEvent(_Args))
			return;

		LogCommonActionEvent(_Args, "stake. Last bet: " + _Args.LastBet);

		// Status 1 marks the start of a player's turn. State.Current and Time are stored so that
		// UpdateTable can restart the same timer, and the player's old action label is cleared.
		if (_Args.Status == 1)
		{
			State.Current = _Args.Who;
			State.Time = _Args.Time;

			PlayersAnimator.StartTimeout(State.Current, State.Time);

			PlayerPoker player = GetPlayer(_Args.Who);
			if (player == null)
			{
				Print.Log("EventSink_PlayerStake player is null who=" + _Args.Who);
			}
			else
			{
				player.State = string.Empty;
			}
		}
	}

	/// <summary>
	/// Call, Raise and Bet follow the same pattern. A nonzero LastBet updates stake, money and
	/// label, and MoneyLeft of exactly 0 gives the all-in key. Status 2 plays the sound and ends
	/// the stake timer.
	/// </summary>
	protected virtual void EventSink_Call(CallEventArgs _Args)
	{
		if (!CheckEvent(_Args))
			return;

		LogCommonActionEvent(_Args, "calls. Last bet: " + _Args.LastBet);

		// A zero LastBet leaves stake, money and label untouched.
		if (_Args.LastBet != 0.0)
		{
			PlayersAnimator.SetStake(_Args.Who, _Args.TotalBetAmount);
			PlayersAnimator.SetMoney(_Args.Who, _Args.MoneyLeft);

			PlayerPoker player = GetPlayer(_Args.Who);
			if (player == null)
			{
				Print.Log("EventSink_Call player is null who=" + _Args.Who);
			}
			else
			{
				player.Money = _Args.MoneyLeft;
				player.State = (_Args.MoneyLeft == 0.0) ? "POKER_PLAYER_ALL_IN" : "POKER_PLAYER_CALL";
			}
		}

		if (_Args.Status == 2)
		{
			SoundStore.PlaySfx("PostBet");
			PlayersAnimator.EndStakeTimeout(_Args.Who);
		}
	}

	protected virtual void EventSink_Raise(RaiseEventArgs _Args)
	{
		if (!CheckEvent(_Args))
			return;

		LogCommonActionEvent(_Args, "raises. Last bet: " + _Args.LastBet);

		if (_Args.LastBet != 0.0)
		{
			PlayersAnimator.SetStake(_Args.Who, _Args.TotalBetAmount);
			PlayersAnimator.SetMoney(_Args.Who, _Args.MoneyLeft);

			PlayerPoker player = GetPlayer(_Args.Who);
			if (player == null)
			{
				Print.Log("EventSink_Raise player is null who=" + _Args.Who);
			}
			else
			{
				player.Money = _Args.MoneyLeft;
				player.State = (_Args.MoneyLeft == 0.0) ? "POKER_PLAYER_ALL_IN" : "POKER_PLAYER_RAISE";
			}
		}

		if (_Args.Status == 2)
		{
			SoundStore.PlaySfx("PostRaise");
			PlayersAnimator.EndStakeTimeout(_Args.Who);
		}
	}

	/// <summary>
	/// Bets are given the same label key as raises.
	/// </summary>
	protected virtual void EventSink_Bet(BetEventArgs _Args)
	{
		if (!CheckEvent(_Args))
			return;

		LogCommonActionEvent(_Args, "bets. Last bet: " + _Args.LastBet);

		if (_Args.LastBet != 0.0)
		{
			PlayersAnimator.SetStake(_Args.Who, _Args.TotalBetAmount);
			PlayersAnimator.SetMoney(_Args.Who, _Args.MoneyLeft);

			PlayerPoker player = GetPlayer(_Args.Who);
			if (player == null)
			{
				Print.Log("EventSink_Bet is null, who=" + _Args.Who);
			}
			else
			{
				player.Money = _Args.MoneyLeft;
				player.State = (_Args.MoneyLeft == 0.0) ? "POKER_PLAYER_ALL_IN" : "POKER_PLAYER_RAISE";
			}
		}

		if (_Args.Status == 2)
		{
			SoundStore.PlaySfx("PostBet");
			PlayersAnimator.EndStakeTimeout(_Args.Who);
		}
	}

	/// <summary>
	/// Only Status 2 is acted on. The stake is set to LastBet, the pocket cards are hidden with
	/// animation, money is updated and the timer ends. When the player is not found, none of this
	/// happens and only the sound plays.
	/// </summary>
	protected virtual void EventSink_Fold(FoldEventArgs _Args)
	{
		if (!CheckEvent(_Args))
			return;

		LogCommonActionEvent(_Args, "folds. Last bet: " + _Args.LastBet);

		if (_Args.Status == 2)
		{
			SoundStore.PlaySfx("PlayerFold");

			PlayerPoker player = GetPlayer(_Args.Who);
			if (player == null)
				return;

			player.State = "POKER_PLAYER_FOLD";
			player.Stake = _Args.LastBet;
			PlayersAnimator.HidePocketCards(_Args.Who, true);
			player.Money = _Args.MoneyLeft;
			PlayersAnimator.EndStakeTimeout(_Args.Who);

			GUIPlayerViewPortraitPoker playerView = PlayersAnimator.GetPlayerView(_Args.Who);
			if (playerView.IsNULL())
				return;

			playerView.ShowDim();
		}
	}

	/// <summary>
	/// On Status 2 the check label, sound and timer end are applied only when the player is found.
	/// </summary>
	protected virtual void EventSink_Check(CheckEventArgs _Args)
	{
		if (!CheckEvent(_Args))
			return;

		LogCommonActionEvent(_Args, "checks. Last bet: " + _Args.LastBet);

		if (_Args.Status == 2)
		{
			PlayerPoker player = GetPlayer(_Args.Who);
			if (player == null)
			{
				Print.Log("EventSink_Check, player is null, who=" + _Args.Who);
			}
			else
			{
				player.State = "POKER_PLAYER_CHECK";

				SoundStore.PlaySfx("PlayerCheck");
				PlayersAnimator.EndStakeTimeout(_Args.Who);
			}
		}
	}

	/// <summary>
	/// Status 1 starts the ante timer for that seat and undims it. Status 2 posts the ante as the
	/// stake, updates money, ends the timer and shows the dialog manager. Any other status only
	/// logs.
	/// </summary>
	protected virtual void EventSink_Ante(AnteEventArgs _Args)
	{
		if (!CheckEvent(_Args))
			return;

		LogCommonActionEvent(_Args, "ante " + ((_Args.Status == 1) ? "start" : "finish"));

		if (_Args.Status == 1)
		{
			State.Current = _Args.Who;
			State.Time = _Args.Time;
			PlayersAnimator.StartTimeout(State.Current, State.Time);

			GUIPlayerViewPortraitPoker playerView = PlayersAnimator.GetPlayerView(_Args.Who);
			if (playerView.IsNULL())
			{
				return;
			}
			
			playerView.HideDim();
		}
		else if (_Args.Status == 2)
		{
			PlayersAnimator.SetStake(_Args.Who, _Args.TotalBetAmount);
			PlayersAnimator.SetMoney(_Args.Who, _Args.MoneyLeft);

			PlayerPoker player = GetPlayer(_Args.Who);
			if (player == null)
			{
				Debug.Log("EventSink_Ante Player is null");
			}
			else
			{
				player.Money = _Args.MoneyLeft;
				player.State = "POKER_PLAYER_ANTE";
			}

			PlayersAnimator.EndStakeTimeout(_Args.Who);

			SoundStore.PlaySfx("PostBet");
			DialogManager.instance.Show();
		}
	}

	/// <summary>
	/// Plays the chip sound once if any stake is positive, then sends every listed stake's chips to
	/// the pot image if it exists, and to the pot label otherwise.
	/// </summary>
	protected virtual void EventSink_CollectPot(CollectPotEventArgs _Args)
	{
		if (!CheckEvent(_Args))
			return;

		ResetPlayersStates();

		foreach (Stake stake in _Args.Stakes)
		{
			if (stake.Value > 0)
			{
				SoundStore.PlaySfx("MoveChips");
				break;
			}
		}

		foreach (Stake stake in _Args.Stakes)
		{
			GUIPlayerViewPortraitPoker playerView = PlayersAnimator.GetPlayerView(stake.Place);
			if (playerView.IsNotNULL())
			{
				if (m_PotImage.IsNotNULL())
					playerView.FinishBetRound(m_PotImage.RectInWCS);
				else
					playerView.FinishBetRound(m_TablePot.RectInWCS);
			}
		}
	}

	/// <summary>
	/// Marks the game as ended and runs the winners sequence as a coroutine, so this handler
	/// returns before the sequence finishes. A manual player that is not sitting out goes to
	/// BeforeFirstGame.
	/// </summary>
	protected virtual void EventSink_GameEnded(GameEndedEventArgs _Args)
	{
		if (!CheckEvent(_Args))
			return;

		Session.GameInProcess = false;

		m_GameEndedPhase = true;
		StartCoroutine(ShowWinnersCoroutine(_Args));

		if (ManualPlayer != null && ManualPlayer.Phase != PokerPlayerPhase.Sitout)
			ManualPlayer.SetPhase(PokerPlayerPhase.BeforeFirstGame); // was None: the next deal then dropped the hole cards
	}
	/// <summary>
	/// Stores the combination sent for the player's cards.
	/// </summary>
	protected virtual void EventSink_PlayerCards(CardsCombinationEventArgs _Args)
	{
		if (!CheckEvent(_Args))
			return;

		HighlightedCardCombination = _Args.CardCombination;
	}

	#endregion

	#region Methods

	/// <summary>
	/// When the free-chat view is idle, it takes the next message whose sender is not seated. That
	/// message is removed from the queue even when ScreenAnimator says to ignore free-chat
	/// notifications, so in that case it is dropped. After that, each seated, non-leaving poker
	/// player with an idle chat view takes its next message, matched by player ID.
	/// </summary>
	protected override void LoadMessage()
	{
		if (GUIFreeChatMsg.IsNotNULL() && !GUIFreeChatMsg.Active)
		{
			ChatText freeChatText = DequeueChatMessage(_ChatText => GetPlayerByID(_ChatText.PlayerID) == null);
			if (ScreenAnimator.IsNULL() || (ScreenAnimator.IsNotNULL() && !ScreenAnimator.IgnoreFreeChatNotification))
				GUIFreeChatMsg.ProcessMessage(freeChatText);
		}
		foreach (PlayerBase playerBase in Players)
		{
			// A separate local for each iteration gives the lambda below its own player to
			// capture.
			PlayerBase player = playerBase;
			if (player != null && !player.Leave && player.Info != null && player is PlayerPoker && (player as PlayerPoker).ChatView.IsNotNULL() && !(player as PlayerPoker).ChatView.Active)
			{
				ChatText ptChatText = DequeueChatMessage(_ChatText => _ChatText.PlayerID == player.Info.ID);
				if (player is PlayerPoker)
				{
					(player as PlayerPoker).ChatView.ProcessMessage(ptChatText);
				}
			}
		}
	}

	/// <summary>
	/// Adds a decorative image centred horizontally at y = -317, sized to its style's sprite.
	/// </summary>
	protected override void CreateCommonUI()
	{
		base.CreateCommonUI();

		UIStyle style = UIRender.GetStyle("poker_girl");
		UIImage.Create(m_RootForTable, "Girl", new Rect(-style.SpriteSize.width / 2, -317f, style.SpriteSize.width, style.SpriteSize.height), style);
	}

	/// <summary>
	/// Prefixes every log line with the event's timestamp.
	/// </summary>
	public virtual void LogPokerEvent(PokerEventArgs _Args, string _Log)
	{
		Log(_Args.Timestamp + " : " + _Log);
	}

	/// <summary>
	/// Builds a line like "&lt;nick&gt; calls. Last bet: 20 Money Left: 480".
	/// </summary>
	void LogCommonActionEvent(CommonActionEventArgs _Args, string _Log)
	{
		LogPokerEvent(_Args, _Args.Nick + " " + _Log + " Money Left: " + _Args.MoneyLeft);
	}

	/// <summary>
	/// Looks the view up by player ID rather than by place; returns null when there is no such
	/// view.
	/// </summary>
	public override UINode GetGiftView(ulong _PlayerID)
	{
		GUIPlayerViewPortraitPoker view = PlayersAnimator.GetPlayerView(_PlayerID);
		if (view.IsNULL())
			return null;

		return view.GiftView;
	}

	/// <summary>
	/// Returns false and leaves _Rect unchanged when the player is null or has no view at its
	/// place.
	/// </summary>
	public override bool GetRectForPlayer(PlayerBase _Player, ref Rect _Rect)
	{
		if (_Player != null)
		{
			GUIPlayerViewPortraitPoker playerView = PlayersAnimator.GetPlayerView(_Player.PlaceIndex);
			if (playerView.IsNULL())
				return false;

			_Rect = playerView.RectInWCS;
			return true;
		}

		return false;
	}

	/// <summary>
	/// Returns the first non-null player at that place, or null. Each call builds a new
	/// PokerPlayers array.
	/// </summary>
	public PlayerPoker GetPlayer(int _PlaceIndex)
	{
		return PokerPlayers.FirstOrDefault(item => item != null && item.PlaceIndex == _PlaceIndex);
	}

	/// <summary>
	/// Skips the account's own place, so only other players' cards are dealt here.
	/// </summary>
	protected void DealPocketCards(IEnumerable<int> _Places, bool _Animated)
	{
		foreach (var pocketPlace in _Places)
		{
			if (IsMyPlace(pocketPlace))
				continue;

			PlayersAnimator.DealPocketCards(pocketPlace, _Animated);
		}
	}

	protected void DimPlayers(IEnumerable<int> _Places, bool _Dim)
	{
		foreach (var playerUiIndex in _Places)
		{
			GUIPlayerViewPortraitPoker playerView = PlayersAnimator.GetPlayerView(playerUiIndex);
			if (playerView.IsNULL())
				continue;

			if (_Dim)
				playerView.ShowDim();
			else
				playerView.HideDim();
		}
	}

	/// <summary>
	/// Formats the value, widens the label to the text width plus 17 units of padding and hides it
	/// at zero. When the value maps to chip styles, the pot image is created on first use with the
	/// last style in the list. After that it is only shown or hidden, and it keeps the style picked
	/// when it was created.
	/// </summary>
	protected void UpdatePotLabel(double _Value)
	{
		if (m_TablePot.IsNULL())
			return;

		string value = Utility.ToDisplayCurrencyString(_Value);
		m_TablePot.Text = value;
		Vector2 size = m_TablePot.Style.CalcScreenSize(m_TablePot.Text);
		m_TablePot.Rect = new Rect(m_TablePot.Rect.x, m_TablePot.Rect.y, size.x + 17, m_TablePot.Rect.height);
		m_TablePot.gameObject.SetActive(_Value != 0);

		var chipStyles = new List<string>();
		UIUtils.GetChipStyleFromValue(_Value, chipStyles);
		if (chipStyles.Count > 0)
		{
			if (m_PotImage.IsNULL())
			{
				m_PotImage = UIImage.Create(m_TablePot, "Chip", new Rect(-16, -2, 32, 32), UIRender.GetStyle(chipStyles[chipStyles.Count - 1]));
			}
			else
			{
				m_PotImage.gameObject.SetActive(true);
			}
		}
		else if (m_PotImage.IsNotNULL())
		{
			m_PotImage.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Clears the action label on every entry of Players.
	/// </summary>
	void ResetPlayersStates()
	{
		foreach (PlayerPoker player in Players)
		{
			player.State = string.Empty;
		}
	}

	/// <summary>
	/// A player whose ID is already seated is refused with a warning and null. Otherwise the new
	/// player is initialised before AddPlayer, so it is complete once it is in Players. When
	/// creation fails, the error is logged and null is returned.
	/// </summary>
	protected PlayerPoker CreateAndInitializePlayer(PokerPlayerInfo _Info, bool _Created)
	{
		foreach (PlayerBase player in Players)
		{
			if (player.Info.ID == _Info.ID)
			{
				LogWarning("An attempt to add a player with ID : " + _Info.ID +" to the table but the table already contains him.");
				return null;
			}
		}

		PlayerPoker newPlayer = CreatePlayer(_Info);

		if (newPlayer != null)
		{
			newPlayer.Initialize(this, _Info, _Created);
			AddPlayer(newPlayer);
		}
		else
		{
			LogError("Couldn't create player: " + _Info);
		}

		return newPlayer;
	}

	/// <summary>
	/// Info marked as the account gets a manual player and everyone else gets a host player, both
	/// created under the table's transform.
	/// </summary>
	protected virtual PlayerPoker CreatePlayer(PokerPlayerInfo _Info)
	{
		PlayerPoker newPlayer;

		if (_Info.IsAccount)
		{
			newPlayer = Utility.CreateObject<PlayerManualPoker>(transform, "PlayerManual");
		}
		else
		{
			newPlayer = Utility.CreateObject<PlayerHostPoker>(transform, "PlayerHost");
		}

		return newPlayer;
	}

	/// <summary>
	/// A place counts as the account's when a view exists there and that view's player info is
	/// marked as the account; with no view it is false.
	/// </summary>
	protected bool IsMyPlace(int _Place)
	{
		GUIPlayerViewPortraitPoker playerView = PlayersAnimator.GetPlayerView(_Place);
		if (playerView.IsNULL())
			return false;

		return playerView.Player.Info.IsAccount;
	}

	/// <summary>
	/// Removes the player from the table first, then uninitialises it and destroys its GameObject.
	/// </summary>
	protected void UnitializeAndRemovePlayer(PlayerPoker _Player)
	{
		RemovePlayer(_Player);
		_Player.Unitialize();
		Destroy(_Player.gameObject);
	}

	/// <summary>
	/// Clears the dealer flag and stake of each player, hides pocket cards without animation and
	/// resets the labels.
	/// </summary>
	protected virtual void CleanupTable()
	{
		foreach (PlayerPoker player in PokerPlayers)
		{
			player.IsDealer = false;
			player.Stake = 0;
			PlayersAnimator.HidePocketCards(player.PlaceIndex, false);
		}

		ResetPlayersStates();
	}

	protected virtual void ShowWinnersCoroutineDone(GameEndedEventArgs _Args)
	{ }

	/// <summary>
	/// Waits for the whole winners sequence, then calls the overridable hook with the same
	/// arguments.
	/// </summary>
	IEnumerator ShowWinnersCoroutine(GameEndedEventArgs _Args)
	{
		yield return StartCoroutine(ShowWinnersCoroutineInternal(_Args));

		ShowWinnersCoroutineDone(_Args);
	}

	/// <summary>
	/// First each winner with two cards and a Cost has its cards shown above the avatar, with 1.5
	/// seconds per winner. Then each winner in turn is credited, highlighted, announced in chat and
	/// shown with chips moving to its view for 2 seconds.
	/// </summary>
	IEnumerator ShowWinnersCoroutineInternal(GameEndedEventArgs _Args)
	{
		LogPokerEvent(_Args, string.Format("Game ended. Winners: {0}", string.Join(", ", _Args.Winners.Select(item => item.Nick).ToArray())));

		CleanupTable();

		foreach (Winner winner in _Args.Winners)
		{
			// Only winners with two hole cards and a Cost value have their hand revealed.
			if (winner != null && winner.Cards.Length == 2 && winner.Cost != null)
			{
				GUIPlayerViewPortraitPoker playerView = PlayersAnimator.GetPlayerView(winner.Place);
				if (playerView.IsNULL())
				{
					// A missing view costs one frame and the next winner follows.
					yield return null;
					continue;
				}

				playerView.ShowCardsAboveAvatar(winner.Cards);
				yield return StartCoroutine(TimeProvider.WaitForSeconds(1.5f));
			}
		}

		BoardCards.ResetCardsHighlight();

		if (ManualPlayer != null)
		{
			GUIPlayerViewPortraitPoker manualPlayerView = PlayersAnimator.GetPlayerView(ManualPlayer.PlaceIndex);
			if (manualPlayerView.IsNotNULL())
				manualPlayerView.ResetPlayerCardsHighlight();
		}

		// The pot is set to the game total and reduced by each payout. For example, GameAmount 300
		// with winners of 200 and 100 shows 100 and then 0, and at 0 the label hides.
		State.TableMoney = _Args.GameAmount;

		foreach (Winner winner in _Args.Winners)
		{
			if (winner == null)
				continue;

			PlayersAnimator.EnableWinnerEffect(winner.Place);

			PlayerPoker player = GetPlayer(winner.Place);

			if (player == null)
				continue;

			player.Stake = winner.MoneyWon;
			player.Money = winner.MoneyLeft;
			player.State = "POKER_PLAYER_WINNER";
			player.LastWin = winner.MoneyWon;

			// For a revealed hand, the combination name replaces the winner label, and the
			// combination is shown and highlighted on the board and on the winner's cards.
			if (winner.Cards.Length == 2 && winner.Cost != null)
			{
				player.State = Utility.GetCardCombinationName(winner.Cost.Combination);
				m_CardCombinationLabel.Show(winner.Cost.Combination);

				HighlightCards(winner.Cost.Combination, winner.Cost.Cards.ToList(), winner.Place);
				HighlightedCardCombination = winner.Cost.Combination;
			}

			State.TableMoney -= winner.MoneyWon;
			UpdatePotLabel(State.TableMoney);

			// With Cost, the chat line names the combination and its cards; without it, the
			// message for closed cards gives only the time, nick and amount.
			if (winner.Cost != null)
			{
				AddChatText(new ChatText()
				{
					Text = Utility.StringFormat(Language.Get("POKER_CHAT_PLAYER_WON"),
						DateTime.Now.ToShortTimeString(), winner.Nick, Utility.ToDisplayCurrencyString(winner.MoneyWon),
						winner.Cost != null ? Utility.GetCardCombinationLocalizedName(winner.Cost.Combination) : string.Empty,
						winner.Cost != null && winner.Cost.Cards != null ? string.Join(" ", winner.Cost.Cards.Select(item => Utility.GetPokerCardLocalizedName(item)).ToArray()) : string.Empty),
					Nick = Language.Get("DEALER")
				}, false);               
			}
			else
			{
				AddChatText(new ChatText()
				{
					Text = Utility.StringFormat(Language.Get("POKER_CHAT_PLAYER_WON_CLOSED_CARDS"),
						DateTime.Now.ToShortTimeString(), winner.Nick, Utility.ToDisplayCurrencyString(winner.MoneyWon)),
					Nick = Language.Get("DEALER")
				}, false);
			}

			// The stack is refilled with chips for this winner's amount before it moves.
			List<string> chipStyles = new List<string>();
			UIUtils.GetChipStyleFromValue(winner.MoneyWon, chipStyles);

			m_ChipStack.gameObject.SetActive(true);
			m_ChipStack.DeleteChips();
			m_ChipStack.CreateChips(chipStyles);
			SoundStore.PlaySfx("MoveChips");
			Vector3 startPos = m_ChipStack.ChipTransform.localPosition;

			GUIPlayerViewPortraitPoker playerView = PlayersAnimator.GetPlayerView(winner.Place);
			if (playerView.IsNULL())
				continue;

			// The target is the centre of the winner's view, converted into the chip transform's
			// local space so that MoveChips gets start and end points in the same space.
			Vector3 endPos = m_ChipStack.ChipTransform.InverseTransformPoint(playerView.RectInWCS.center);
			m_ChipStack.MoveChips(startPos, endPos, 1, 0.3f, true, true);

			yield return StartCoroutine(TimeProvider.WaitForSeconds(2));

			// The highlights, stake and combination label are cleared before the next winner, so
			// each winner's display stands on its own.
			BoardCards.ResetCardsHighlight();

			if (winner.Cards.Length == 2 && winner.Cost != null)
			{
				playerView = PlayersAnimator.GetPlayerView(winner.Place);
				if (playerView.IsNotNULL())
					playerView.ResetPlayerCardsHighlight();
			}

			if (player != null)
				player.Stake = 0;

			m_CardCombinationLabel.Hide();
			HighlightedCardCombination = CardCombination.None;

			yield return StartCoroutine(TimeProvider.WaitForNewFrame());
		}

		// The pot label is hidden once every winner has been paid.
		m_TablePot.gameObject.SetActive(false);
	}

	/// <summary>
	/// Highlights the combination on the board and on the cards of the given place, when that place
	/// has a view.
	/// </summary>
	protected void HighlightCards(CardCombination _Combination, List<CardInfo> _Cards, int _PlaceIndex, bool _DoDim = true)
	{
		BoardCards.HighlightCards(_Combination, _Cards, _DoDim);

		GUIPlayerViewPortraitPoker playerView = PlayersAnimator.GetPlayerView(_PlaceIndex);
		if (playerView.IsNotNULL())
			playerView.HighlightPlayerCards(_Combination, _Cards, _DoDim);
	}

	/// <summary>
	/// Builds places from DefaultPositions out of nine slots. Slots 0, 2, 4, 6 and 8 are always
	/// used, and all nine are used when the table has nine seats. j is the seat index passed to
	/// each place: with nine seats slot i gets j = i, otherwise slot 4 gets j = 2.
	/// </summary>
	protected override void CreateAndInitPokerPlaces()
	{
		m_Places = new List<UIPokerPlace>();

		PlacePositionConfig[] places = DefaultPositions;
		List<int> usedSlots = new List<int> { 0, 2, 4, 6, 8 };
		if (State.SeatPlaces.Length == 9)
			usedSlots.AddRange(new List<int> { 1, 3, 5, 7 });

		int j = 0;
		for (int i = 0; i < 9; i++)
		{
			if (!usedSlots.Contains(i))
				continue;

			m_Places.Add(places[i].CreatePlace(m_RootForPokerPlaces, State.SeatPlaces, j, this, DisablePlaceButtons));
			j++;
		}

		foreach (UIPokerPlace place in m_Places)
		{
			place.ShowChair();
		}
	}

	/// <summary>
	/// Removes every place and empties the list; CreateAndInitPokerPlaces has to run again before
	/// UpdateTable can use the places.
	/// </summary>
	protected void FreePokerPlaces()
	{
		foreach (UIPokerPlace place in m_Places)
		{
			place.Remove();
		}

		m_Places.Clear();
	}

	#endregion
}
