/*
 * Carries the game-start packet with no fields beyond the PokerEventArgs base; Clone copies it and
 * Invoke raises EventSink's game-started event.
 */
using System;
using System.Xml.Linq;

// A game starts at the table (R/P/C/M CODE 2).
public class GameStartedEventArgs : PokerEventArgs {
    public GameStartedEventArgs(XContainer _Node) : base(_Node) {
    }

    public GameStartedEventArgs(GameStartedEventArgs _Original) : base(_Original) {
    }

    public override GameEventArgs Clone() {
        return new GameStartedEventArgs(this);
    }

    public override void Invoke() {
        EventSink.InvokeGameStarted(this);
    }
}
