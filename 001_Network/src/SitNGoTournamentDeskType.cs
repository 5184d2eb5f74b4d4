/*
 * Reads one sit'n'go offer from the XML element's attributes: the buy-in, the fee and the first
 * three prizes, each as a long with 0 as the default.
 */
using System.Xml.Linq;

// A sit'n'go tournament offer (TN_SNG_DESKTYPES/DESKTYPE of the login reply).
public class SitNGoTournamentDeskType
{
    public long TournamentBuyIn;
    public long TournamentFee;
    public long FirstPlaceAward;
    public long SecondPlaceAward;
    public long ThirdPlaceAward;

    public SitNGoTournamentDeskType(XElement _DeskType)
    {
        // Nothing here checks that the awards add up to the buy-in.
        TournamentBuyIn = _DeskType.GetLongAttr("TN_BUYIN", 0);
        TournamentFee = _DeskType.GetLongAttr("TN_FEE", 0);
        FirstPlaceAward = _DeskType.GetLongAttr("AWARD_1", 0);
        SecondPlaceAward = _DeskType.GetLongAttr("AWARD_2", 0);
        ThirdPlaceAward = _DeskType.GetLongAttr("AWARD_3", 0);
    }
}
