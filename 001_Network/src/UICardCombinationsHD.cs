/*
 * HD panel that adds a localised title strip across the top and stacks fixed-height card rows
 * beneath it.
 */
using UnityEngine;

public class UICardCombinationsHD : UICardCombinations
{
	private const float TITLE_HEIGHT = 28;
	public override void Create( Rect _Rect, PokerBase _TablePoker )
	{
		base.Create( _Rect, _TablePoker );

		UIText.Create(this, "title", new Rect(RectInLCS.xMin, RectInLCS.yMin, RectInLCS.width, TITLE_HEIGHT),
			Language.Get("COMBINATIONS_HINT_TITLE"), UIRender.GetStyle("card_combination_title_hd"));        
	}

	protected override UICardCombination CreateCombination(int _Index, PokerCombination _Combination)
	{
		// Rows are 42 high on a 50 step below the 28-unit title, so row 2 starts at y 128, leaving
		// 8 units between rows.
		return UICardCombinationHD.Create(this, new Rect(1, TITLE_HEIGHT + _Index*50, RectInLCS.width, 42), _Combination, false);
	}

}
