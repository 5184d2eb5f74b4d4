/// <summary>
/// Chip colors numbered 1 to 5, with Unknown as zero.
/// </summary>
public enum ChipType
{
    Unknown = 0,
    Red = 1,
    Green = 2,
    Blue = 3,
    Yellow = 4,
    Purple = 5
}
