// The game's evaluation of a winning hand (COST @COMBINATION @HCARD @LCARD @SUIT, CARD the five cards).
public class Cost
{
    public CardCombination Combination { get; set; }

    public int HighCard { get; set; }

    public int LowCard { get; set; }

    public int Suit { get; set; }

    public CardInfo[] Cards { get; set; }
}
