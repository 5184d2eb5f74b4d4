using System;
using System.Xml.Linq;

// A new hand begins; the dealer button goes to DEALER (R/P/C/M CODE 3).
public class NewHandEventArgs : PokerEventArgs {
    public NewHandEventArgs(XContainer _Node) : base(_Node) {
        DealerPlace = _Node.SelectSingleElement(COMMON).GetIntAttr("DEALER");
    }

    public NewHandEventArgs(NewHandEventArgs _Original) : base(_Original) {
        DealerPlace = _Original.DealerPlace;
    }

    public int DealerPlace { get; private set; }

    public override GameEventArgs Clone() {
        return new NewHandEventArgs(this);
    }

    public override void Invoke() {
        EventSink.InvokeNewHand(this);
    }
}
