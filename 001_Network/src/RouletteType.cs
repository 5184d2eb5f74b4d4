/// <summary>
/// Roulette variants French, American and European, numbered 0 to 2.
/// </summary>
public enum RouletteType
{
	French,
	American,
	European
}
