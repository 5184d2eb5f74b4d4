using System.Xml.Linq;

// A poker player; on a desk also his seat, stake and cards.
public class PokerPlayerInfo : PlayerInfo
{
    public int Place;

    // Current stake in front of the seat and the money left on the desk.
    public double TableAmount;
    public double MoneyLeft;

    public bool Folded;
    public int CardsCount;

    public int ShootOutLevel;

    // Seconds until the VIP status ends.
    public double VipExpires;

    public PokerPlayerInfo()
    {
    }

    public PokerPlayerInfo(XElement _Player)
      : base(_Player)
    {
        // D_PLACE is 1-based in the XML and stored 0-based here, as for blackjack. A missing attribute gives -1.
        Place = _Player.GetIntAttr("D_PLACE", 0) - 1;
        TableAmount = _Player.GetDoubleAttr("T_S_AMOUNT", 0);
        MoneyLeft = DAmount;
        Folded = _Player.GetBoolAttr("FOLDED", false);
        CardsCount = _Player.GetIntAttr("CARDS_COUNT", 0);
        ShootOutLevel = _Player.GetIntAttr("SO_LEVEL", 0);
        VipExpires = _Player.GetDoubleAttr("VIP_EXPIRES", 0);
    }

    public override void CopyFrom(PlayerInfo _Other)
    {
        base.CopyFrom(_Other);
        PokerPlayerInfo poker = _Other as PokerPlayerInfo;
        if (poker != null)
        {
            ShootOutLevel = poker.ShootOutLevel;
            VipExpires = poker.VipExpires;
        }
    }

    public override string ToString()
    {
        return string.Format("{0} (ID={1}) place={2} money={3} stake={4} folded={5} cards={6}", Nick, ID, Place, MoneyLeft, TableAmount, Folded, CardsCount);
    }
}
