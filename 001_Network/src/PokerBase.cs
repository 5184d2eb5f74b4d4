#define POKER_LOG

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using UnityEngine;
using Network.Packets;

/// <summary>
/// The poker table view without the game's events: the node tree the table is drawn in (table,
/// board with cards and pot, places, chat balloons), the seat layout, the hand caption, the table
/// menu and the chat button, and the poker log.
/// </summary>
public abstract class PokerBase : SceneTable
{
	protected UINode m_RootForTable;
	protected UINode m_RootForBoard;
	protected UINode m_RootForBoardCards;
	protected UINode m_RootForBoardPot;
	protected UINode m_RootForPokerPlaces;

	protected UICardCombinationLabel m_CardCombinationLabel;

	protected bool m_GameEndedPhase;

	private CardCombination m_HighlightedCardCombination = CardCombination.None;
	private PlacePositionConfig[] m_DefaultPositions;
	private UIButton m_ChatButton;

	public event Action CombinationUpdated;

	public UINode UIRootForPlayerChat { get; private set; }

	public GUIFreeChatView GUIFreeChatMsg { get; set; }

	// HD builds only; null in SD.
	public GUIPokerScreenAnimatorHD ScreenAnimator { get; protected set; }

	public GUIPokerMenu Menu { get; private set; }

	public SoundStore SoundStore { get; private set; }

	public bool GameEndedPhase { get { return m_GameEndedPhase; } }

	// The hand shown on the board (winner's hand, or our own made hand); raises CombinationUpdated.
	public CardCombination HighlightedCardCombination
	{
		get { return m_HighlightedCardCombination; }
		set
		{
			m_HighlightedCardCombination = value;
			if (CombinationUpdated != null)
				CombinationUpdated();
		}
	}

	public bool IsShotoutTable
	{
		get
		{
			PokerTournamentTableInfo info = Session != null ? Session.Table as PokerTournamentTableInfo : null;
			return Session != null && Session.Tournament && info != null && Account.instance.ShootoutTournamentDeskTypes != null &&
				Account.instance.ShootoutTournamentDeskTypes.Any(deskType => deskType.TournamentBuyIn == info.TournamentBuyIn);
		}
	}

	public bool IsSitngoTable { get { return Session != null && Session.Tournament && !IsShotoutTable; } }

	public override Rect ChatButtonRect { get { return m_ChatButton.IsNotNULL() ? m_ChatButton.Rect : base.ChatButtonRect; } }

	// Nine seat slots clockwise from the bottom centre on an ellipse round the board, in the
	// places' space (the view's). The stake, chip and cards rects are relative to the seat's centre
	// and lie towards the board.
	public PlacePositionConfig[] DefaultPositions
	{
		get
		{
			if (m_DefaultPositions != null)
				return m_DefaultPositions;

			m_DefaultPositions = new PlacePositionConfig[9];
			Vector2 centre = RectInLCS.center;
			Vector2 radius = new Vector2(RectInLCS.width * 0.40f, RectInLCS.height * 0.36f);
			float width = GUIPlayerViewPortraitPoker.PokerPlaceWidth;
			float height = GUIPlayerViewPortraitPoker.PokerPlaceHeight;
			for (int i = 0; i < 9; i++)
			{
				float angle = (90f + 40f * i) * Mathf.Deg2Rad;
				Vector2 seat = centre + new Vector2(radius.x * Mathf.Cos(angle), radius.y * Mathf.Sin(angle));
				Vector2 toBoard = (centre - seat) * 0.45f;
				PlacePositionConfig config = new PlacePositionConfig();
				// PlaceRect adds half of 120 x 200 and the view centres itself on its rect.
				config.Position = seat - new Vector2(60f + width * 0.5f, 100f + height * 0.5f);
				config.Orientation = seat.x < centre.x ? PlayerViewOrientation.Left : PlayerViewOrientation.Right;
				config.LocalIndex = i;
				config.ChairRect = new Rect(0, 0, width, height);
				config.ButtonRect = new Rect(0, 0, width, height);
				config.PositionConfig.StakeRect = new Rect(toBoard.x - 42f, toBoard.y - 12.5f, 84f, 25f);
				config.PositionConfig.ChipRect = new Rect(toBoard.x - 58f, toBoard.y - 14f, 28f, 28f);
				config.PositionConfig.StakeChipsRect = config.PositionConfig.ChipRect;
				config.PositionConfig.CardsRect = new Rect(-40f, -30f, 80f, 60f);
				m_DefaultPositions[i] = config;
			}
			return m_DefaultPositions;
		}
	}

	protected override void DoAwake()
	{
		base.DoAwake();

		SoundStore = gameObject.GetComponent<SoundStore>() ?? gameObject.AddComponent<SoundStore>();

		Rect rect = RectInLCS;
		m_RootForTable = UINode.Create(this, "Table", rect, false);
		// The board's origin is the centre of the table.
		m_RootForBoard = UINode.Create(m_RootForTable, "Board", new Rect(rect.center.x, rect.center.y, 0, 0), false);
		m_RootForBoard.RectInLCS = new Rect(-rect.width * 0.5f, -rect.height * 0.5f, rect.width, rect.height);
		m_RootForPokerPlaces = UINode.Create(m_RootForBoard, "PokerPlaces", m_RootForBoard.RectInLCS, false);
		m_RootForBoardCards = UINode.Create(m_RootForBoard, "BoardCards", new Rect(0, 0, 0, 0), false);
		m_RootForBoardPot = UINode.Create(m_RootForBoard, "BoardPot", new Rect(0, 0, 0, 0), false);
		UIRootForPlayerChat = UINode.Create(this, "PlayerChat", rect, false);
	}

	// Seats, common table art, and the player's controls (menu, chat) when asked.
	protected void InitializePoker(bool _CreateControls)
	{
		CreateAndInitPokerPlaces();
		CreateCommonUI();
		if (_CreateControls)
			CreateControls();
	}

	protected abstract void CreateAndInitPokerPlaces();

	protected virtual void CreateCommonUI()
	{
		UIImage.Create(m_RootForTable, "Background", m_RootForTable.RectInLCS, UIRender.GetStyle("poker_table"));
		m_RootForTable.LinkChild(m_RootForBoard);
		m_CardCombinationLabel = UICardCombinationLabel.Create(m_RootForBoard, "CardCombination", new Rect(-150f, 75f, 300f, 30f));
		// Gifts given at the table fly to the receiver's seat and show there.
		GUIGiftAnimator.Instantiate(this);
	}

	protected virtual void CreateControls()
	{
		m_ChatButton = UIButton.Create(this, "ChatButton", base.ChatButtonRect, string.Empty, UIRender.GetStyle("game_chat_button"), () => UIDialogChat.Instantiate(this));
		UIDialogChat.Instantiate(this, true);
		// Help (the rules and hands) and a screenshot of the table sit beside the chat button.
		Rect chat = base.ChatButtonRect;
		UIButton.Create(this, "HelpButton", new Rect(chat.xMax + 10f, chat.y, chat.width, chat.height), "?", UIRender.GetStyle("game_help_button"), () => MenuHelp.Instantiate());
		UIButton.Create(this, "ScreenshotButton", new Rect(chat.xMax + 20f + chat.width, chat.y, chat.width, chat.height), string.Empty, UIRender.GetStyle("game_screenshot_button"), () =>
			ScreenshotManager.instance.TakeScreenshot(_Screenshot => UIDialogScreenshot.Instantiate(_Screenshot)));
		Menu = GUIPokerMenu.Instantiate(this, RectInLCS, this, CreateMenuButtons());
	}

	// The table menu: leave, stand up, sit out / return, add chips, chat block, invite friends.
	protected virtual List<UIMenu.ButtonConfig> CreateMenuButtons()
	{
		return new List<UIMenu.ButtonConfig>()
		{
			new UIMenu.ButtonConfig("GAME_MENU_LEAVE", () => QuitToMenu(false, !Session.Spectate && Session.GameInProcess, "DIALOG_LEAVE_TABLE_TITLE", "DIALOG_LEAVE_TABLE_TEXT")),
			new UIMenu.ButtonConfig("GAME_MENU_STANDUP", StandUp, () => !Session.Spectate && !Session.Tournament),
			new UIMenu.ButtonConfig("GAME_MENU_SITOUT", ToggleSitOut, () => !Session.Spectate && !Session.Tournament, () => SittingOut, "GAME_MENU_RETURN"),
			new UIMenu.ButtonConfig("GAME_MENU_ADD_CHIPS", () => UIDialogChipsAddInGame.Instantiate(this), () => !Session.Spectate && !Session.Tournament),
			new UIMenu.ButtonConfig("GAME_MENU_CHAT_BLOCK", () => UIDialogChatBlock.Instantiate(this)),
			new UIMenu.ButtonConfig("GAME_MENU_INVITE", () => UIDialogTableInvite.Instantiate(this), () => !Session.Tournament),
		};
	}

	// True between a sit-out and the return to the game.
	public bool SittingOut { get; protected set; }

	public void StandUp()
	{
		GameClient.instance.Send(new StandupPoker(Session.Table.ID, null));
	}

	public void ToggleSitOut()
	{
		if (!SittingOut)
		{
			GameClient.instance.Send(new SitOutPoker(Session.Table.ID, _Time => { SittingOut = true; }, _Error => LogError("Sit out failed: " + _Error)));
		}
		else
		{
			GameClient.instance.Send(new ReturnToPoker((_Table, _Board, _SitOut) => { SittingOut = _SitOut; }, _Error => LogError("Return failed: " + _Error)));
		}
	}

	#region Log

	private string LogPrefix { get { return "[Poker " + (Session != null && Session.Table != null ? Session.Table.ID.ToString() : "-") + "] "; } }

	[Conditional("POKER_LOG")]
	public void Log(string _Text)
	{
		Print.Log(LogPrefix + _Text);
	}

	[Conditional("POKER_LOG")]
	public void LogWarning(string _Text)
	{
		Print.LogWarning(LogPrefix + _Text);
	}

	[Conditional("POKER_LOG")]
	public void LogError(string _Text)
	{
		Print.LogError(LogPrefix + _Text);
	}

	#endregion
}
