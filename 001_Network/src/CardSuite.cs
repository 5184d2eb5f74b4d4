/// <summary>
/// The four card suits, numbered 1 to 4, with no zero member.
/// </summary>
public enum CardSuite
{
    Clubs = 1,
    Spades = 2,
    Hearts = 3,
    Diamonds = 4
}
