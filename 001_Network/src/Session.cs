using System;

/// <summary>
/// One stay at a table: the table, whether the account only watches, whether it is a tournament or
/// a play-now seat, and where to go when the player leaves.
/// </summary>
public class Session
{
	public Session(TableInfo _Table, bool _Spectate, bool _Tournament, bool _IsPlayNow, Action _Return)
	{
		Table = _Table;
		Spectate = _Spectate;
		Tournament = _Tournament;
		IsPlayNow = _IsPlayNow;
		Return = _Return;
	}

	public TableInfo Table { get; private set; }

	// True while the account has no seat at the table.
	public bool Spectate { get; set; }

	public bool Tournament { get; private set; }

	public bool IsPlayNow { get; private set; }

	public Action Return { get; private set; }

	public bool GameInProcess { get; set; }
}
