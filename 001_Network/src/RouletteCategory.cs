/*
 * Reads a category's total and minimum bet from attributes and formats them as a "$min/top" bets
 * label.
 */
using System.Xml.Linq;

// A roulette table category (ROULETTE_LOBBY/TABLE_CATEGORIES/CATEGORY), read like BlackjackCategory.
public class RouletteCategory : Category
{
    public double MinBet = 0.0;

    public RouletteCategory(XElement _Category)
      : base(_Category)
    {
        Total = _Category.GetDoubleAttr("TOTAL_BET");
        MinBet = _Category.GetDoubleAttr("MIN_BET");
    }

    public string BetsString()
    {
        // Totals of 999999999999.9 or more print as ∞, so a TOTAL_BET of 1e12 yields "$min/∞".
        string topBet = Total < 999999999999.9 ? Utility.CashToCompactString(Total) : "∞";
        return string.Format("${0}/{1}", Utility.CashToCompactString(MinBet), topBet);
    }
}
