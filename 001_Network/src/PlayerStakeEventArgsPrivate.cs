/*
 * Reads Check from the private message, a missing CHECK attribute giving false; the copy
 * constructor keeps it so Clone returns an equal event, and Invoke hands the event to EventSink's
 * private stake handler.
 */
using System;
using System.Xml.Linq;

// This client's turn to act (R/P/P/M CODE 15); CHECK says whether checking is allowed.
public class PlayerStakeEventArgsPrivate : PokerEventArgs {
    public PlayerStakeEventArgsPrivate(XContainer _Node) : base(_Node) {
        Check = _Node.SelectSingleElement(PRIVATE).GetBoolAttr("CHECK", false);
    }

    public PlayerStakeEventArgsPrivate(PlayerStakeEventArgsPrivate _Original) : base(_Original) {
        Check = _Original.Check;
    }

    public bool Check { get; private set; }

    public override GameEventArgs Clone() {
        return new PlayerStakeEventArgsPrivate(this);
    }

    public override void Invoke() {
        EventSink.InvokePlayerStakePrivate(this);
    }
}
