using System;
using System.Xml.Linq;

// The acting seat ran out of time (R/P/C/M CODE 170).
public class TimeOutEventArgs : PokerEventArgs {
    public TimeOutEventArgs(XContainer _Node) : base(_Node) {
    }

    public TimeOutEventArgs(TimeOutEventArgs _Original) : base(_Original) {
    }

    public override GameEventArgs Clone() {
        return new TimeOutEventArgs(this);
    }

    public override void Invoke() {
        EventSink.InvokeTimeOut(this);
    }
}
