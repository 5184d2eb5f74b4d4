/*
 * A raise event built from a server node. Clone copies it through the copy constructor, and Invoke
 * passes it to EventSink.InvokeRaise.
 */
using System;
using System.Xml.Linq;

// A seat raised (R/P/C/M CODE 17).
public class RaiseEventArgs : CommonActionEventArgs {
    public RaiseEventArgs(XContainer _Node) : base(_Node) {
    }

    public RaiseEventArgs(RaiseEventArgs _Original) : base(_Original) {
    }

    public override GameEventArgs Clone() {
        return new RaiseEventArgs(this);
    }

    public override void Invoke() {
        EventSink.InvokeRaise(this);
    }
}
