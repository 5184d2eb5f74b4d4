using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The community cards in the middle of the poker table: up to five cards in a row from the given
/// offset; new cards are added to the ones already shown, so flop, turn and river each only add.
/// </summary>
public class UIBoardCards : UINode
{
	public const float CARD_WIDTH = 80f;
	public const float CARD_HEIGHT = 108f;
	public const float CARD_SPACING = 6f;

	private PokerEventBased m_Poker;
	private readonly List<UIPokerCard> m_Cards = new List<UIPokerCard>();

	public static UIBoardCards Create(UINode _Group, PokerEventBased _Poker, Vector2 _Offset)
	{
		UIBoardCards board = UITools.CreateObject<UIBoardCards>(_Group, "BoardCardsView");
		board.m_Poker = _Poker;
		board.Create(new Rect(_Offset.x, _Offset.y, 5 * CARD_WIDTH + 4 * CARD_SPACING, CARD_HEIGHT));
		board.IgnoreEvents = true;
		return board;
	}

	/// <summary>
	/// Shows the board as given: cards already on the table stay, missing ones are dealt. Null or
	/// an empty array leaves the board as it is.
	/// </summary>
	public void CreateCards(CardInfo[] _Cards)
	{
		if (_Cards == null)
			return;

		for (int i = 0; i < _Cards.Length && i < 5; i++)
		{
			if (i < m_Cards.Count)
			{
				if (m_Cards[i].IsNotNULL() && m_Cards[i].Card != null && m_Cards[i].Card.Equals(_Cards[i]))
					continue;
				if (m_Cards[i].IsNotNULL())
					m_Cards[i].Remove();
				m_Cards[i] = CreateCard(i, _Cards[i]);
			}
			else
			{
				m_Cards.Add(CreateCard(i, _Cards[i]));
			}
		}

		if (_Cards.Length > 0 && m_Poker.IsNotNULL() && m_Poker.SoundStore != null)
			m_Poker.SoundStore.PlaySfx("DealCards");
	}

	public void DeleteAllCards(bool _Animated)
	{
		foreach (UIPokerCard card in m_Cards)
		{
			if (card.IsNotNULL())
				card.Remove();
		}
		m_Cards.Clear();
	}

	/// <summary>
	/// Lifts the board cards that make the hand; with _Dim the others are dimmed.
	/// </summary>
	public void HighlightCards(CardCombination _Combination, List<CardInfo> _Cards, bool _Dim)
	{
		foreach (UIPokerCard card in m_Cards)
		{
			if (card.IsNULL())
				continue;
			bool inHand = _Cards != null && _Cards.Exists(item => item != null && item.Equals(card.Card));
			card.Highlighted = inHand;
			card.Dimmed = _Dim && !inHand;
		}
	}

	public void ResetCardsHighlight()
	{
		foreach (UIPokerCard card in m_Cards)
		{
			if (card.IsNotNULL())
				card.ResetHighlight();
		}
	}

	private UIPokerCard CreateCard(int _Index, CardInfo _Card)
	{
		return UIPokerCard.Create(this, "card_" + _Index, new Rect(_Index * (CARD_WIDTH + CARD_SPACING), 0f, CARD_WIDTH, CARD_HEIGHT), _Card);
	}
}
