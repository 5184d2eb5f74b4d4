using System.Xml.Linq;

// One round of the shootout tournament (TN_SO_DESKTYPES/TN_SO_DESKTYPEGROUP/DESKTYPE of the login
// reply): the first round is bought with chips, the later ones with gold.
public class ShootoutTournamentDeskType
{
    public long TournamentBuyIn;
    public long GoldByuin;
    public float FirstPlaceAward;
    public string FirstPlaceAwardText;
    public string SecondPlaceAwardText;
    public string ThirdPlaceAwardText;
    public string FourthPlaceAwardText;
    public string FifthPlaceAwardText;

    public ShootoutTournamentDeskType(XElement _DeskType)
    {
        TournamentBuyIn = _DeskType.GetLongAttr("TN_BUYIN", 0);
        GoldByuin = _DeskType.GetLongAttr("GOLD_BUYIN", 0);
        FirstPlaceAward = _DeskType.GetFloatAttr("AWARD_1", 0);
        FirstPlaceAwardText = _DeskType.GetStrAttr("AWARD_1_TEXT", string.Empty);
        SecondPlaceAwardText = _DeskType.GetStrAttr("AWARD_2_TEXT", string.Empty);
        ThirdPlaceAwardText = _DeskType.GetStrAttr("AWARD_3_TEXT", string.Empty);
        FourthPlaceAwardText = _DeskType.GetStrAttr("AWARD_4_TEXT", string.Empty);
        FifthPlaceAwardText = _DeskType.GetStrAttr("AWARD_5_TEXT", string.Empty);
    }
}
