/*
 * Adds blinds and speed to a desk read as a poker table, and formats them for display.
 */
using System.Xml.Linq;

// A poker desk: blinds and speed on top of the common table data.
public class PokerTableInfo : TableInfo
{
    public double SmallBlind;
    public double BigBlind;
    public PokerSpeedType Speed;

    public PokerTableInfo()
    {
    }

    public PokerTableInfo(XElement _Desk)
      : base(_Desk, GameID.POKER)
    {
        SmallBlind = _Desk.GetDoubleAttr("SBLIND", 0);
        BigBlind = _Desk.GetDoubleAttr("BBLIND", 0);
        // The integer is cast without a range check, so any value outside the enum is kept;
        // SpeedToString shows such a value as normal.
        Speed = (PokerSpeedType)_Desk.GetIntAttr("SPEED", 0);
    }

    public override string BlindsToString()
    {
        return string.Format("${0}/{1}", Utility.CashToCompactString(SmallBlind), Utility.CashToCompactString(BigBlind));
    }

    public string SpeedToString()
    {
        return Speed == PokerSpeedType.FAST ? Language.Get("POKER_SPEED_FAST", true, "fast") : Language.Get("POKER_SPEED_NORMAL", true, "normal");
    }
}
