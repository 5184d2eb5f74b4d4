using System;
using System.Xml.Linq;

// Base of the poker table events built from a desk packet (PokerNetUtils).
public abstract class PokerEventArgs : GameEventArgs {
    // The message shared by everyone at the table, and the one sent only to this client.
    protected const string COMMON = "R/P/C/M";
    protected const string PRIVATE = "R/P/P/M";

    public PokerEventArgs(XContainer _Node) : base(_Node) {
    }

    public PokerEventArgs(PokerEventArgs _Original) : base(_Original) {
    }
}
