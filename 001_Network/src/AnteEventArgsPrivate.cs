/*
 * Carries a private ante request: it reads nothing beyond the PokerEventArgs base, Clone copies
 * it, and Invoke hands it to EventSink.InvokeAntePrivate.
 */
using System;
using System.Xml.Linq;

// This client must post the ante (R/P/P/M CODE 40).
public class AnteEventArgsPrivate : PokerEventArgs {
    public AnteEventArgsPrivate(XContainer _Node) : base(_Node) {
    }

    public AnteEventArgsPrivate(AnteEventArgsPrivate _Original) : base(_Original) {
    }

    public override GameEventArgs Clone() {
        return new AnteEventArgsPrivate(this);
    }

    public override void Invoke() {
        EventSink.InvokeAntePrivate(this);
    }
}
