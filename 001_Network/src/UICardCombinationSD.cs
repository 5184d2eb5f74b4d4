/*
 * Standard-definition card row with a fixed 45 by 60 card size that ignores the row rectangle,
 * plus a factory that builds and initialises it under a given parent node.
 */
using UnityEngine;

public class UICardCombinationSD : UICardCombination
{
	public const float CARD_HEIGHT = 60;
	public const float CARD_WIDTH = 45;

	protected override float CardHeight
	{
		get
		{
			return CARD_HEIGHT;
		}
	}

	protected override float CardWidth
	{
		 get {
			return CARD_WIDTH;
		 }
	}

	protected override float CardsWidth
	{
		get
		{
			// Five 45-wide cards plus 3 give a fixed 228, whatever the row size.
			return 5 * CardWidth + 3;
		}
	}

	public static UICardCombinationSD Create(UINode _Group, Rect _Rect, UICardCombinations.PokerCombination _Combination, bool _EvenInList)
	{
		UICardCombinationSD LBox = UITools.CreateObject<UICardCombinationSD>(_Group, "UICardCombination");
		LBox.Create(_Rect, _Combination, _EvenInList);
		return LBox;
	}
}
