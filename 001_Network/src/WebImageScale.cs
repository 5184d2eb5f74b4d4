/// <summary>
/// Web image scales HALF, NORMAL and DOUBLE, numbered 0 to 2.
/// </summary>
public enum WebImageScale
{
	HALF,
	NORMAL,
	DOUBLE
}
