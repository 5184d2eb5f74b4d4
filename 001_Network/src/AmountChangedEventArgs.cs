using System;
using System.Xml.Linq;

// A seat's money changed outside a bet, e.g. after a buy-in (R/P/C/M CODE 153).
public class AmountChangedEventArgs : PokerEventArgs {
    public AmountChangedEventArgs(XContainer _Node) : base(_Node) {
        XElement common = _Node.SelectSingleElement(COMMON);
        Who = common.GetIntAttr("PLACE");
        Amount = common.GetDoubleAttr("AMOUNT");
    }

    public AmountChangedEventArgs(AmountChangedEventArgs _Original) : base(_Original) {
        Who = _Original.Who;
        Amount = _Original.Amount;
    }

    public int Who { get; private set; }

    // The seat's new money
    public double Amount { get; private set; }

    public override GameEventArgs Clone() {
        return new AmountChangedEventArgs(this);
    }

    public override void Invoke() {
        EventSink.InvokeAmountChanged(this);
    }
}
