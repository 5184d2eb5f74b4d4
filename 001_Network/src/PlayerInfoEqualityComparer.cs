/*
 * Compares players by ID alone, so hash sets and dictionaries using this comparer treat two
 * PlayerInfo objects with one ID as one player.
 */
using System.Collections.Generic;

// Players are the same when their IDs are.
public class PlayerInfoEqualityComparer : IEqualityComparer<PlayerInfo>
{
    public bool Equals(PlayerInfo _X, PlayerInfo _Y)
    {
        if (ReferenceEquals(_X, _Y))
            return true;
        if (_X == null || _Y == null)
            return false;
        return _X.ID == _Y.ID;
    }

    public int GetHashCode(PlayerInfo _Player)
    {
        return _Player == null ? 0 : _Player.ID.GetHashCode();
    }
}
