/*
 * High-definition card row whose card size follows its own rectangle: each card is as tall as the
 * row and three quarters as wide.
 */
using UnityEngine;

public class UICardCombinationHD : UICardCombination
{
	protected override float CardHeight
	{
		get
		{
			return RectInLCS.height;
		}
	}

	protected override float CardWidth
	{
		 get {
			return RectInLCS.height * 0.75f;
		 }
	}

	protected override float CardsWidth
	{
		get
		{
			// With a 42-unit-high row, each card is 31.5 wide, so five cards plus 3 give 160.5.
			return 5 * CardWidth + 3;
		}
	}

	public static UICardCombinationHD Create(UINode _Group, Rect _Rect, UICardCombinations.PokerCombination _Combination, bool _EvenInList)
	{
		UICardCombinationHD LBox = UITools.CreateObject<UICardCombinationHD>(_Group, "UICardCombination");
		LBox.Create(_Rect, _Combination, _EvenInList);
		return LBox;
	}
}
