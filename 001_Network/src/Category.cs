/*
 * Describes a table category: its id, buy-in range and sorted chip amounts. The XML constructor
 * needs CHIPS/CHIP and BUYIN nodes and throws if either is absent. Available compares the current
 * account's real amount with the minimum buy-in and is false if the buy-in or account info is
 * missing.
 */
using UnityEngine;
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using System.Xml.Linq;

public class Category
{
	public int ID;
	public Buyin Buyin;
	public double Total;
	
	public long[] Chips;

	public static int INVALID_ID = -1;

	public Category()
	{
	}

	/// <summary>
	/// Builds a placeholder with an empty buy-in and a single zero chip.
	/// </summary>
	public Category(int _CategoryID)
	{
		ID = _CategoryID;
		Buyin = new Buyin();

		Chips = new long[ 1 ];
	}

	public Category(XElement _Category)
	{
		if (_Category == null)
		{
			throw new System.Exception("Error in XML-response format: Node TABLE not found");
		}

		ID = _Category.GetIntAttr( "ID", 0 );
		Chips = ParseAllChips(_Category.SelectElements("CHIPS/CHIP"));
		Buyin = ParseBuyin(_Category.SelectSingleElement("BUYIN"));
	}

	public bool Available
	{
		get
		{
			return Buyin != null && Account.instance != null && Account.instance.Info != null && Account.instance.Info.RealAmount >= Buyin.MinBuyin;		
		}
	}

	private static long[] ParseAllChips(IEnumerable<XElement> _Chips)
	{
		if (_Chips == null || !_Chips.Any())
		{
			throw new System.Exception("Error in LOGIN response format: Node CHIPS not found");
		}
		List<long> chips = new List<long>();
		foreach (XElement chip in _Chips)
		{
			// Chips whose AMOUNT is zero or missing are dropped before sorting, so amounts 500, 0,
			// 100 yield [100, 500].
			long val = chip.GetLongAttr("AMOUNT", 0);
			if (val != 0)
			{
				chips.Add(val);
			}
		}
		chips.Sort();
		return chips.ToArray();

	}

	private static Buyin ParseBuyin(XElement _Buyin)
	{
		if (_Buyin == null)
		{
			throw new System.Exception("Error in LOGIN response format: Node BUYIN not found");
		}
		return new Buyin()
								{
									MinBuyin	= _Buyin.GetLongAttr("MIN"),
									MaxBuyin	= _Buyin.GetLongAttr("MAX")
								};
	}
}
