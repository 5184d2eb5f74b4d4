/// <summary>
/// Bet limits and total bet, with the buy-in range alongside.
/// </summary>
public class BetMinMax
{
	public double MinBet;
	public double MaxBet;
	public double TotalBet;
	public Buyin Buyins;
}
