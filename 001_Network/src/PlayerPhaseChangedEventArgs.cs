/*
 * Carries a seat's previous and new phase for one table. It is built directly from values rather
 * than from a packet, and Invoke hands it to the event sink's phase-changed handler.
 */
using System;

// The phase of this client's seat changed (PlayerManualPoker.Phase).
public class PlayerPhaseChangedEventArgs : GameEventArgs {
    /// <summary>
    /// Replay is stored as given, and nothing here checks that the two phases differ.
    /// </summary>
    public PlayerPhaseChangedEventArgs(PokerPlayerPhase _OldPhase, PokerPlayerPhase _NewPhase, UInt64 _TableID, bool _Replay)
        : base(_TableID) {
        OldPhase = _OldPhase;
        NewPhase = _NewPhase;
        Replay = _Replay;
    }

    public PlayerPhaseChangedEventArgs(PlayerPhaseChangedEventArgs _Original) : base(_Original) {
        OldPhase = _Original.OldPhase;
        NewPhase = _Original.NewPhase;
    }

    public PokerPlayerPhase OldPhase { get; private set; }

    public PokerPlayerPhase NewPhase { get; private set; }

    public override GameEventArgs Clone() {
        return new PlayerPhaseChangedEventArgs(this);
    }

    public override void Invoke() {
        EventSink.InvokePlayerPhaseChanged(this);
    }
}
