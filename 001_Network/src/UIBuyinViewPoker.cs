using UnityEngine;

/// <summary>
/// Wheel entry for one poker desk category: its blinds as the label, red while the balance does
/// not cover the category's minimum buy-in.
/// </summary>
public class UIBuyinViewPoker : UIBuyinView
{
	private int m_CategoryID;

	public static UIBuyinViewPoker Create(UINode _Group, Rect _Rect, UIBuyInWheel _Wheel, int _CategoryID)
	{
		UIBuyinViewPoker view = UITools.CreateObject<UIBuyinViewPoker>(_Group, string.Format("buyin_view_{0}", _CategoryID));
		// The ID is needed by the base Create, which names the children after it.
		view.m_CategoryID = _CategoryID;
		view.Create(_Rect, _Wheel);
		return view;
	}

	private DeskType DeskType
	{
		get
		{
			DeskType[] types = Account.instance.PokerDeskTypes;
			return m_CategoryID >= 0 && m_CategoryID < types.Length ? types[m_CategoryID] : null;
		}
	}

	public override string CategoryName
	{
		get { return DeskType != null ? DeskType.BetsString() : string.Empty; }
	}

	public override int CategoryID
	{
		get { return m_CategoryID; }
	}

	protected override bool CategoryAvailable
	{
		get
		{
			return DeskType != null && Account.instance.Info != null && Account.instance.Info.RealAmount >= DeskType.Buyin.MinBuyin;
		}
	}
}
