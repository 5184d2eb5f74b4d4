/*
 * Builds a hint panel that shows every poker hand type as a row of sample cards and highlights the
 * row for the hand the table currently reports. The static factory picks the HD or SD subclass,
 * which places each row through CreateCombination. Create then wires the panel to the table's
 * CombinationUpdated event, and DoDestroy unwires it. Rows are kept in a dictionary keyed by hand
 * type, so a table update turns straight into a lookup and a highlight.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public abstract class UICardCombinations : UINode
{

	/// <summary>
	/// Describes one sample hand: its type, five cards, the positions within Cards that make up the
	/// hand, and a localisation key for its name.
	/// </summary>
	public class PokerCombination
	{
		public PokerCombination(CardCombination _Type, List<CardInfo> _Cards, List<int> _ActiveIndecies, string _NameKey)
		{
			Type = _Type;
			Cards = _Cards;
			ActiveIndecies = _ActiveIndecies;
			NameKey = _NameKey;
		}

		public CardCombination Type { get; private set; }
		public List<CardInfo> Cards { get; private set; }
		public List<int> ActiveIndecies { get; private set; }
		public string NameKey { get; private set; }
	}

	/// <summary>
	/// Null when the panel was created without a table; then there is no event subscription and
	/// nothing is ever highlighted.
	/// </summary>
	private PokerBase m_PokerTable;
	/// <summary>
	/// Maps hand type to its row; RoyalFlush and StraightFlush share one row object, so that row
	/// appears under two keys.
	/// </summary>
	private Dictionary<CardCombination, UICardCombination> m_CardCombinations = new Dictionary<CardCombination, UICardCombination>();

	protected UICardCombinations()
	{
	}

	public static UICardCombinations Create(UINode _Group, Rect _Rect, PokerBase _TablePoker)
	{
		UICardCombinations LBox = null;
		if (AppConfig.IS_HD)
		{
			LBox = UITools.CreateObject<UICardCombinationsHD>(_Group, "UICardCombinationsContent");
		}
		else
		{
			LBox = UITools.CreateObject<UICardCombinationsSD>(_Group, "UICardCombinationsContent");
		}

		LBox.Create(_Rect, _TablePoker);
		return LBox;
	}

	public virtual void Create(Rect _Rect, PokerBase _TablePoker)
	{
		// Set before base.Create, presumably so it is in effect while the node is built.
		OptimizeStrategy = UIOptimizeStrategy.Parallel;

		base.Create(_Rect);

		// With no table the panel still builds all rows but stays in its normal, unhighlighted
		// state.
		if (this.IsNotNULL(_TablePoker))
		{
			m_PokerTable = _TablePoker;
			m_PokerTable.CombinationUpdated += PokerTable_CombinationUpdated;
		}

		List<PokerCombination> combinations = GetCardsCombinations();
		for (int i = 0; i < combinations.Count; i++)
		{
			PokerCombination comb = combinations[i];
			// The list index becomes the row position, so the list order sets the top-to-bottom
			// order on screen.
			UICardCombination lBox = CreateCombination(i, comb);
			// Dictionary.Add throws on a repeated key, so each type may appear only once in the
			// sample list.
			m_CardCombinations.Add(comb.Type, lBox);
			//Add Royal Flush from strait flush
			if(comb.Type == CardCombination.StraightFlush)
			{
				// No separate royal flush sample exists; a royal flush reported by the table
				// lights the straight flush row.
				m_CardCombinations.Add(CardCombination.RoyalFlush, lBox);
			}
		}
		
		// Applies the table's current state at once, so a panel opened mid-hand already shows the
		// right highlight without waiting for the next event.
		if(this.IsNotNULL( m_PokerTable))
		{
			CheckCondition(m_PokerTable.HighlightedCardCombination);
		}
	}

	protected abstract UICardCombination CreateCombination(int _Index, PokerCombination _Combination);

	protected override void DoDestroy()
	{
		base.DoDestroy();
		// Unsubscribing stops the table from keeping this destroyed panel alive and from calling
		// into it.
		if (this.IsNotNULL(m_PokerTable))
		{
			m_PokerTable.CombinationUpdated -= PokerTable_CombinationUpdated;
		}
	}

	/// <summary>
	/// Resets each row, dims all of them, then highlights the one requested; the dictionary indexer
	/// throws KeyNotFoundException for a type that has no row. The shared straight flush row is
	/// reset and dimmed twice, once per key.
	/// </summary>
	public void HighlightCombination(CardCombination _Combination)
	{
		RevertToNormalState();
		//UnHighlightAll
		foreach (KeyValuePair<CardCombination, UICardCombination> kvp in m_CardCombinations)
		{
			kvp.Value.Dim();
		}
		m_CardCombinations[_Combination].Highlight();
	}

	public void RevertToNormalState()
	{
		foreach (KeyValuePair<CardCombination, UICardCombination> kvp in m_CardCombinations)
		{
			kvp.Value.RevertToNormalState();
		}
	}

	/// <summary>
	/// None clears all highlights; any other hand is highlighted, except that a high card is shown
	/// only once the game has ended.
	/// </summary>
	private void CheckCondition(CardCombination _Combination)
	{
		if (_Combination == CardCombination.None)
		{
			RevertToNormalState();
		}
		else
		{
			if (m_PokerTable.GameEndedPhase)
			{
				HighlightCombination(_Combination);
			}
			else if (m_PokerTable.HighlightedCardCombination != CardCombination.HighCard)
			{
				HighlightCombination(_Combination);
			}
			else
			{
				RevertToNormalState();
			}
		}
	}

	/// <summary>
	/// Subscribed only when a table exists, so m_PokerTable is non-null here.
	/// </summary>
	private void PokerTable_CombinationUpdated()
	{
		CheckCondition(m_PokerTable.HighlightedCardCombination);
	}

	/// <summary>
	/// Returns nine sample hands from strongest to weakest; in each, ActiveIndecies marks which
	/// cards form the combination, for example four sevens at 0 to 3 with the three at 4 left out
	/// as a kicker.
	/// </summary>
	private List<PokerCombination> GetCardsCombinations()
	{
		List<PokerCombination> list = new List<PokerCombination>();

		list.Add(new PokerCombination( CardCombination.StraightFlush,
			new List<CardInfo>((CardInfo[])(new CardInfo[] {
				new CardInfo(CardSuite.Clubs, CardValue.Nine),
				new CardInfo(CardSuite.Clubs, CardValue.Eight),
				new CardInfo(CardSuite.Clubs, CardValue.Seven),
				new CardInfo(CardSuite.Clubs, CardValue.Six),
				new CardInfo(CardSuite.Clubs, CardValue.Five)})),
			new List<int>((int[])(new int[] { 0, 1, 2, 3, 4 })),
			"POKER_PLAYER_STRAIGHT_FLUSH")
		);

		list.Add(new PokerCombination( CardCombination.FourOfKind,
		new List<CardInfo>((CardInfo[])(new CardInfo[] {
			new CardInfo(CardSuite.Hearts, CardValue.Seven),
			new CardInfo(CardSuite.Diamonds, CardValue.Seven),
			new CardInfo(CardSuite.Clubs, CardValue.Seven),
			new CardInfo(CardSuite.Spades, CardValue.Seven),
			new CardInfo(CardSuite.Hearts, CardValue.Three)})),
			new List<int>((int[])(new int[] { 0, 1, 2, 3 })),
			"POKER_PLAYER_FOUR_OF_KIND")
			);


		list.Add(new PokerCombination( CardCombination.FullHouse,
		new List<CardInfo>((CardInfo[])(new CardInfo[] {
			new CardInfo(CardSuite.Hearts, CardValue.Jack),
			new CardInfo(CardSuite.Diamonds, CardValue.Jack),
			new CardInfo(CardSuite.Clubs, CardValue.Jack),
			new CardInfo(CardSuite.Spades, CardValue.Five),
			new CardInfo(CardSuite.Hearts, CardValue.Five)})),
			new List<int>((int[])(new int[] { 0, 1, 2, 3, 4 })),
			"POKER_PLAYER_FULL_HOUSE")
			);

		list.Add(new PokerCombination( CardCombination.Flush,
		new List<CardInfo>((CardInfo[])(new CardInfo[] {
			new CardInfo(CardSuite.Spades, CardValue.Jack),
			new CardInfo(CardSuite.Spades, CardValue.Ten),
			new CardInfo(CardSuite.Spades, CardValue.Eight),
			new CardInfo(CardSuite.Spades, CardValue.Four),
			new CardInfo(CardSuite.Spades, CardValue.Two)})),
			new List<int>((int[])(new int[] { 0, 1, 2, 3, 4 })),
			"POKER_PLAYER_FLUSH")
			);

		// Five down to Ace, so the ace counts low in this sample straight.
		list.Add(new PokerCombination( CardCombination.Straight,
		new List<CardInfo>((CardInfo[])(new CardInfo[] {
			new CardInfo(CardSuite.Diamonds, CardValue.Five),
			new CardInfo(CardSuite.Clubs, CardValue.Four),
			new CardInfo(CardSuite.Spades, CardValue.Three),
			new CardInfo(CardSuite.Hearts, CardValue.Two),
			new CardInfo(CardSuite.Spades, CardValue.Ace)})),
			new List<int>((int[])(new int[] { 0, 1, 2, 3, 4 })),
			"POKER_PLAYER_STRAIGHT")
			);

		list.Add(new PokerCombination( CardCombination.ThreeOfKind,
		new List<CardInfo>((CardInfo[])(new CardInfo[] {
			new CardInfo(CardSuite.Hearts, CardValue.Eight),
			new CardInfo(CardSuite.Diamonds, CardValue.Eight),
			new CardInfo(CardSuite.Clubs, CardValue.Eight),
			new CardInfo(CardSuite.Spades, CardValue.Five),
			new CardInfo(CardSuite.Clubs, CardValue.Three)})),
			new List<int>((int[])(new int[] { 0, 1, 2})),
			"POKER_PLAYER_THREE_OF_KIND")
			);

		list.Add(new PokerCombination( CardCombination.TwoPairs,
		new List<CardInfo>((CardInfo[])(new CardInfo[] {
			new CardInfo(CardSuite.Hearts, CardValue.Nine),
			new CardInfo(CardSuite.Diamonds, CardValue.Nine),
			new CardInfo(CardSuite.Clubs, CardValue.Eight),
			new CardInfo(CardSuite.Spades, CardValue.Eight),
			new CardInfo(CardSuite.Clubs, CardValue.Three)})),
			new List<int>((int[])(new int[] { 0, 1, 2, 3})),
			"POKER_PLAYER_TWO_PAIRS")
			);

		list.Add(new PokerCombination( CardCombination.Pair,
		new List<CardInfo>((CardInfo[])(new CardInfo[] {
			new CardInfo(CardSuite.Hearts, CardValue.Nine),
			new CardInfo(CardSuite.Diamonds, CardValue.Nine),
			new CardInfo(CardSuite.Clubs, CardValue.Six),
			new CardInfo(CardSuite.Spades, CardValue.Four),
			new CardInfo(CardSuite.Clubs, CardValue.Two)})),
			new List<int>((int[])(new int[] { 0, 1})),
			"POKER_PLAYER_PAIR")
			);


		// Only the first card, the king, is active; the other four cards are just filler.
		list.Add(new PokerCombination( CardCombination.HighCard,
		new List<CardInfo>((CardInfo[])(new CardInfo[] {
			new CardInfo(CardSuite.Hearts, CardValue.King),
			new CardInfo(CardSuite.Diamonds, CardValue.Nine),
			new CardInfo(CardSuite.Clubs, CardValue.Eight),
			new CardInfo(CardSuite.Spades, CardValue.Five),
			new CardInfo(CardSuite.Diamonds, CardValue.Four)})),
			new List<int>((int[])(new int[] { 0})),
			"POKER_PLAYER_HIGH_CARD")
			);

		return list;
	}
}
