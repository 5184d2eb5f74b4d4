using UnityEngine;

/// <summary>
/// Hand rankings hint of the SD layout: the rows one under another with fixed-size cards, rows
/// striped by their position.
/// </summary>
public class UICardCombinationsSD : UICardCombinations
{
	private const float ROW_SPACING = 4f;

	protected override UICardCombination CreateCombination(int _Index, PokerCombination _Combination)
	{
		float height = UICardCombinationSD.CARD_HEIGHT;
		return UICardCombinationSD.Create(this, new Rect(RectInLCS.x, RectInLCS.y + _Index * (height + ROW_SPACING), RectInLCS.width, height), _Combination, _Index % 2 == 0);
	}
}
