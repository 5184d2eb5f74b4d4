/// <summary>
/// Seat options Any, Five and Nine; Any is 0, so it equals default(PokerTableSeats).
/// </summary>
public enum PokerTableSeats
{
	Any,
	Five,
	Nine
}
