using System;
using System.Xml.Linq;

// A betting round ends: the seats' stakes go to the pots (R/P/C/M CODE 171).
public class CollectPotEventArgs : PokerEventArgs {
    public CollectPotEventArgs(XContainer _Node) : base(_Node) {
        Stakes = Network.PokerNetUtils.ParsePokerStakes(_Node.SelectSingleElement(COMMON).SelectElements("STAKES/STAKE"));
    }

    public CollectPotEventArgs(CollectPotEventArgs _Original) : base(_Original) {
        Stakes = _Original.Stakes;
    }

    public Stake[] Stakes { get; private set; }

    public override GameEventArgs Clone() {
        return new CollectPotEventArgs(this);
    }

    public override void Invoke() {
        EventSink.InvokeCollectPot(this);
    }
}
