using UnityEngine;

/// <summary>
/// The poker lobby's bets wheel: one entry per desk category. Stopping on another entry makes it
/// the Account's desk category and searches the tables again; a table chosen in the list turns the
/// wheel to the table's category without a new search.
/// </summary>
public class UIBuyInWheelLobbyPoker : UIBuyInWheelLobby
{
	private bool m_Silent;

	public static UIBuyInWheelLobbyPoker Create(UINode _Group, string _ID, Rect _Rect, UILobbyController _Controller)
	{
		UIBuyInWheelLobbyPoker wheel = UITools.CreateObject<UIBuyInWheelLobbyPoker>(_Group, _ID);
		wheel.Create(_Rect, _Controller);
		wheel.SelectCategory(Account.instance.GetDeskCategoryID(GameID.POKER));
		return wheel;
	}

	protected override void CreateLabels()
	{
		DeskType[] types = Account.instance.PokerDeskTypes;
		float y = (Draggable.RectInLCS.height - UIBuyinView.Height) * 0.5f;
		for (int i = 0; i < types.Length; i++)
		{
			UIBuyinViewPoker.Create(Draggable.Movable, new Rect(i * UIBuyinView.Width, y, UIBuyinView.Width, UIBuyinView.Height), this, i);
		}
	}

	/// <summary>
	/// Turns the wheel to the category at once, without searching again.
	/// </summary>
	public void SelectCategory(int _CategoryID)
	{
		foreach (UINode child in Draggable.Movable.GetChilds())
		{
			UIBuyinViewPoker view = child as UIBuyinViewPoker;
			if (view.IsNotNULL() && view.CategoryID == _CategoryID)
			{
				m_Silent = true;
				Draggable.Recenter(view, true);
				m_Silent = false;
				break;
			}
		}
		UpdateTableInfo();
	}

	public override void SelectTable(TableInfo _Table)
	{
		PokerTableInfo table = _Table as PokerTableInfo;
		if (table == null)
			return;

		DeskType[] types = Account.instance.PokerDeskTypes;
		for (int i = 0; i < types.Length; i++)
		{
			if (types[i].SmallBlind == table.SmallBlind)
			{
				SelectCategory(i);
				break;
			}
		}
	}

	protected override void OnMoveFinished(bool _Instant)
	{
		base.OnMoveFinished(_Instant);
		UpdateTableInfo();
		if (m_Silent)
			return;

		UIBuyinViewPoker view = Draggable.GetClosestChild() as UIBuyinViewPoker;
		if (view.IsNULL() || view.CategoryID == Account.instance.GetDeskCategoryID(GameID.POKER))
			return;

		Account.instance.SetDeskCategoryID(GameID.POKER, view.CategoryID);
		if (Controller != null)
			Controller.RefreshTables();
	}

	private void UpdateTableInfo()
	{
		if (m_TableInfo.IsNULL())
			return;

		UIBuyinViewPoker view = Draggable.GetClosestChild() as UIBuyinViewPoker;
		DeskType[] types = Account.instance.PokerDeskTypes;
		m_TableInfo.Text = view.IsNotNULL() && view.CategoryID < types.Length ? types[view.CategoryID].Buyin.ToString() : string.Empty;
	}
}
