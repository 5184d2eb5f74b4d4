using System;
using System.Xml.Linq;

// Ante: status 1 starts the seat's timer, status 2 posts the ante (R/P/C/M CODE 40).
public class AnteEventArgs : CommonActionEventArgs {
    public AnteEventArgs(XContainer _Node) : base(_Node) {
    }

    public AnteEventArgs(AnteEventArgs _Original) : base(_Original) {
    }

    public override GameEventArgs Clone() {
        return new AnteEventArgs(this);
    }

    public override void Invoke() {
        EventSink.InvokeAnte(this);
    }
}
