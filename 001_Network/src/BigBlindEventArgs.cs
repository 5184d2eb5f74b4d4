/*
 * All seat fields are read by the CommonActionEventArgs constructor; Clone copies them through the
 * copy constructor, and Invoke raises EventSink.InvokeBigBlind.
 */
using System;
using System.Xml.Linq;

// A seat posted the big blind (R/P/C/M CODE 5).
public class BigBlindEventArgs : CommonActionEventArgs {
    public BigBlindEventArgs(XContainer _Node) : base(_Node) {
    }

    public BigBlindEventArgs(BigBlindEventArgs _Original) : base(_Original) {
    }

    public override GameEventArgs Clone() {
        return new BigBlindEventArgs(this);
    }

    public override void Invoke() {
        EventSink.InvokeBigBlind(this);
    }
}
