using System;

// The server seated us at a tournament table on "play now" (NOTIFY tn_playnow).
public class PlayNowTournamentEventArgs : GameEventArgs {
    public PlayNowTournamentEventArgs(PokerTournamentTableInfo _TableInfo) : base(_TableInfo.ID) {
        TableInfo = _TableInfo;
    }

    public PlayNowTournamentEventArgs(PlayNowTournamentEventArgs _Original) : base(_Original) {
        TableInfo = _Original.TableInfo;
    }

    // The tournament table we joined
    public PokerTournamentTableInfo TableInfo { get; private set; }

    public override GameEventArgs Clone() {
        return new PlayNowTournamentEventArgs(this);
    }

    public override void Invoke() {
        EventSink.InvokePlayNowTournament(this);
    }
}
