/*
 * Event for a seat posting the small blind; the base class reads the node, and Invoke hands the
 * event to EventSink.InvokeSmallBlind.
 */
using System;
using System.Xml.Linq;

// A seat posted the small blind (R/P/C/M CODE 4).
public class SmallBlindEventArgs : CommonActionEventArgs {
    public SmallBlindEventArgs(XContainer _Node) : base(_Node) {
    }

    public SmallBlindEventArgs(SmallBlindEventArgs _Original) : base(_Original) {
    }

    /// <summary>
    /// The copy keeps this type.
    /// </summary>
    public override GameEventArgs Clone() {
        return new SmallBlindEventArgs(this);
    }

    public override void Invoke() {
        EventSink.InvokeSmallBlind(this);
    }
}
