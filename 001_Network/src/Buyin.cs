/*
 * Holds a minimum and maximum buy-in; ToString prints them compactly as "$min/max", showing "∞"
 * once the maximum reaches about 1e12.
 */
using UnityEngine;

public class Buyin
{
	public double MinBuyin;
	public double MaxBuyin;

	public Buyin()
	{}

	public Buyin(double _MinAmount, double _MaxAmount)
	{
		MinBuyin = _MinAmount;
		MaxBuyin = _MaxAmount;
	}	
	
	public override string ToString()
	{
		string min = Utility.CashToCompactString(MinBuyin);
		string max =  MaxBuyin < 9.99999999999e+11 ? Utility.CashToCompactString(MaxBuyin) : "∞";
		return string.Format("${0}/{1}", min, max);
	}
}
