/*
 * Holds shop catalogue entries: items grouped into classes, with display names localized in the
 * "GIFT" section and falling back to the raw key. An item's price is in coins when it is VIP and
 * in chips otherwise.
 */
using System;

using UnityEngine;

public class ShopItem
{
	public string ClassID;
	public string TypeID;
	public string DefName;
	public string DefDescr;	
	public string Icon;
	public long Cost;
	public int Expiration;
	public bool IsVIP;
	public bool IsProperty;
	public bool Flippable;

	public string Name
	{
		get
		{
			return Language.Get(DefName, "GIFT", true, DefName);
		}
	}

	public string Descr
	{
		get
		{
			return Language.Get(DefDescr, "GIFT", true, DefDescr);
		}
	}

	private bool IsFree
	{
		get
		{
			// Items that are neither VIP nor property cost nothing for VIP accounts.
			return !IsVIP && !IsProperty && Account.instance.Info.Vip;
		}

	}
	/// <summary>
	/// Returns an empty string for free items, "$" plus the compact total for chip items, and the
	/// localized coin format for VIP items; the total is Cost times _Count.
	/// </summary>
	public string GetCost(int _Count = 1)
	{
		if(IsFree)
			return string.Empty;
		if(!IsVIP)
			return "$" + Utility.CashToCompactString(Cost * _Count);
		return Utility.StringFormat(Language.Get("SHOP_COINS_PRICE"), Utility.CashToCompactString(Cost * _Count));
	}

	/// <summary>
	/// Checks only the single-item Cost, using coins for VIP items and chips for the rest; _Fail is
	/// passed on to the GameManager check.
	/// </summary>
	public bool IsEnoughMoney(Action<bool> _Fail)
	{
		if(IsFree)
			return true;

		if(IsVIP)
			return GameManager.instance.IsEnoughCoins(Cost, _Fail);
		else
			return GameManager.instance.IsEnoughChips(Cost, _Fail);
	}
}

public class ShopClass
{
	public string ID;
	public string DefName;
	public string Icon;
	public bool IsProperty;
	public bool IsHidden;
	public bool IsSticky;
	public ShopItem[] Items;

	public virtual string Name
	{
		get
		{
			return Language.Get(DefName, "GIFT", true, DefName);
		}
	}

	public ShopClassType ClassType
	{
		get
		{
			// Any non-property class is treated as Gift.
			return IsProperty ? ShopClassType.Property : ShopClassType.Gift;
		}
	}
}
