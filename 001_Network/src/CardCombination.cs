/// <summary>
/// Poker hand kinds numbered from 2 (RoyalFlush) to 11 (HighCard); None is 0.
/// </summary>
public enum CardCombination
{
    None        = 0,

    //Подарочный вариант с сервера
    RoyalFlush = 2,
    StraightFlush = 3,
    FourOfKind = 4,
    FullHouse,
    Flush,
    Straight,
    ThreeOfKind,
    TwoPairs,
    Pair,
    HighCard
}
