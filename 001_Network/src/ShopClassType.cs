/// <summary>
/// Shop item classes with fixed values: None 0, Property 1, Gift 2.
/// </summary>
public enum ShopClassType
{
	None		= 0,
	Property	= 1,
	Gift		= 2,
}
