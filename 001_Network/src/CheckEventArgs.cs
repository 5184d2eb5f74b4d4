/*
 * No fields of its own: CommonActionEventArgs reads the seat data, Clone copies it, and Invoke
 * passes the event to EventSink.InvokeCheck.
 */
using System;
using System.Xml.Linq;

// A seat checked (R/P/C/M CODE 18).
public class CheckEventArgs : CommonActionEventArgs {
    public CheckEventArgs(XContainer _Node) : base(_Node) {
    }

    public CheckEventArgs(CheckEventArgs _Original) : base(_Original) {
    }

    public override GameEventArgs Clone() {
        return new CheckEventArgs(this);
    }

    public override void Invoke() {
        EventSink.InvokeCheck(this);
    }
}
