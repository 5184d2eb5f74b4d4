using System;
using System.Xml.Linq;

// A seat's turn to act: status 1 starts its timer (R/P/C/M CODE 15).
public class PlayerStakeEventArgs : CommonActionEventArgs {
    public PlayerStakeEventArgs(XContainer _Node) : base(_Node) {
    }

    public PlayerStakeEventArgs(PlayerStakeEventArgs _Original) : base(_Original) {
    }

    public override GameEventArgs Clone() {
        return new PlayerStakeEventArgs(this);
    }

    public override void Invoke() {
        EventSink.InvokePlayerStake(this);
    }
}
