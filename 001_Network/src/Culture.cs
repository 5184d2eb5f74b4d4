using System;
using System.Globalization;

// Culture for numbers that go over the wire: always invariant, whatever the device's language.
public static class Culture
{
	public static IFormatProvider Numbers
	{
		get { return CultureInfo.InvariantCulture.NumberFormat; }
	}
}
