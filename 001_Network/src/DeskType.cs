using System;
using System.Xml.Linq;

// A poker desk category (DESKTYPES/DESKTYPE of the login reply); its index in the sorted list is
// the poker category ID.
public class DeskType
{
    public static int INVALID_ID = -1;

    public double SmallBlind;
    public double BigBlind;
    public Buyin Buyin;

    public DeskType(XElement _DeskType)
    {
        if (_DeskType == null)
            throw new Exception("Error in LOGIN response format: Node DESKTYPE not found");

        SmallBlind = _DeskType.GetDoubleAttr("SBLIND", 0);
        BigBlind = _DeskType.GetDoubleAttr("BBLIND", SmallBlind * 2);
        Buyin = new Buyin(_DeskType.GetDoubleAttr("MIN_BUYIN", 0), _DeskType.GetDoubleAttr("MAX_BUYIN", 0));
    }

    public string BetsString()
    {
        return string.Format("${0}/{1}", Utility.CashToCompactString(SmallBlind), Utility.CashToCompactString(BigBlind));
    }
}
