/*
 * Reads the leaving seat and nick from the table-wide part of a desk packet. When invoked, it
 * hands itself to the event sink, and Clone copies it through the second constructor.
 */
using System;
using System.Xml.Linq;

// A player leaves a seat (R/P/C/M CODE 30).
public class PlayerLeaveGameEventArgs : PokerEventArgs {
    public PlayerLeaveGameEventArgs(XContainer _Node) : base(_Node) {
        XElement common = _Node.SelectSingleElement(COMMON);
        Who = common.GetIntAttr("PLACE");
        // A missing NICK attribute gives an empty nick, not null.
        Nick = common.GetStrAttr("NICK", string.Empty);
    }

    public PlayerLeaveGameEventArgs(PlayerLeaveGameEventArgs _Original) : base(_Original) {
        Who = _Original.Who;
        Nick = _Original.Nick;
    }

    public int Who { get; private set; }

    public string Nick { get; private set; }

    public override GameEventArgs Clone() {
        return new PlayerLeaveGameEventArgs(this);
    }

    public override void Invoke() {
        EventSink.InvokePlayerLeaveGame(this);
    }
}
