// The kind of poker game a play-now reply offers.
public enum PokerGameType
{
    Common,
    SitNGo,
    Shootout
}
