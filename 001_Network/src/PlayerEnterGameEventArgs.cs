/*
 * Builds the seat-taken event from the COMMON element: the place, the nickname and the nested
 * PLAYER parsed as a poker player. Clone copies the fields, so both copies point to the same
 * player object.
 */
using System;
using System.Xml.Linq;

// A player takes a seat (R/P/C/M CODE 60); M carries the seated player's PLAYER element.
public class PlayerEnterGameEventArgs : PokerEventArgs {
    public PlayerEnterGameEventArgs(XContainer _Node) : base(_Node) {
        XElement common = _Node.SelectSingleElement(COMMON);
        Who = common.GetIntAttr("PLACE");
        Nick = common.GetStrAttr("NICK", string.Empty);
        // If PLAYER is absent, Parse returns null and the cast leaves Player null. Otherwise POKER
        // makes Parse create a PokerPlayerInfo, so the cast matches.
        Player = (PokerPlayerInfo)PlayerInfo.Parse(common.SelectSingleElement("PLAYER"), GameID.POKER);
    }

    public PlayerEnterGameEventArgs(PlayerEnterGameEventArgs _Original) : base(_Original) {
        Who = _Original.Who;
        Nick = _Original.Nick;
        // This is a reference copy, so changes to the player through one event are visible through
        // its clone.
        Player = _Original.Player;
    }

    public int Who { get; private set; }

    public string Nick { get; private set; }

    public PokerPlayerInfo Player { get; private set; }

    public override GameEventArgs Clone() {
        return new PlayerEnterGameEventArgs(this);
    }

    public override void Invoke() {
        EventSink.InvokePlayerEnterGame(this);
    }
}
