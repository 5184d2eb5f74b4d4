using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// The view of one table in a multiview slot: the session, the seated players, the chat (history,
/// balloons, muting) and leaving the table. Concrete tables build the game on top of it.
/// </summary>
public abstract class Table : MultiviewNode
{
	public const string LEAVE_DIALOG_ID = "DialogLeaveTable";

	// Frame clock of the engine; a replay may put its own clock in.
	private class FrameTimeProvider : ITimeProvider
	{
		public float deltaTime { get { return Time.deltaTime; } }

		public float time { get { return Time.time; } }

		public IEnumerator WaitForNewFrame()
		{
			yield return null;
		}

		public IEnumerator WaitForSeconds(float _Duration)
		{
			yield return new WaitForSeconds(_Duration);
		}
	}

	private readonly List<PlayerBase> m_Players = new List<PlayerBase>();
	private readonly List<ChatText> m_ChatQueue = new List<ChatText>();
	private GUIWinnerFrame m_WinnerFrame;
	private bool m_Leaving;

	public event Action<PlayerBase> PlayerAdded;
	public event Action<PlayerBase> PlayerRemoved;
	public event Action<ChatEntity> ChatHistoryUpdated;

	public Session Session { get; set; }

	public virtual bool IsTutorial { get { return false; } }

	public bool IsRegularTable { get { return !IsTutorial && Session != null && !Session.Tournament; } }

	public IEnumerable<PlayerBase> Players { get { return m_Players; } }

	// True for a table that replays recorded events; only events with the same flag are taken.
	public bool Replay { get; protected set; }

	public bool AllMuted { get; set; }

	public bool ObserversMuted { get; set; }

	public bool DealerMuted { get; set; }

	public bool DidBuyInThisRound { get; set; }

	public GUICamera GUICamera { get; set; }

	public GUIWinnerFrame WinnerFrame
	{
		get
		{
			if (m_WinnerFrame.IsNULL())
				m_WinnerFrame = GUIWinnerFrame.Instantiate(this);
			return m_WinnerFrame;
		}
	}

	// Where the chat button is, in this view's space; the free chat balloon points at it.
	public virtual Rect ChatButtonRect { get { return new Rect(RectInLCS.xMin + 10f, RectInLCS.yMax - 70f, 60f, 60f); } }

	protected ITimeProvider TimeProvider { get; set; }

	protected override void DoAwake()
	{
		base.DoAwake();
		TimeProvider = new FrameTimeProvider();
		Create(UICamera.viewPort);
		EventSink.ChatMessage += EventSink_ChatMessage;
	}

	protected override void DoDestroy()
	{
		EventSink.ChatMessage -= EventSink_ChatMessage;
		// The seats go with their table: uninitialized, they stop answering the table's events.
		foreach (PlayerBase player in m_Players.ToArray())
			player.Unitialize();
		m_Players.Clear();
		base.DoDestroy();
	}

	public override void OnDetachView()
	{
		base.OnDetachView();
		Remove();
	}

	protected virtual void Update()
	{
		LoadMessage();
	}

	// Events of this table only, and live events for a live table (recorded ones for a replay).
	public bool CheckEvent(GameEventArgs _Args)
	{
		return _Args != null && Session != null && Session.Table != null && _Args.TableID == Session.Table.ID && _Args.Replay == Replay;
	}

	public PlayerBase GetPlayerByID(ulong _PlayerID)
	{
		return m_Players.FirstOrDefault(player => player != null && player.Info != null && player.Info.ID == _PlayerID);
	}

	protected void AddPlayer(PlayerBase _Player)
	{
		m_Players.Add(_Player);
		if (PlayerAdded != null)
			PlayerAdded(_Player);
	}

	protected void RemovePlayer(PlayerBase _Player)
	{
		if (m_Players.Remove(_Player) && PlayerRemoved != null)
			PlayerRemoved(_Player);
	}

	public virtual UINode GetGiftView(ulong _PlayerID)
	{
		return null;
	}

	public virtual bool GetRectForPlayer(PlayerBase _Player, ref Rect _Rect)
	{
		return false;
	}

	public void GiftDialogForPlayer(PlayerBase _Player)
	{
		if (_Player != null && _Player.Info != null)
			UIDialogShop.Instantiate(new PlayerInfo[] { _Player.Info }, ShopClassType.Gift);
	}

	#region Chat

	// Puts a message in the table's chat history; with _Balloon it also waits for a balloon over
	// its sender (LoadMessage). Muted senders are dropped.
	public void AddChatText(ChatText _Text, bool _Balloon)
	{
		if (_Text == null || IsMuted(_Text))
			return;
		if (_Text.Date == default(DateTime))
			_Text.Date = DateTime.Now;
		if (ChatHistoryUpdated != null)
			ChatHistoryUpdated(_Text);
		if (_Balloon)
			m_ChatQueue.Add(_Text);
	}

	// Takes the oldest waiting message that matches, or null.
	public ChatText DequeueChatMessage(Predicate<ChatText> _Match)
	{
		int index = m_ChatQueue.FindIndex(_Match);
		if (index < 0)
			return null;
		ChatText text = m_ChatQueue[index];
		m_ChatQueue.RemoveAt(index);
		return text;
	}

	// Called every frame to hand waiting messages to idle balloons.
	protected virtual void LoadMessage()
	{
	}

	private bool IsMuted(ChatText _Text)
	{
		if (Account.instance != null && _Text.PlayerID != 0 && _Text.PlayerID == Account.instance.ID)
			return false;
		if (AllMuted)
			return true;
		if (_Text.PlayerID == 0)
			return DealerMuted;
		PlayerBase player = GetPlayerByID(_Text.PlayerID);
		if (player == null)
			return ObserversMuted;
		return player.Muted;
	}

	private void EventSink_ChatMessage(ChatMessageEventArgs _Args)
	{
		if (CheckEvent(_Args))
			AddChatText(_Args.Text, true);
	}

	#endregion

	#region Leaving

	// Leaves the table (asking first when _Confirm) and closes its view; then runs _OnLeft, or the
	// session's return action when there is none. _Force closes the view without waiting for the
	// server's answer.
	public void QuitToMenu(bool _Force, bool _Confirm, string _Title, string _Text, Action _OnLeft = null)
	{
		if (m_Leaving)
			return;

		if (_Confirm)
		{
			UIDialogText.Instantiate(LEAVE_DIALOG_ID, Language.Get(_Title), Language.Get(_Text),
				new UIContentButton[] {
					new UIContentButton() { Text = Language.Get("DIALOG_QUIT_YES"), Type = UIContentButton.ButtonType.Positive, Delegate = () => Leave(_Force, _OnLeft) },
					new UIContentButton() { Text = Language.Get("DIALOG_QUIT_NO") },
				}, true, UIPriority.Dialog, UIDialog.BehaviourType.Nothing, false);
			return;
		}

		Leave(_Force, _OnLeft);
	}

	private void Leave(bool _Force, Action _OnLeft)
	{
		if (m_Leaving || this.IsNULL())
			return;
		m_Leaving = true;

		Action onLeft = _OnLeft ?? (Session != null ? Session.Return : null);
		Action close = () =>
		{
			if (this.IsNotNULL() && MultiviewManager.instance != null && MultiviewManager.instance.GetViewInSlot(Slot) == this)
				MultiviewManager.instance.DetachViewFromSlot(Slot);
			else if (this.IsNotNULL())
				Remove();
			if (onLeft != null)
				onLeft();
		};

		if (Session == null || Session.Table == null || TableManager.instance == null)
		{
			close();
			return;
		}

		if (_Force)
		{
			TableManager.instance.Leave(Session.Table, null);
			close();
		}
		else
		{
			TableManager.instance.Leave(Session.Table, close);
		}
	}

	#endregion
}
