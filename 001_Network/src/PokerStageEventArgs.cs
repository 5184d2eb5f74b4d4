using System;
using System.Xml.Linq;

// Flop, turn or river (R/P/C/M CODE 7/8/9): the whole board so far and the pot.
public class PokerStageEventArgs : PokerEventArgs {
    public PokerStageEventArgs(XContainer _Node, PokerStage _Stage) : base(_Node) {
        XElement common = _Node.SelectSingleElement(COMMON);
        Stage = _Stage;
        Cards = Network.NetUtils.ParseAllCards(common.SelectElements("CARDS/CARD"));
        PotAmount = common.GetDoubleAttr("AMOUNT", 0.0);
    }

    public PokerStageEventArgs(PokerStageEventArgs _Original) : base(_Original) {
        Stage = _Original.Stage;
        Cards = _Original.Cards;
        PotAmount = _Original.PotAmount;
    }

    public PokerStage Stage { get; private set; }

    // Board cards: 3 on the flop, 4 on the turn, 5 on the river
    public CardInfo[] Cards { get; private set; }

    public double PotAmount { get; private set; }

    public override GameEventArgs Clone() {
        return new PokerStageEventArgs(this);
    }

    // Each stage has its own event.
    public override void Invoke() {
        switch (Stage) {
            case PokerStage.Flop: EventSink.InvokeFlop(this); break;
            case PokerStage.Turn: EventSink.InvokeTurn(this); break;
            case PokerStage.River: EventSink.InvokeRiver(this); break;
        }
    }
}
