/*
 * Fold event read from an XML node: Clone copies it through the copy constructor, and Invoke hands
 * it to EventSink.InvokeFold.
 */
using System;
using System.Xml.Linq;

// A seat folded (R/P/C/M CODE 20).
public class FoldEventArgs : CommonActionEventArgs {
    public FoldEventArgs(XContainer _Node) : base(_Node) {
    }

    public FoldEventArgs(FoldEventArgs _Original) : base(_Original) {
    }

    public override GameEventArgs Clone() {
        return new FoldEventArgs(this);
    }

    public override void Invoke() {
        EventSink.InvokeFold(this);
    }
}
