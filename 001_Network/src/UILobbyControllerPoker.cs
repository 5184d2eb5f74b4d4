using System;
using UnityEngine;

/// <summary>
/// Lobby controller of the poker lobby: asks the server for tables with the Account's filters (the
/// desk category of the bets wheel gives the stake) and offers the private table entry.
/// </summary>
public class UILobbyControllerPoker : UILobbyController
{
	public override bool ShowCreatePrivateTables
	{
		get { return true; }
	}

	public override UIBasePrivateView CreatePrivateTableView(UIDraggable _TableList)
	{
		return UIPokerPrivateTableView.Create(_TableList, this);
	}

	public override void CreatePrivateTable()
	{
		PokerTableInfo table = new PokerTableInfo();
		table.GameID = GameID.POKER;
		UIDialogCreatePrivateTable.Instantiate(table, RefreshTables);
	}

	/// <summary>
	/// The "tables for you" choice: filters back to their defaults and the category the server
	/// suggests (the highest one the balance covers when it cannot answer), then a fresh search.
	/// </summary>
	public override void UpdateValuesToDefault()
	{
		Account account = Account.instance;
		account.PokerTableSeats = PokerTableSeats.Any;
		account.PokerTableSpeed = PokerTableSpeed.Any;
		account.ShowFullTables = true;
		account.ShowEmptyTables = true;
		account.TrySetPokerTableVIP(PokerTableVIP.DoNotShowVIP);

		GameClient.instance.Send(new Network.Packets.ShowTablesForMe(
			_Category =>
			{
				if (this == null)
					return;
				ApplyCategory(_Category);
			},
			_Error =>
			{
				Print.LogError(_Error);
				if (this == null)
					return;
				ApplyCategory(account.GetMaxAvailableDeskCategoryID(GameID.POKER, account.Info.RealAmount));
			}));
	}

	public event Action CategoryChanged;

	public override void PushValues()
	{
		// Refreshing is restarted rather than stacked when the lobby is shown again.
		CancelInvoke("RefreshTableDelay");
		base.PushValues();
	}

	protected override void RefreshTableNoFriends(float _InternalTimeStamp)
	{
		Account account = Account.instance;
		long stake = account.PokerDeskTypes.Length > 0 ? (long)account.CurrentPokerDeskCategory.SmallBlind : 0;

		GameClient.instance.Send(new Network.Packets.ShowPokerTables(stake, account.PokerTableSeats, account.PokerTableSpeed,
			account.ShowFullTables, account.ShowEmptyTables, account.PokerTableVIP,
			_Tables =>
			{
				if (this == null || !IsFreshRefresh(_InternalTimeStamp))
					return;
				ShowTables(_Tables ?? new TableInfo[0]);
			},
			_Error =>
			{
				Print.LogError(_Error);
				if (this == null || !IsFreshRefresh(_InternalTimeStamp))
					return;
				ShowTables(new TableInfo[0]);
			}));
	}

	private void ApplyCategory(int _Category)
	{
		Account account = Account.instance;
		if (_Category >= 0 && _Category < account.PokerDeskTypes.Length)
			account.SetDeskCategoryID(GameID.POKER, _Category);

		if (CategoryChanged != null)
			CategoryChanged();

		UpdateShowFriend(false, true, true);
	}
}
