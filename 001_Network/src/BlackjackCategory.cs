/*
 * Blackjack category that reads its minimum and total bet from XML attributes and formats them as
 * a "$min/max" label.
 */
using System.Xml.Linq;

using NetUtils = Network.NetUtils;

public class BlackjackCategory : Category
{
    public double MinBet = 0.0;

    public BlackjackCategory()
    {
    }

    public BlackjackCategory(int _CategoryID)
      : base(_CategoryID)
    {
    }

    public BlackjackCategory(XElement _Category)
      : base(_Category)
    {
        // Total is overwritten here from TOTAL_BET after the base constructor has run.
        Total = _Category.GetDoubleAttr("TOTAL_BET");
        MinBet = _Category.GetDoubleAttr("MIN_BET");
    }

    public string BetsString()
    {
        string bottomBet = Utility.CashToCompactString(MinBet);
        // A total at or above 999999999999.9 is treated as having no limit and is shown as ∞.
        string topBet = Total < 999999999999.9 ? Utility.CashToCompactString(Total) : "∞";
        return string.Format("${0}/{1}", bottomBet, topBet);
    }
}
