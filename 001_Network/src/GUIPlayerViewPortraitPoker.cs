/*
 * Create builds the base portrait first and then CreatePokerParts, which hangs every poker part
 * under m_PokerNode; HideContent and ShowContent switch that node together with the base content.
 * UpdatePokerParts pulls the stake, dealer flag, action text and turn-timer width from the
 * PlayerPoker once at creation and then every frame. Callers such as GUIPlayersAnimatorPoker push
 * cards, stake flights, dimming, timer starts and money changes through the public methods. The
 * turn timer keeps its state in fields, and the chip flight and money label run as coroutines on
 * this view.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A seated poker player: the portrait seat view plus the poker parts round it, kept in their own
/// node so rebuilding the portrait leaves them: the pocket cards (faces for the own seat, backs
/// for the others), the cards shown above the avatar at showdown, the stake with its chip, the
/// dealer button, the last action, the turn timer and the money change that floats up.
/// </summary>
public class GUIPlayerViewPortraitPoker : GUIPlayerViewPortrait
{
	/// <summary>
	/// Card size in layout units; the shown-cards node is two cards wide.
	/// </summary>
	private const float CARD_WIDTH = 44f;
	private const float CARD_HEIGHT = 60f;
	/// <summary>
	/// Durations in seconds of the money label's rise and fade and of a stake chip's flight to the
	/// pot.
	/// </summary>
	private const float MONEY_CHANGED_TIME = 1.5f;
	private const float BET_FLIGHT_TIME = 0.3f;

	private PlacePositionConfig m_Config;
	private UINode m_PokerNode;
	private UINode m_PocketCards;
	private UINode m_ShownCards;
	private UILabel m_Stake;
	private UIImage m_StakeChip;
	private UIImage m_Dealer;
	private UIText m_State;
	private UIImage m_Timer;
	/// <summary>
	/// Turn timer state: start from Time.time, length in seconds, and whether UpdatePokerParts
	/// shrinks the bar.
	/// </summary>
	private float m_TimerStart;
	private float m_TimerLength;
	private bool m_TimerRunning;

	public static float PokerPlaceWidth { get { return DEFAULT_WIDTH; } }
	public static float PokerPlaceHeight { get { return DEFAULT_HEIGHT; } }

	public override Table Table { get; protected set; }

	protected override float GiftViewOffs { get { return ViewRect.y + 29f; } }

	protected override bool HasConfirmView { get { return false; } }

	/// <summary>
	/// Null when the seat's player is not a PlayerPoker; UpdatePokerParts then changes nothing.
	/// </summary>
	private PlayerPoker PokerPlayer { get { return Player as PlayerPoker; } }

	public static GUIPlayerViewPortraitPoker Create(UINode _Group, string _ID, Rect _Rect, PokerEventBased _Poker, PlayerPoker _Player, PlacePositionConfig _Config)
	{
		GUIPlayerViewPortraitPoker view = UITools.CreateObject<GUIPlayerViewPortraitPoker>(_Group, _ID);
		view.m_Config = _Config;
		view.Create(_Rect, _Poker, _Player, true, _Config.Orientation, _Poker.EnableGiftButtons);
		view.CreatePokerParts();
		return view;
	}

	private void CreatePokerParts()
	{
		m_PokerNode = UINode.Create(this, "poker", RectInLCS, false);

		PlayerPositionConfig positions = m_Config.PositionConfig;
		m_PocketCards = UINode.Create(m_PokerNode, "pocket_cards", positions.CardsRect, false);
		m_PocketCards.IgnoreEvents = true;
		// Two card widths centred over the view, one card height above its top.
		m_ShownCards = UINode.Create(m_PokerNode, "shown_cards", new Rect(RectInLCS.center.x - CARD_WIDTH, RectInLCS.yMin - CARD_HEIGHT, 2f * CARD_WIDTH, CARD_HEIGHT), false);
		m_ShownCards.IgnoreEvents = true;

		m_StakeChip = UIImage.Create(m_PokerNode, "stake_chip", positions.ChipRect, UIRender.GetStyle("chip_1"));
		m_Stake = UILabel.Create(m_PokerNode, "stake", positions.StakeRect, string.Empty, AppConfig.IS_HD ? UIRender.GetStyle("stake_back_hd") : UIRender.GetStyle("stake_back"));
		Rect stake = positions.StakeRect;
		// A 25×25 dealer button centred under the stake label, 4 units below it.
		m_Dealer = UIImage.Create(m_PokerNode, "dealer", new Rect(stake.center.x - 12.5f, stake.yMax + 4f, 25f, 25f), UIRender.GetStyle("game_dealer_button"));
		m_State = UIText.Create(m_PokerNode, "state", new Rect(RectInLCS.x, RectInLCS.yMax, RectInLCS.width, 24f), string.Empty, UIRender.GetStyle("game_player_state"));
		// A 6-unit-high bar along the view's bottom edge, hidden until StartTimeout.
		m_Timer = UIImage.Create(m_PokerNode, "timer", new Rect(RectInLCS.x, RectInLCS.yMax - 6f, RectInLCS.width, 6f), UIRender.GetStyle("game_player_timer"));

		m_StakeChip.IgnoreEvents = true;
		m_Stake.IgnoreEvents = true;
		m_Dealer.IgnoreEvents = true;
		m_State.IgnoreEvents = true;
		m_Timer.IgnoreEvents = true;
		m_Timer.gameObject.SetActive(false);
		// Fills the parts at once instead of waiting for the next Update.
		UpdatePokerParts();
	}

	protected override void Update()
	{
		base.Update();
		UpdatePokerParts();
	}

	// Stake, dealer and action follow the seat's player every frame.
	private void UpdatePokerParts()
	{
		// m_PokerNode is null until CreatePokerParts has run.
		if (m_PokerNode.IsNULL() || PokerPlayer == null)
			return;

		double stake = PokerPlayer.Stake;
		string stakeText = stake > 0 ? Utility.ToDisplayCurrencyString(stake, true) : string.Empty;
		if (m_Stake.Text != stakeText)
			m_Stake.Text = stakeText;
		m_Stake.gameObject.SetActive(stake > 0);
		m_StakeChip.gameObject.SetActive(stake > 0);
		m_Dealer.gameObject.SetActive(PokerPlayer.IsDealer);

		// State holds a language key; an empty or null state shows no text.
		string state = string.IsNullOrEmpty(PokerPlayer.State) ? string.Empty : Language.Get(PokerPlayer.State);
		if (m_State.Text != state)
			m_State.Text = state;

		if (m_TimerRunning)
		{
			// The bar shows the fraction of time left: with a 15-second timer and 6 seconds gone,
			// 1 − 6/15 = 0.6 of the width. A non-positive length gives 0 and ends the timer at
			// once.
			float left = m_TimerLength > 0f ? Mathf.Clamp01(1f - (Time.time - m_TimerStart) / m_TimerLength) : 0f;
			m_Timer.Rect = new Rect(RectInLCS.x, RectInLCS.yMax - 6f, RectInLCS.width * left, 6f);
			if (left <= 0f)
				EndTimeout();
		}
	}

	public override void HideContent()
	{
		base.HideContent();
		if (m_PokerNode.IsNotNULL())
			m_PokerNode.gameObject.SetActive(false);
	}

	public override void ShowContent()
	{
		base.ShowContent();
		if (m_PokerNode.IsNotNULL())
			m_PokerNode.gameObject.SetActive(true);
	}

	#region Cards

	/// <summary>
	/// The own seat's pocket cards, face up.
	/// </summary>
	public void DealPlayerCards(CardInfo[] _Cards)
	{
		CreateCards(m_PocketCards, _Cards);
	}

	/// <summary>
	/// Another seat's pocket cards: two backs.
	/// </summary>
	public void DealPocketCards(bool _Animated)
	{
		// Two null CardInfo entries are passed, which become the other seat's card backs.
		CreateCards(m_PocketCards, new CardInfo[2]);
	}

	public void DeletePlayerCards()
	{
		if (m_PocketCards.IsNotNULL())
			m_PocketCards.RemoveAllNodes();
	}

	public void ShowCardsAboveAvatar(CardInfo[] _Cards)
	{
		CreateCards(m_ShownCards, _Cards);
	}

	public void HideCardsAboveAvatar()
	{
		if (m_ShownCards.IsNotNULL())
			m_ShownCards.RemoveAllNodes();
	}

	public void HighlightPlayerCards(CardCombination _Combination, List<CardInfo> _Cards, bool _Dim)
	{
		foreach (UIPokerCard card in AllCards())
		{
			// A card is in the hand when it has a face and equals an entry of _Cards. With _Dim
			// set, every other card is dimmed, face-down backs included.
			bool inHand = card.Card != null && _Cards != null && _Cards.Exists(item => item != null && item.Equals(card.Card));
			card.Highlighted = inHand;
			card.Dimmed = _Dim && !inHand;
		}
	}

	public void ResetPlayerCardsHighlight()
	{
		foreach (UIPokerCard card in AllCards())
			card.ResetHighlight();
	}

	private List<UIPokerCard> AllCards()
	{
		List<UIPokerCard> cards = CardsIn(m_PocketCards);
		cards.AddRange(CardsIn(m_ShownCards));
		return cards;
	}

	private static List<UIPokerCard> CardsIn(UINode _Node)
	{
		List<UIPokerCard> cards = new List<UIPokerCard>();
		if (_Node.IsNULL())
			return cards;
		foreach (UINode child in _Node.GetChilds())
		{
			UIPokerCard card = child as UIPokerCard;
			// Cards already marked as destroying are left out.
			if (card.IsNotNULL() && !card.Destroying)
				cards.Add(card);
		}
		return cards;
	}

	private void CreateCards(UINode _Node, CardInfo[] _Cards)
	{
		if (_Node.IsNULL())
			return;
		// Old cards are removed first, so a null array just clears the node.
		_Node.RemoveAllNodes();
		if (_Cards == null)
			return;

		// The cards overlap a little, centred in the node.
		float step = CARD_WIDTH * 0.8f;
		// Each card starts 0.8 card widths after the previous one: two cards span 44 + 35.2 =
		// 79.2, centred on the node.
		float width = CARD_WIDTH + step * (_Cards.Length - 1);
		float x = _Node.RectInLCS.center.x - width * 0.5f;
		float y = _Node.RectInLCS.center.y - CARD_HEIGHT * 0.5f;
		for (int i = 0; i < _Cards.Length; i++)
			UIPokerCard.Create(_Node, "card_" + i, new Rect(x + i * step, y, CARD_WIDTH, CARD_HEIGHT), _Cards[i]);
	}

	#endregion

	#region Dim, stake, timer, money

	public void ShowDim()
	{
		Alpha = 0.5f;
	}

	public void HideDim()
	{
		Alpha = 1f;
	}

	/// <summary>
	/// The round's stake flies to the pot (a rect in world space) and the seat's stake is cleared.
	/// </summary>
	public void FinishBetRound(Rect _Target)
	{
		// Without a stake or a chip nothing flies, but the stake is still reset to 0.
		if (PokerPlayer == null || PokerPlayer.Stake <= 0 || m_StakeChip.IsNULL())
		{
			if (PokerPlayer != null)
				PokerPlayer.Stake = 0;
			return;
		}

		// A copy of the chip flies; the seat's own chip hides once UpdatePokerParts sees the stake
		// at 0.
		UIImage chip = UIImage.Create(m_PokerNode, "stake_flight", m_StakeChip.Rect, m_StakeChip.Style);
		chip.IgnoreEvents = true;
		PokerPlayer.Stake = 0;
		StartCoroutine(FlyCoroutine(chip, _Target.center));
	}

	private IEnumerator FlyCoroutine(UINode _Node, Vector2 _TargetWCS)
	{
		Vector3 from = _Node.transform.position;
		// Half the node's size is subtracted from the target centre, and the chip keeps its depth.
		Vector3 to = new Vector3(_TargetWCS.x - _Node.RectInLCS.width * 0.5f, _TargetWCS.y - _Node.RectInLCS.height * 0.5f, from.z);
		float time = 0f;
		// The flight stops early if the chip is removed elsewhere; time advances after each
		// frame's yield.
		while (time < BET_FLIGHT_TIME && _Node.IsNotNULL())
		{
			_Node.transform.position = Vector3.Lerp(from, to, time / BET_FLIGHT_TIME);
			yield return null;
			time += Time.deltaTime;
		}
		if (_Node.IsNotNULL())
			_Node.Remove();
	}

	public void StartTimeout(float _Time)
	{
		// Calling this again restarts the bar from full width.
		m_TimerStart = Time.time;
		m_TimerLength = _Time;
		m_TimerRunning = true;
		if (m_Timer.IsNotNULL())
			m_Timer.gameObject.SetActive(true);
	}

	public void EndTimeout()
	{
		m_TimerRunning = false;
		if (m_Timer.IsNotNULL())
			m_Timer.gameObject.SetActive(false);
	}

	/// <summary>
	/// A "+$100" or "-$50" that rises from the money line and fades away.
	/// </summary>
	public void ShowMoneyChanged(double _Delta)
	{
		if (_Delta == 0 || m_PokerNode.IsNULL())
			return;

		// The sign and the won or lost style are chosen from _Delta.
		string text = (_Delta > 0 ? "+" : "-") + Utility.ToDisplayCurrencyString(_Delta, true);
		UIText label = UIText.Create(m_PokerNode, "money_changed", new Rect(RectInLCS.x, MoneyRect.y, RectInLCS.width, 24f), text,
			UIRender.GetStyle(_Delta > 0 ? "game_money_won" : "game_money_lost"));
		label.IgnoreEvents = true;
		StartCoroutine(MoneyChangedCoroutine(label));
	}

	private IEnumerator MoneyChangedCoroutine(UIText _Label)
	{
		float time = 0f;
		Vector2 start = _Label.Offset;
		while (time < MONEY_CHANGED_TIME && _Label.IsNotNULL())
		{
			float phase = time / MONEY_CHANGED_TIME;
			// The label rises 30 units over 1.5 seconds while its alpha falls from 1 to 0; at 0.75
			// seconds it is 15 units up at half alpha.
			_Label.Offset = start + new Vector2(0f, -30f * phase);
			_Label.Alpha = 1f - phase;
			yield return null;
			time += Time.deltaTime;
		}
		if (_Label.IsNotNULL())
			_Label.Remove();
	}

	#endregion
}
