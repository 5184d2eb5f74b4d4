// The game's poker showdown winner (WINNER @PLACE @AMOUNT @T_S_AMOUNT @D_AMOUNT @NICK @PID, CARDS/CARD, COST).
public class Winner
{
    public int Place { get; set; }

    public long MoneyWon { get; set; }

    public long TotalBet { get; set; }

    public long MoneyLeft { get; set; }

    public string Nick { get; set; }

    public ulong Pid { get; set; }

    public CardInfo[] Cards { get; set; }

    // Null when the hand was not shown.
    public Cost Cost { get; set; }
}
