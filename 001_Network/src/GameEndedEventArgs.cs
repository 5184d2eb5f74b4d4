/*
 * Parses the end-of-hand packet into event data, copies it for Clone, and on Invoke passes itself
 * to EventSink's game-ended handlers.
 */
using System;
using System.Xml.Linq;

// The hand is over (R/P/C/M CODE 0): the winners and the total amount played for.
public class GameEndedEventArgs : PokerEventArgs {
    public GameEndedEventArgs(XContainer _Node) : base(_Node) {
        // Winners and amount both come from the COMMON child, with 0.0 as the amount's default.
        XElement common = _Node.SelectSingleElement(COMMON);
        Winners = Network.PokerNetUtils.ParsePokerWinners(common.SelectElements("WINNERS/WINNER"));
        GameAmount = common.GetDoubleAttr("GAME_AMOUNT", 0.0);
    }

    public GameEndedEventArgs(GameEndedEventArgs _Original) : base(_Original) {
        // The copy shares the original's Winners array instead of duplicating it.
        Winners = _Original.Winners;
        GameAmount = _Original.GameAmount;
    }

    public Winner[] Winners { get; private set; }

    public double GameAmount { get; private set; }

    public override GameEventArgs Clone() {
        return new GameEndedEventArgs(this);
    }

    public override void Invoke() {
        EventSink.InvokeGameEnded(this);
    }
}
