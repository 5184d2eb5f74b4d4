using System;
using System.Xml.Linq;

// A seat returns from sitting out (R/P/C/M CODE 13).
public class PlayerReturnedEventArgs : PokerEventArgs {
    public PlayerReturnedEventArgs(XContainer _Node) : base(_Node) {
        Who = _Node.SelectSingleElement(COMMON).GetIntAttr("PLACE");
    }

    public PlayerReturnedEventArgs(PlayerReturnedEventArgs _Original) : base(_Original) {
        Who = _Original.Who;
    }

    // Seat (place index) of the player
    public int Who { get; private set; }

    public override GameEventArgs Clone() {
        return new PlayerReturnedEventArgs(this);
    }

    public override void Invoke() {
        EventSink.InvokePlayerReturned(this);
    }
}
