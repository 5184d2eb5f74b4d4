using UnityEngine;

/// <summary>
/// A seat taken by a player at a table: who sits there, the chips in front of them and their place.
/// Created as a component under the table's object.
/// </summary>
public abstract class PlayerBase : UINodeObserver
{
	public abstract PlayerType Type { get; }

	public abstract PlayerInfo Info { get; }

	public abstract double Money { get; set; }

	public abstract double LastWin { get; set; }

	public abstract int PlaceIndex { get; set; }

	// True once the player has left the seat.
	public abstract bool Leave { get; set; }

	public abstract Property Gift { get; set; }

	// The player's chat is hidden at this table.
	public abstract bool Muted { get; set; }

	public abstract void Initialize(Table _Table, PlayerInfo _Info, bool _Created);

	public abstract void Unitialize();
}
