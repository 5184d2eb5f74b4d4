/*
 * Describes a store tier and supplies Select delegates that pick one item from a list: by tier id,
 * by amount, or the default tier. GetStorePriceFormat picks a format string by item type.
 */
using System.Collections.Generic;

public class StoreItem 
{
	public enum BadgeType
	{
		None = 0,
		BestPrice,
		MostPopular,
		Sale,
		Bonus
	}
	
	public enum ItemType
	{
		None = 0,
		Chips,
		Coins,
		Tickets,
        VIP,
		Other
	}
	
	public string DefTitle { get; set; }
	public string TierID { get; set; }
	public string Icon { get; private set; } 
	public string Price { get; set; }  
	public string Title { get { return Language.Get(DefTitle, true, DefTitle); } }
    public long Amount { get; private set; }
    public BadgeType BadgeTypeID { get; private set; }
    public ItemType Type { get; private set; }
    public bool NotDefault { get; protected set; }
	public double SaleLeftTime { get; private set; }

    public const long DEFAULT_CHIPS_TIER_AMOUNT = 15000000; 

    public delegate StoreItem Select(List<StoreItem> _Items);

    public StoreItem(string _Icon, string _Title, string _Price, string _ItemID, long _Amount, BadgeType _BadgeTypeID, ItemType _Type, double _SaleLeftTime)
	{
        Icon = _Icon;
		DefTitle = _Title;
		Price = _Price;
		TierID = _ItemID;
        Amount = _Amount;
        BadgeTypeID = _BadgeTypeID;
        Type = _Type;
        SaleLeftTime = _SaleLeftTime;
	}

	public static Select SelectItemByID(string _ItemID)
	{
        // First item in list order whose TierID matches; null for no match or an empty list.
        return delegate(List<StoreItem> _Items) 
        {
            foreach(StoreItem item in _Items)
            {
				if(item.TierID == _ItemID)
                    return item;
            }

            return null;
        };
	}

    /// <summary>
    /// Returns the first item whose Amount reaches the target, else the last item: with amounts
    /// 1000, 5000, 20000, a target of 3000 gives 5000 and 50000 gives 20000. An empty list gives
    /// null. The result is the smallest fitting item only if the list is sorted by ascending
    /// amount.
    /// </summary>
    public static Select SelectItemByAmount(long _Amount)
    {
        return delegate(List<StoreItem> _Items)
        {
            StoreItem lastItem = null;
            foreach (StoreItem item in _Items)
            {
                if (item.Amount >= _Amount)
                    return item;
                lastItem = item;
            }

            return lastItem;
        };
    }

    /// <summary>
    /// Two passes: first a default item with at least 15,000,000, then any default item; items
    /// marked NotDefault are never returned.
    /// </summary>
    public static Select SelectDefaultItem(long _DefaultAmount = DEFAULT_CHIPS_TIER_AMOUNT)
    {
        return delegate(List<StoreItem> _Items)
        {
            foreach (StoreItem item in _Items)
            {
                if (!item.NotDefault && item.Amount >= _DefaultAmount)
                    return item;
            }

            foreach (StoreItem item in _Items)
            {
                if (!item.NotDefault)
                    return item;
            }

            return null;
        };
    }
	
	public string GetStorePriceFormat()
	{
		switch(Type)
		{
			// Chips use a dollar sign and whole numbers with group separators; VIP, Other and None
			// fall through to a bare "{0}".
			case ItemType.Chips: return "${0:N0}";
			case ItemType.Coins: return Language.Get("STORE_COINS_PRICE");
			case ItemType.Tickets: return Language.Get("STORE_TICKETS_QUANTITY");
		}
		
		return "{0}";
	}
}
