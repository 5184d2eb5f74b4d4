/*
 * Checks the shop's tiers against the store before they are used. Real-money tiers are looked up
 * by their ReplaceId form; matched ones take the store's localized price, ID and product, and
 * unmatched ones are dropped. Tiers bought for coins or without an ID pass through unchanged and
 * are left out of the store request.
 */
using System;
using System.Collections.Generic;
using Prime31;
using AltLinq;

public abstract class MobilePaymentManager : PaymentManager
{
	protected MobilePaymentManager()
	{
	}

	protected override void ValidateStoreTiers(List<StoreTier> _ItemsList, Action<List<StoreTier>> _Success, Action<string> _Failed)
	{
		List<string> ids = new List<string>();
		
		foreach (var tier in _ItemsList)
		{
			if (!tier.BuyForCoins && !string.IsNullOrEmpty(tier.ItemID))
			{
				ids.Add( Utility.ReplaceId(tier.ItemID) );
			}
		}

		MetricsManager.instance.Send( MetricsEventType.TIERS_VERIFY, new Dictionary<string, string> { {"product_ids", Prime31.JsonExtensions.toJson(ids)} } );

		// With no real-money tiers, the store is not queried and the original list is reported as
		// a success.
		if (ids.Any())
		{
			Print.Log("Request items from store: " + string.Join(",", ids.ToArray()) );

			Payment.requestProducts(ids.ToArray(), (_Products)=>
			{
				List<StoreTier> items = UpdateStoreItems(_Products, _ItemsList);

				// Failure is reported only when nothing survived, coin tiers included. For
				// example, one coin tier plus two unknown products gives a one-item success.
				if (items.Count != 0)
				{
					MetricsManager.instance.Send( MetricsEventType.TIERS_VERIFIED, new Dictionary<string, string> { {"count", items.Count.ToString()} } );
					if (_Success != null)
					{
						_Success(items);
					}
				}
				else
				{
					MetricsManager.instance.Send( MetricsEventType.TIERS_VERIFY_ERROR, new Dictionary<string, string> { {"text", "ERROR_ITEMS_NOT_FOUND"} } );

					if (_Failed != null)
					{
						_Failed(Language.Get("ERROR_ITEMS_NOT_FOUND"));
					}
				}
			}, (error)=>
			{
				MetricsManager.instance.Send( MetricsEventType.TIERS_VERIFY_ERROR, new Dictionary<string, string> { {"text", "ERROR_ITEMS_NOT_FOUND"} } );

				if (_Failed != null)
				{
					_Failed(error);
				}
			});
		}
		else
		{
			if (_Success != null)
			{
				_Success(_ItemsList);
			}
		}
	}

	/// <summary>
	/// Edits the tiers in place, and ItemID becomes the store's product ID. A null product array
	/// drops every real-money tier.
	/// </summary>
	private List<StoreTier> UpdateStoreItems(Product[] _Products, List<StoreTier> _Items)
	{
		var result = new List<StoreTier>();
		
		foreach (var item in _Items)
		{
			if (item.BuyForCoins || string.IsNullOrEmpty(item.ItemID))
			{
				result.Add(item);
			}
			else if (_Products != null)
			{
				var p = GetProduct(_Products, Utility.ReplaceId(item.ItemID));
				if (p != null)
				{
					item.Price = p.LocalizedPrice;
					item.ItemID = p.ID;
					item.Product = p;

					result.Add(item);
				}
			}
		}
		
		return result;
	}
	
	private Product GetProduct(Product[] _Products, string _ID)
	{
		if (_Products != null)
		{
			foreach (var p in _Products)
			{
				if (p.ID == _ID)
				{
					return p;
				}
			}
		}
		return null;
	}
}
