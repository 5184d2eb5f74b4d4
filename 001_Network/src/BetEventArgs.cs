/*
 * Seat fields come from CommonActionEventArgs; Clone gives a separate copy and Invoke passes the
 * event to EventSink.InvokeBet.
 */
using System;
using System.Xml.Linq;

// A seat bet (R/P/C/M CODE 19).
public class BetEventArgs : CommonActionEventArgs {
    public BetEventArgs(XContainer _Node) : base(_Node) {
    }

    public BetEventArgs(BetEventArgs _Original) : base(_Original) {
    }

    public override GameEventArgs Clone() {
        return new BetEventArgs(this);
    }

    public override void Invoke() {
        EventSink.InvokeBet(this);
    }
}
