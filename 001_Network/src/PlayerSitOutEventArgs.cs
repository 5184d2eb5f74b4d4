using System;
using System.Xml.Linq;

// A seat sits out (R/P/C/M CODE 10).
public class PlayerSitOutEventArgs : PokerEventArgs {
    public PlayerSitOutEventArgs(XContainer _Node) : base(_Node) {
        Who = _Node.SelectSingleElement(COMMON).GetIntAttr("PLACE");
    }

    public PlayerSitOutEventArgs(PlayerSitOutEventArgs _Original) : base(_Original) {
        Who = _Original.Who;
    }

    // Seat (place index) of the player
    public int Who { get; private set; }

    public override GameEventArgs Clone() {
        return new PlayerSitOutEventArgs(this);
    }

    public override void Invoke() {
        EventSink.InvokePlayerSitOut(this);
    }
}
