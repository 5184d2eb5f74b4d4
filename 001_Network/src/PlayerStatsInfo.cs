/*
 * Holds a player's games count, read from a PLSTATS element or left at 0 by the empty constructor.
 */
using System.Xml.Linq;

// Game statistics of a player (PLSTATS node).
public class PlayerStatsInfo
{
    public int Games { get; set; }

    public PlayerStatsInfo()
    {
    }

    public PlayerStatsInfo(XElement _Stats)
    {
        if (_Stats == null)
            throw new System.Exception("Error in XML-response format: Node PLSTATS not found");
        Games = _Stats.GetIntAttr("GAMES", 0);
    }
}
