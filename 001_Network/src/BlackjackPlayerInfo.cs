/*
 * Extends the base player data with a seat index, the player's hands and a confirmed flag, all
 * read from a PLAYER XML element.
 */
using System.Xml.Linq;

using NetUtils = Network.NetUtils;

public class BlackjackPlayerInfo : PlayerInfo
{
    public int Place;

    public BlackjackHandInfo[] Hands;

    public bool Confirmed = false;

    public BlackjackPlayerInfo()
    {
    }

    public BlackjackPlayerInfo(XElement _Player)
      : base(_Player)
    {
        // D_PLACE counts from 1, so subtracting 1 makes Place start at zero. A missing attribute
        // gives -1.
        Place = _Player.GetIntAttr("D_PLACE", 0) - 1;
        Hands = NetUtils.ParseHands(_Player.SelectElements("HANDS/HAND"));
        Confirmed = _Player.GetBoolAttr("CONFIRMED", false);
    }
}
