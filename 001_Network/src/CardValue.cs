/// <summary>
/// Card ranks by number: One is 1, Ten is 10, Ace is 14, the largest value.
/// </summary>
public enum CardValue
{
    One = 0x01,
    Two = 0x02,
    Three = 0x03,
    Four = 0x04,
    Five = 0x05,
    Six = 0x06,
    Seven = 0x07,
    Eight = 0x08,
    Nine = 0x9,
    Ten = 0x0a,
    Jack = 0x0b,
    Queen = 0x0c,
    King = 0x0d,
    Ace = 0x0e
}
