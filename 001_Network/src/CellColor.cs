/// <summary>
/// Cell colors, with Unknown at zero as the default enum value.
/// </summary>
public enum CellColor
{
    Unknown = 0,
    Black = 1, 
    Red = 2, 
    Green = 3
}
