/// <summary>
/// Game identifiers stored as uint; INVALID has every bit set, 0xffffffff.
/// </summary>
public enum GameID : uint
{
    INVALID = 0xffffffff,
    POKER = 0,
    ROULETTE = 1,
    BLACKJACK = 2
}
