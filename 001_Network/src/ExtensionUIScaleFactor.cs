/// <summary>
/// Numeric value of a UI scale factor: half, one or two device pixels per art pixel.
/// </summary>
public static class ExtensionUIScaleFactor
{
	public static float ToValue(this UIScaleFactor _Factor)
	{
		switch (_Factor)
		{
			case UIScaleFactor.isHX:
				return 0.5f;
			case UIScaleFactor.is2X:
				return 2f;
			default:
				return 1f;
		}
	}
}
