/// <summary>
/// File-name form of the art suffixes: Retina is "2x" (so "@2x" with "@"), HD "hd", VIP "vip"; SD
/// is the plain file and adds nothing.
/// </summary>
public static class ExtensionSuffix
{
	public static string ToFilenameSuffix(this UISuffix _Suffix, string _Separator)
	{
		switch (_Suffix)
		{
			case UISuffix.Retina:
				return _Separator + "2x";
			case UISuffix.HD:
				return _Separator + "hd";
			case UISuffix.VIP:
				return _Separator + "vip";
			default:
				return string.Empty;
		}
	}
}
