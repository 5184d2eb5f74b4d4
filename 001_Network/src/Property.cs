// A gift or item a player owns (GIFT node); TypeID names the shop item.
public class Property
{
    public string TypeID { get; set; }

    public bool IsDailyBonus { get; set; }
}
