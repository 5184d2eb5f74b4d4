using UnityEngine;

/// <summary>
/// One row of the hand rankings hint: the ranking's name and its five sample cards, the cards that
/// make the ranking lifted. A row can be highlighted (the hand on the table) or dimmed (the others).
/// </summary>
public abstract class UICardCombination : UINode
{
	private UIImage m_Background;
	private UIText m_Name;
	private UIPokerCard[] m_Cards;
	private bool m_EvenInList;

	protected abstract float CardHeight { get; }
	protected abstract float CardWidth { get; }
	protected abstract float CardsWidth { get; }

	public UICardCombinations.PokerCombination Combination { get; private set; }

	protected void Create(Rect _Rect, UICardCombinations.PokerCombination _Combination, bool _EvenInList)
	{
		base.Create(_Rect);

		Combination = _Combination;
		m_EvenInList = _EvenInList;

		m_Background = UIImage.Create(this, "background", RectInLCS, BackgroundStyle(false));
		m_Name = UIText.Create(this, "name", new Rect(RectInLCS.x + 8f, RectInLCS.y, RectInLCS.width - CardsWidth - 16f, RectInLCS.height),
			Language.Get(_Combination.NameKey), AppConfig.IS_HD ? UIRender.GetStyle("card_combination_name_hd") : UIRender.GetStyle("card_combination_name"));

		// The cards sit at the right end, spaced evenly over CardsWidth.
		int count = _Combination.Cards.Count;
		m_Cards = new UIPokerCard[count];
		float step = count > 1 ? (CardsWidth - CardWidth) / (count - 1) : 0f;
		float x = RectInLCS.xMax - CardsWidth;
		float y = RectInLCS.y + (RectInLCS.height - CardHeight) * 0.5f;
		for (int i = 0; i < count; i++)
		{
			m_Cards[i] = UIPokerCard.Create(this, "card_" + i, new Rect(x + i * step, y, CardWidth, CardHeight), _Combination.Cards[i]);
		}
		IgnoreEvents = true;
		RevertToNormalState();
	}

	public void Highlight()
	{
		Alpha = 1f;
		m_Background.Style = BackgroundStyle(true);
		MarkActiveCards(true);
	}

	public void Dim()
	{
		Alpha = 0.4f;
		m_Background.Style = BackgroundStyle(false);
		MarkActiveCards(false);
	}

	public void RevertToNormalState()
	{
		Alpha = 1f;
		m_Background.Style = BackgroundStyle(false);
		MarkActiveCards(true);
	}

	private void MarkActiveCards(bool _Mark)
	{
		for (int i = 0; i < m_Cards.Length; i++)
		{
			if (m_Cards[i].IsNotNULL())
				m_Cards[i].Highlighted = _Mark && Combination.ActiveIndecies.Contains(i);
		}
	}

	private UIStyle BackgroundStyle(bool _Highlighted)
	{
		string name = _Highlighted ? "card_combination_highlight" : m_EvenInList ? "card_combination_even" : "card_combination_odd";
		return UIRender.GetStyle(AppConfig.IS_HD ? name + "_hd" : name);
	}
}
