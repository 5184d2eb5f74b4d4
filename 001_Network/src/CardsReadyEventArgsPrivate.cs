/*
 * Parses this client's CARD elements into CardInfo values once, through
 * Network.NetUtils.ParseAllCards; Invoke raises EventSink.InvokeCardsReadyPrivate.
 */
using System;
using System.Xml.Linq;

// This client's pocket cards (R/P/P/M CODE 6).
public class CardsReadyEventArgsPrivate : PokerEventArgs {
    public CardsReadyEventArgsPrivate(XContainer _Node) : base(_Node) {
        Cards = Network.NetUtils.ParseAllCards(_Node.SelectSingleElement(PRIVATE).SelectElements("CARDS/CARD"));
    }

    public CardsReadyEventArgsPrivate(CardsReadyEventArgsPrivate _Original) : base(_Original) {
        // The array is shared, not copied, so a change to one event's cards shows in its clone.
        Cards = _Original.Cards;
    }

    public CardInfo[] Cards { get; private set; }

    public override GameEventArgs Clone() {
        return new CardsReadyEventArgsPrivate(this);
    }

    public override void Invoke() {
        EventSink.InvokeCardsReadyPrivate(this);
    }
}
