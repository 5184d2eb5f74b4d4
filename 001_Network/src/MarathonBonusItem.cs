// The game's daily-bonus marathon card: one day of the streak as UIMarathonBonusItem shows it.
public class MarathonBonusItem
{
    public const string TYPE_GIFT = "GIFT";
    public const string TYPE_PROPERTY = "PROPERTY";

    // Gift TypeID for gifts and properties, otherwise the daily-bonus icon id.
    public string Id { get; set; }

    public int DayNumber { get; set; }

    // Key of sheet DAILY_BONUS (the text itself when no such key).
    public string CaptionBig { get; set; }

    // CHIPS, COINS, GOLD, GIFT, PROPERTY or TICKETS.
    public string Type { get; set; }

    // The "come back every day" card.
    public bool IsAdv { get; set; }

    // Today's bonus, still to claim.
    public bool IsCurrent { get; set; }

    // Already collected.
    public bool IsPrevious { get; set; }

    // Seconds until this day's bonus can be claimed (0 when not counting down).
    public double LeftTime { get; set; }

    public bool IsGift
    {
        get { return string.Equals(Type, TYPE_GIFT, System.StringComparison.OrdinalIgnoreCase); }
    }

    public bool IsProperty
    {
        get { return string.Equals(Type, TYPE_PROPERTY, System.StringComparison.OrdinalIgnoreCase); }
    }
}
