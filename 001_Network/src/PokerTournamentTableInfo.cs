using System.Xml.Linq;

// A poker tournament desk (sit'n'go or shootout): buy-in and fee of the tournament.
public class PokerTournamentTableInfo : PokerTableInfo
{
    public long TournamentBuyIn;
    public long TournamentFee;

    public PokerTournamentTableInfo()
    {
    }

    public PokerTournamentTableInfo(XElement _Desk)
      : base(_Desk)
    {
        TournamentBuyIn = _Desk.GetLongAttr("TN_BUYIN", 0);
        TournamentFee = _Desk.GetLongAttr("TN_FEE", 0);
    }
}
