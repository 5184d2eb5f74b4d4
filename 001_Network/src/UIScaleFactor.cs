/// <summary>
/// UI scale factors isHX, is1X and is2X, numbered 0 to 2.
/// </summary>
public enum UIScaleFactor
{
	isHX,
	is1X,
	is2X
}
