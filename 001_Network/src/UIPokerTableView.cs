/*
 * Lays out one lobby table and fills it from the table it shows. Create places a tap area, the
 * table image, a seats node, two info texts and the play and watch buttons on Origin's rect, each
 * rect passed through ScaleRect. Setting TableInfo renames the node and rebuilds the texts and
 * seat avatars. The static Create runs the layout before it assigns the table, so the content is
 * built at once. Play and watch hand the table to TableManager with Controller.Return.
 */
using UnityEngine;

/// <summary>
/// One poker table in the lobby row: the table with its seated players, the blinds, speed and
/// seat count, and the play and watch buttons that only the centred table enables. A tap on
/// another table centres it, a double tap on the centred one opens it to watch.
/// </summary>
class UIPokerTableView : UIBaseTableView
{
	/// <summary>
	/// Side of a seat's square in unscaled points; ScaleRect is applied after the seat is centred.
	/// </summary>
	private const float SEAT_SIZE = 64f;

	private TableInfo m_TableInfo;
	private UINode m_Seats;
	private UIText m_Blinds;
	private UIText m_Players;
	private UIButton m_PlayButton;
	private UIButton m_ViewButton;

	public static UIBaseTableView Create(UINode _Group, string _ID, Rect _Rect, float _Scale, UILobbyController.UISettings _Settings, UIDraggable _List, UILobbyController _Controller, TableInfo _Table)
	{
		UIPokerTableView view = UITools.CreateObject<UIPokerTableView>(_Group, _ID);
		view.Create(_Rect, _Scale, _Settings, _List, _Controller);
		view.TableInfo = _Table;
		return view;
	}

	public override TableInfo TableInfo
	{
		get { return m_TableInfo; }
		set
		{
			m_TableInfo = value;
			// Views are reused for other tables, so the node id follows the table shown.
			if (value != null && value.ID != 0)
				gameObject.name = "table_" + value.ID;
			// Returns early while the seats node does not exist yet, so a table set before Create
			// is only shown once it is set again.
			UpdateContent();
		}
	}

	protected override void Create(Rect _Rect, float _Scale, UILobbyController.UISettings _Settings, UIDraggable _List, UILobbyController _Controller)
	{
		base.Create(_Rect, _Scale, _Settings, _List, _Controller);

		Rect rect = Origin.RectInLCS;
		// The image, seats and texts below ignore events, so touches on them fall through to this
		// full-size tap area.
		UIButton.Create(Origin, "tap_area", rect, string.Empty, UIStyle.none, TapToTable);
		// With a 400×300 rect the image spans x 50–350 and y 60–190, leaving 110 points below it
		// for the buttons, whose tops sit 70 above the bottom.
		UIImage.Create(Origin, "table_image", ScaleRect(new Rect(rect.x + 50f, rect.y + 60f, rect.width - 100f, rect.height - 170f)),
			AppConfig.IS_HD ? UIRender.GetStyle("lobby_table_hd") : UIRender.GetStyle("lobby_table")).IgnoreEvents = true;

		m_Seats = UINode.Create(Origin, "seats", rect, false);
		m_Seats.IgnoreEvents = true;

		UIStyle infoStyle = UIRender.GetStyle("lobby_table_info");
		m_Blinds = UIText.Create(Origin, "blinds", ScaleRect(new Rect(rect.x, rect.center.y - 50f, rect.width, 40f)), string.Empty, infoStyle);
		m_Players = UIText.Create(Origin, "players", ScaleRect(new Rect(rect.x, rect.center.y - 10f, rect.width, 40f)), string.Empty, infoStyle);
		m_Blinds.IgnoreEvents = true;
		m_Players.IgnoreEvents = true;

		float buttonWidth = 180f;
		float buttonY = rect.yMax - 70f;
		m_PlayButton = UIButton.Create(Origin, "play_button", ScaleRect(new Rect(rect.center.x - buttonWidth - 10f, buttonY, buttonWidth, 56f)), Language.Get("NOTIFICATION_MESSAGE_PLAY"),
			UIRender.GetStyle("lobby_table_play_button"), DoPlay, UIButtonHoverModificator.AppearingEffect);
		m_ViewButton = UIButton.Create(Origin, "view_button", ScaleRect(new Rect(rect.center.x + 10f, buttonY, buttonWidth, 56f)), Language.Get("LOBBY_WATCH"),
			UIRender.GetStyle("lobby_table_view_button"), DoView, UIButtonHoverModificator.AppearingEffect);
		// The buttons start visible or hidden to match Enabled; EnableCtrls applies it again
		// whenever the state changes.
		UpdateButtons();
	}

	public override void EnableCtrls(bool _Enable, float _Phase = MIN_PHASE_VALUE)
	{
		base.EnableCtrls(_Enable, _Phase);
		UpdateButtons();
	}

	protected override void DoPlay()
	{
		if (m_TableInfo != null && TableManager.instance.IsNotNULL())
			TableManager.instance.Play(m_TableInfo, Controller.Return);
	}

	protected override void DoView()
	{
		if (m_TableInfo != null && TableManager.instance.IsNotNULL())
			TableManager.instance.Observe(m_TableInfo, Controller.Return);
	}

	private void UpdateButtons()
	{
		// The checks cover calls made before Create has built the buttons.
		if (m_PlayButton.IsNotNULL())
			m_PlayButton.gameObject.SetActive(Enabled);
		if (m_ViewButton.IsNotNULL())
			m_ViewButton.gameObject.SetActive(Enabled);
	}

	private void UpdateContent()
	{
		if (m_Seats.IsNULL() || m_TableInfo == null)
			return;

		PokerTableInfo poker = m_TableInfo as PokerTableInfo;
		string blinds = m_TableInfo.BlindsToString();
		if (poker != null)
			blinds = Utility.StringFormat(Language.Get("NOTIFICATION_MESSAGE_INVITE_PLAYER_TABLE_BLINDS_SPEED"), blinds, poker.SpeedToString());
		else
			blinds = Utility.StringFormat(Language.Get("NOTIFICATION_MESSAGE_INVITE_PLAYER_TABLE_BLINDS"), blinds);
		m_Blinds.Text = blinds;
		// A null player list counts as zero players.
		int players = m_TableInfo.Players != null ? m_TableInfo.Players.Length : 0;
		m_Players.Text = Utility.StringFormat(Language.Get("NOTIFICATION_MESSAGE_INVITE_PLAYER_PLAYERS_COUNT"), players, m_TableInfo.Places);

		// The seated players sit on an ellipse round the table, one slot per place.
		m_Seats.RemoveAllNodes();
		// Spacing by the larger of places and players keeps seats apart when more players than
		// places are listed. Max(1, …) below guards against dividing by zero.
		int places = Mathf.Max(m_TableInfo.Places, players);
		Rect rect = Origin.RectInLCS;
		for (int i = 0; i < players; i++)
		{
			// Seat 0 starts at π/2, below the centre, since y grows downward; later seats go
			// clockwise. For a 400×300 rect and 6 places: radii 140 and 60, centre (200, 120),
			// seat 0 at (200, 180), seat 1 at 150° near (79, 150).
			float angle = Mathf.PI * 0.5f + 2f * Mathf.PI * i / Mathf.Max(1, places);
			Vector2 center = new Vector2(rect.center.x + Mathf.Cos(angle) * (rect.width * 0.5f - 60f), rect.center.y - 30f + Mathf.Sin(angle) * (rect.height * 0.5f - 90f));
			Rect seat = ScaleRect(new Rect(center.x - SEAT_SIZE * 0.5f, center.y - SEAT_SIZE * 0.5f, SEAT_SIZE, SEAT_SIZE));
			UIPlayerAvatar.Create(m_Seats, "seat_" + i, seat, m_TableInfo.Players[i]);
			// The frame shares the avatar's rect and, created after it, is drawn over it.
			UIImage.Create(m_Seats, "seat_frame_" + i, seat, AvatarStyle);
		}
	}
}
