using UnityEngine;

/// <summary>
/// One playing card on the table: the face shows the card as players write it ("10♥"), a card
/// with no value shows its back. A highlighted card is lifted, a dimmed one is half transparent.
/// </summary>
public class UIPokerCard : UILabel
{
	private const float LIFT = 10f;

	private bool m_Highlighted;

	public CardInfo Card { get; private set; }

	public static UIPokerCard Create(UINode _Group, string _ID, Rect _Rect, CardInfo _Card)
	{
		UIPokerCard card = UITools.CreateObject<UIPokerCard>(_Group, _ID);
		card.Card = _Card;
		card.Create(_Rect, _Card != null ? Utility.GetPokerCardLocalizedName(_Card) : string.Empty, UIStyleStateType.Normal, CardStyle(_Card));
		return card;
	}

	private static UIStyle CardStyle(CardInfo _Card)
	{
		if (_Card == null)
			return AppConfig.IS_HD ? UIRender.GetStyle("poker_card_back_hd") : UIRender.GetStyle("poker_card_back");
		return AppConfig.IS_HD ? UIRender.GetStyle("poker_card_hd") : UIRender.GetStyle("poker_card");
	}

	public bool Highlighted
	{
		get { return m_Highlighted; }
		set
		{
			if (m_Highlighted == value)
				return;
			m_Highlighted = value;
			Offset += new Vector2(0f, value ? -LIFT : LIFT);
		}
	}

	public bool Dimmed
	{
		get { return Alpha < 1f; }
		set { Alpha = value ? 0.5f : 1f; }
	}

	public void ResetHighlight()
	{
		Highlighted = false;
		Dimmed = false;
	}
}
