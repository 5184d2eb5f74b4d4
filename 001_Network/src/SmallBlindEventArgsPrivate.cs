/*
 * Tells this client to post its small blind; PokerEventArgs reads the node, and Invoke hands the
 * event to EventSink.InvokeSmallBlindPrivate.
 */
using System;
using System.Xml.Linq;

// This client must post the small blind (R/P/P/M CODE 4).
public class SmallBlindEventArgsPrivate : PokerEventArgs {
    public SmallBlindEventArgsPrivate(XContainer _Node) : base(_Node) {
    }

    public SmallBlindEventArgsPrivate(SmallBlindEventArgsPrivate _Original) : base(_Original) {
    }

    /// <summary>
    /// A copy still reaches the private handler.
    /// </summary>
    public override GameEventArgs Clone() {
        return new SmallBlindEventArgsPrivate(this);
    }

    public override void Invoke() {
        EventSink.InvokeSmallBlindPrivate(this);
    }
}
