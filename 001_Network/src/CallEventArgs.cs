/*
 * Seat, amounts, status and timer come from CommonActionEventArgs; Clone copies them and Invoke
 * passes the event to EventSink.InvokeCall.
 */
using System;
using System.Xml.Linq;

// A seat called (R/P/C/M CODE 16).
public class CallEventArgs : CommonActionEventArgs {
    public CallEventArgs(XContainer _Node) : base(_Node) {
    }

    public CallEventArgs(CallEventArgs _Original) : base(_Original) {
    }

    public override GameEventArgs Clone() {
        return new CallEventArgs(this);
    }

    public override void Invoke() {
        EventSink.InvokeCall(this);
    }
}
