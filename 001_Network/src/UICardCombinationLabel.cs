using UnityEngine;

/// <summary>
/// The caption under the board naming the hand being shown (e.g. "Full House"); hidden otherwise.
/// </summary>
public class UICardCombinationLabel : UILabel
{
	public static UICardCombinationLabel Create(UINode _Group, string _ID, Rect _Rect)
	{
		UICardCombinationLabel label = UITools.CreateObject<UICardCombinationLabel>(_Group, _ID);
		label.Create(_Rect, string.Empty, UIStyleStateType.Normal, UIRender.GetStyle("game_card_combination"));
		label.gameObject.SetActive(false);
		return label;
	}

	public CardCombination Combination { get; private set; }

	public void Show(CardCombination _Combination)
	{
		Combination = _Combination;
		Text = Utility.GetCardCombinationLocalizedName(_Combination);
		gameObject.SetActive(_Combination != CardCombination.None);
	}

	public void Hide()
	{
		Combination = CardCombination.None;
		gameObject.SetActive(false);
	}
}
