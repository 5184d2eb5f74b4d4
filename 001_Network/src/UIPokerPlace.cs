using System.Linq;
using UnityEngine;

/// <summary>
/// One seat of the poker table: the chair with its number and, while the player only watches
/// and nobody sits there, a button that takes the seat (the buy-in dialog, then JOIN for this
/// place). Tournament seats have no button.
/// </summary>
public class UIPokerPlace : UINode
{
	private Table m_Table;
	private bool m_ButtonDisabled;
	private UINode m_Chair;
	private UIButton m_SitButton;
	private bool m_ChairShown;

	public PlacePositionConfig Config { get; set; }

	public static UIPokerPlace Create(UINode _Group, string _ID, Rect _Rect, Table _Table, bool _ButtonDisabled)
	{
		UIPokerPlace place = UITools.CreateObject<UIPokerPlace>(_Group, _ID);
		place.Create(_Rect);
		place.m_Table = _Table;
		place.m_ButtonDisabled = _ButtonDisabled;
		return place;
	}

	/// <summary>
	/// Builds the chair; it stays hidden until ShowChair.
	/// </summary>
	public void CreateChair(int _Number)
	{
		if (m_Chair.IsNotNULL())
			m_Chair.Remove();

		m_Chair = UINode.Create(this, "chair", RectInLCS, false);
		UIImage.Create(m_Chair, "image", RectInLCS, AppConfig.IS_HD ? UIRender.GetStyle("game_chair_hd") : UIRender.GetStyle("game_chair")).IgnoreEvents = true;
		UIText.Create(m_Chair, "number", RectInLCS, _Number.ToString(), UIRender.GetStyle("game_chair_number")).IgnoreEvents = true;
		m_SitButton = UIButton.Create(m_Chair, "sit_button", RectInLCS, Language.Get("GAME_SIT_DOWN"), UIRender.GetStyle("game_chair_button"), SitDown, UIButtonHoverModificator.AppearingEffect);
		m_Chair.gameObject.SetActive(false);
	}

	public void ShowChair()
	{
		m_ChairShown = true;
		UpdateChair();
	}

	public bool Occupied
	{
		get
		{
			return Config != null && m_Table.IsNotNULL() && m_Table.Players.Any(player => player != null && !player.Leave && player.PlaceIndex == Config.PlaceIndex);
		}
	}

	private bool CanSit
	{
		get
		{
			return !m_ButtonDisabled && m_Table.IsNotNULL() && m_Table.Session != null && m_Table.Session.Spectate && !m_Table.Session.Tournament;
		}
	}

	// The chair shows while the seat is free; its button only while the player watches.
	private void Update()
	{
		UpdateChair();
	}

	private void UpdateChair()
	{
		if (m_Chair.IsNULL())
			return;
		bool show = m_ChairShown && !Occupied;
		if (m_Chair.IsActiveSelf != show)
			m_Chair.gameObject.SetActive(show);
		if (m_SitButton.IsNotNULL() && m_SitButton.IsActiveSelf != CanSit)
			m_SitButton.gameObject.SetActive(CanSit);
	}

	private void SitDown()
	{
		if (!CanSit || Occupied || Config == null)
			return;

		Session session = m_Table.Session;
		int place = Config.PlaceIndex;
		UIDialogChipsBuyInGame.Instantiate(session.Table, Account.instance.DialogHolder, _Amount =>
		{
			GameClient.instance.Send(new Network.Packets.JoinPokerTable(session.Table.ID, place, _Amount,
				_Place =>
				{
					session.Spectate = false;
					session.Table.YourBuyIn = _Amount;
				},
				_Error => UIDialogText.Instantiate(UIDialogModal.DEFAULT_ID, Language.Get("GENERAL_INFO"), _Error)));
		}, null);
	}
}
