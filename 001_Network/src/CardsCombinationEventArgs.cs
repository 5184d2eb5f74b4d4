/*
 * Reads one integer, COMBINATION, from the private node and casts it to CardCombination; Invoke
 * sends it on through EventSink.InvokePlayerCards.
 */
using System;
using System.Xml.Linq;

// The best combination this client's cards make so far (R/P/P/M CODE 154).
public class CardsCombinationEventArgs : PokerEventArgs {
    public CardsCombinationEventArgs(XContainer _Node) : base(_Node) {
        // An unknown number is kept as it is, since an enum cast does not check for a named
        // member.
        CardCombination = (CardCombination)_Node.SelectSingleElement(PRIVATE).GetIntAttr("COMBINATION");
    }

    public CardsCombinationEventArgs(CardsCombinationEventArgs _Original) : base(_Original) {
        CardCombination = _Original.CardCombination;
    }

    public CardCombination CardCombination { get; private set; }

    public override GameEventArgs Clone() {
        return new CardsCombinationEventArgs(this);
    }

    public override void Invoke() {
        EventSink.InvokePlayerCards(this);
    }
}
