/*
 * Holds no data of its own beyond the PokerEventArgs base; Clone returns a copy through the copy
 * constructor, and Invoke raises EventSink.InvokeBigBlindPrivate.
 */
using System;
using System.Xml.Linq;

// This client must post the big blind (R/P/P/M CODE 5).
public class BigBlindEventArgsPrivate : PokerEventArgs {
    public BigBlindEventArgsPrivate(XContainer _Node) : base(_Node) {
    }

    public BigBlindEventArgsPrivate(BigBlindEventArgsPrivate _Original) : base(_Original) {
    }

    public override GameEventArgs Clone() {
        return new BigBlindEventArgsPrivate(this);
    }

    public override void Invoke() {
        EventSink.InvokeBigBlindPrivate(this);
    }
}
