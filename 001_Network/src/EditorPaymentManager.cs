/*
 * Implements the payment manager with no store behind it. Initialize reports the store as
 * supported at once. A purchase immediately reports success for the current item. Tier validation
 * prices each money-bought tier from one fixed currency description, then hands the list straight
 * to the success callback.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class EditorPaymentManager : PaymentManager {

	public override ItemRequestDesc LotteryItemsRequest {
		get {
			return ItemRequestDesc.TypeSpecificRequest("lottery", StoreItem.ItemType.Tickets);
		}
	}
	
	public override ItemRequestDesc CoinsItemsRequest {
		get {
			return ItemRequestDesc.UrlSpecificRequest(ItemRequestDesc.COINS_URL, StoreItem.ItemType.Coins);
		}
	}
	
	public override ItemRequestDesc ChipsItemsRequest {
		get {
			return ItemRequestDesc.UrlSpecificRequest(ItemRequestDesc.CHIPS_URL, StoreItem.ItemType.Chips);
		}
	}
    
	public override string PaymentPlatform {
		get { return "appstore";}
	}
    
	public override bool GiftPurchaseAvaible {
		get { return true;}
	}
	
	public override bool IsStoreInstalled {
		get {
			return true;
		}
	}
	
	public override void Initialize() {
		this.IsInitialized = true;
		this.IsSupported = true;
	}
	
	public override void Uninitialize() {
		this.IsInitialized = false;
		// Set to null, not false, so after Uninitialize the supported state stays unset until
		// Initialize runs again.
		this.IsSupported = null;
		this.StopAllCoroutines();
	}
	
	public override void CompletePreviousTransactions() {
	}
	
	/// <summary>
	/// With no item selected nothing is reported, so neither success nor failure reaches the
	/// caller.
	/// </summary>
	protected override void DoPurchase() {
		if (this.m_Item != null) {
			this.ProductPurchaseSuccess(this.m_Item.ItemID);
		}
	}
	
	protected override void ValidateStoreTiers(List<StoreTier> _ItemsList, Action<List<StoreTier>> _Success, Action<string> _Failed) {
		MetricsManager.instance.Send(MetricsEventType.TIERS_VERIFY, null);
		var _currencyInfo = new CurrencyInfo("{\"user_currency\":\"RUB\",\"currency_exchange\":0.3022965,\"currency_exchange_inverse\":3.3080105129,\"usd_exchange\":0.03022965,\"usd_exchange_inverse\":33.0801051286,\"currency_offset\":100}");
		
		foreach (StoreTier storeTier in _ItemsList) {
			// Tiers bought for coins keep their existing Price; only the others get a price string
			// converted from Cost.
			if (!storeTier.BuyForCoins) {
				storeTier.Price = _currencyInfo.UsdPriceToString(storeTier.Cost);
			}
		}
		if (_Success != null) {
			_Success(_ItemsList);
		}
	}
}
