/*
 * Connects the game's shop to Google Play billing through the Prime31 Payment plugin, and has the
 * game server verify each purchase before it is consumed. Initialize attaches the plugin event
 * handlers and starts billing. Once billing reports support, owned purchases are requested and
 * each is passed to CompleteTransaction. DoPurchase records the product being bought in
 * m_ProductId, which stops the restore path from completing that purchase twice; the ID is cleared
 * on failure or after verification. Uninitialize stops any coroutines started here.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using Prime31;
using System.Globalization;
using System.Linq;
using UnityEngine;

public class GPPaymentManager : MobilePaymentManager
{
	public GPPaymentManager()
	{
	}
	
	public override PaymentManager.ItemRequestDesc LotteryItemsRequest
	{
		get
		{
			return PaymentManager.ItemRequestDesc.TypeSpecificRequest("lottery", StoreItem.ItemType.Tickets);
		}
	}

	public override PaymentManager.ItemRequestDesc CoinsItemsRequest
	{
		get
		{
			return PaymentManager.ItemRequestDesc.UrlSpecificRequest(PaymentManager.ItemRequestDesc.COINS_URL, StoreItem.ItemType.Coins);
		}
	}

	public override PaymentManager.ItemRequestDesc ChipsItemsRequest
	{
		get
		{
			return PaymentManager.ItemRequestDesc.UrlSpecificRequest(PaymentManager.ItemRequestDesc.CHIPS_URL, StoreItem.ItemType.Chips);
		}
	}

	public override string PaymentPlatform
	{
		get
		{
			return "android";
		}
	}
	
	public override bool GiftPurchaseAvaible { get { return true; } }
	
	/// <summary>
	/// Product ID of the purchase currently in flight, or empty when there is none. It is shared by
	/// DoPurchase, the plugin callbacks and CompleteTransaction.
	/// </summary>
	private string m_ProductId;
	private bool m_IsStoreInstalled;

	public override bool IsStoreInstalled
	{
		get
		{
			return m_IsStoreInstalled;
		}
	}

	public override void Initialize()
	{
		if (IsInitialized)
		{
			return;
		}
		IsInitialized = true;
		// IsSupported stays null, meaning unknown, until the plugin raises BillingSupported or
		// BillingNotSupported.
		IsSupported = null;

		m_IsStoreInstalled = GetIsStoreInstalled();

		Payment.BillingSupported		+= Payment_BillingSupported;
		Payment.BillingNotSupported 	+= Payment_BillingNotSupported;
		Payment.RequestPurchasesSuccess += Payment_RequestPurchasesSuccess;
		Payment.PurchaseProductSuccess 	+= Payment_PurchaseProductSuccess;
		Payment.PurchaseProductFailed 	+= Payment_PurchaseProductFailed;
		Payment.ServiceDisconnected 	+= Payment_ServiceDisconnected;

		m_ProductId = string.Empty;

		// Billing starts only after every handler is attached, so the handlers are in place before
		// billing reports support.
		Payment.initialize();
	}

	public override void Uninitialize()
	{
		if (!IsInitialized)
		{
			return;
		}
		
		// Stops any CompleteTransaction still waiting for the server, so none of them finishes
		// after teardown.
		StopAllCoroutines();
		
		IsInitialized = false;
		IsSupported = null;
		
		Payment.BillingSupported 		-= Payment_BillingSupported;
		Payment.BillingNotSupported 	-= Payment_BillingNotSupported;
		Payment.RequestPurchasesSuccess -= Payment_RequestPurchasesSuccess;
		Payment.PurchaseProductSuccess 	-= Payment_PurchaseProductSuccess;
		Payment.PurchaseProductFailed 	-= Payment_PurchaseProductFailed;
		Payment.ServiceDisconnected 	-= Payment_ServiceDisconnected;

		m_ProductId = string.Empty;

		Payment.cancelRequest();
		Payment.unitialize();
	}

	public override void CompletePreviousTransactions()
	{
		Payment.requestPurchases();
	}

	private void Payment_ServiceDisconnected()
	{
		Print.LogError("Billing service disconnected");
		IsSupported = null;
	}

	private void Payment_BillingSupported()
	{
		// Callbacks that arrive after Uninitialize are ignored.
		if (!IsInitialized)
		{
			return;
		}
		IsSupported = true;

		MetricsManager.instance.Send( MetricsEventType.STORE_SUPPORTED, new Dictionary<string, string> { {"type", "GooglePlay"} } );

		// Asks the plugin for owned purchases, so any left unconsumed by an earlier run are
		// verified and consumed.
		CompletePreviousTransactions();
	}

	private void Payment_BillingNotSupported(string _Error)
	{
		if (!IsInitialized)
		{
			return;
		}
		IsSupported = false;
		
		MetricsManager.instance.Send( MetricsEventType.STORE_NOT_SUPPORTED, new Dictionary<string, string> { {"type", "GooglePlay"}, {"text", _Error } } );
	}

	private void Payment_RequestPurchasesSuccess(List<Purchase> _Purchases)
	{
		if (!IsInitialized)
		{
			return;
		}
		if (_Purchases != null)
		{
			foreach (var p in _Purchases)
			{
				// Skips the purchase that DoPurchase is waiting on, because PurchaseProductSuccess
				// completes that one with its price and callbacks. When no purchase is pending,
				// m_ProductId is empty and matches no real product ID.
				if (p.productId == m_ProductId)
				{
					continue;
				}

				// Restored purchases are completed without a price, a currency or success and
				// failure callbacks.
				StartCoroutine(CompleteTransaction(p, m_Giftee));
			}
		}
	}

	private void Payment_PurchaseProductSuccess( Purchase _Purchase )
	{
		if (!IsInitialized)
		{
			return;
		}

		// Price and currency come from the selected item's store product. They fall back to 0 and
		// empty when the item or its product is missing, and they only feed the sale tracking
		// event.
		StartCoroutine(CompleteTransaction(_Purchase, m_Giftee, m_Item != null && m_Item.Product != null ? m_Item.Product.Price : 0, m_Item != null && m_Item.Product != null ?  m_Item.Product.Currency : string.Empty, ProductPurchaseSuccess, ProductPurchaseFailed));
	}

	private void Payment_PurchaseProductFailed(string _ProductID, string _Error)
	{
		if (!IsInitialized)
		{
			return;
		}

		MetricsManager.instance.Send(MetricsEventType.BUY_ERROR, new Dictionary<string, string>{ { "tier_id", _ProductID } });

		ProductPurchaseFailed(_ProductID);

		// The pending ID is cleared only when the failure is for that product, so an unrelated
		// failure leaves the current purchase tracked.
		if (_ProductID == m_ProductId)
		{
			m_ProductId = string.Empty;
		}
	}

	private bool GetIsStoreInstalled()
	{
		return HWUtils.IsGooglePlayInstalled();
	}

	protected override void DoPurchase()
	{
		WaitForSupported(()=>
		{
			// The assignment inside the call records the pending product before billing starts.
			// The payload carries account, SKU and cost, for example
			// pid=42&statSku=coins_1&itemCost=5.
			Payment.makePayment(m_ProductId = m_Item.ItemID, string.Format("pid={0}&statSku={1}&itemCost={2}", Account.instance.ID, m_Item.ItemID, m_Item.Cost));
		});
	}

	/// <summary>
	/// Verifies a purchase with the game server and consumes it only when the server accepts it. A
	/// purchase that is not consumed stays owned and comes back through
	/// CompletePreviousTransactions. The optional price, currency and callbacks are supplied only
	/// for a fresh purchase.
	/// </summary>
	private IEnumerator CompleteTransaction(Purchase _Purchase, PlayerInfo _Giftee, double _ItemPrice = 0, string _ItemCurrency = "", Action<string> _Success = null, Action<string> _Fail = null)
	{
		MetricsManager.instance.Send( MetricsEventType.BUY_COMPLETE_TRANSACTION, new Dictionary<string, string> { {"tier_id", _Purchase.productId.ToString()}, {"original_json", _Purchase.originalJson } } );
		MetricsManager.instance.Send( MetricsEventType.BUY_VERIFY_RECEIPT, new Dictionary<string, string> { {"tier_id", _Purchase.productId.ToString()}, {"original_json", _Purchase.originalJson } } );

		WWWForm postData = new WWWForm();
		postData.AddField("signedData", WWW.EscapeURL(_Purchase.originalJson ?? string.Empty));
		postData.AddField("signature", WWW.EscapeURL(_Purchase.signature ?? string.Empty));
		postData.AddField("rand", UnityEngine.Mathf.FloorToInt(UnityEngine.Random.value * 1000f));
        postData.AddField("targetUid", _Giftee == null ? string.Empty : _Giftee.ID.ToString());

		Print.Log(string.Format("Try connect to {0} ...", AppConfig.AUTOMATION_DOMAIN_NAME));

	    WWW request = null;

        // The coroutine hands its result back through the callback, so request is read only after
        // the yield finishes.
        yield return HttpManager.POSTCoroutine(
            "Android complete trasaction",
            string.Format("{0}/poker/automation/pay_android.php?json=1", RemoteConfig.DomainName),
            postData,
            result =>
		    {
                request = result;
            });

        Utility.DebugWWWResponse(request, "PaymentManager.CompleteTransaction()");

		if (request.isDone && string.IsNullOrEmpty(request.error))
        {
			Print.Log(string.Format("Success connect to {0}", AppConfig.AUTOMATION_DOMAIN_NAME));

			Dictionary<string,object> response = MiniJSON.Deserialize(request.text) as Dictionary<string,object>;
			string status = response != null && response.ContainsKey("status") ? (string)response["status"] : null;

            Print.LogError("Tran: " + status);

			// This is a case-insensitive substring match, so "ok", "OK_DONE" and
			// "already_processed" all count as accepted. A missing status, or one containing
			// neither word, is a rejection.
			if (status != null && ( status.ToUpperInvariant().Contains("OK") || status.ToUpperInvariant().Contains("ALREADY") ) )
			{
				AdXTracking.SendAdXSaleEvent(_ItemPrice.ToString(), _ItemCurrency);
				Payment.consumePurchase(_Purchase.purchaseToken);

				MetricsManager.instance.Send( MetricsEventType.BUY_VERIFY_RECEIPT_SUCCESS, new Dictionary<string, string> { {"orderId", _Purchase.orderId ?? string.Empty } } );
				
				if (!RemoteConfig.MATDisabled && response.ContainsKey("real_amount") && response["real_amount"] != null)
				{
					double realAmount = 0;
					// If parsing fails, TryParse leaves realAmount at 0 and tracking still runs
					// with 0. With the invariant culture, "4.99" parses to 4.99 whatever the
					// device locale.
					if (!Double.TryParse(response["real_amount"].ToString(), NumberStyles.Any, CultureInfo.InvariantCulture, out realAmount))
					{
						Print.LogError("Cannot parse real_amount to double");
					}
					
					MobileAppTracker.purchase(Account.instance.ID, _Purchase, realAmount);
				}

				if (_Success != null)
				{
					_Success(_Purchase.productId);
				}

			}
            else
            {
			    string errorStr = string.Format("Failed to validate transaction {0}: {1}", AppConfig.AUTOMATION_DOMAIN_NAME, request.text+string.Empty);
			    Print.LogError(errorStr);

				MetricsManager.instance.Send( MetricsEventType.BUY_VERIFY_RECEIPT_ERROR, new Dictionary<string, string> { {"text", errorStr } } );

				if (_Fail != null)
				{
					_Fail(_Purchase.productId);
				}
            }
        }
		else
		{
			string errorStr = string.Format("Failed connect to {0}: {1}", AppConfig.AUTOMATION_DOMAIN_NAME, request.error+string.Empty);
			Print.LogError(errorStr);

			MetricsManager.instance.Send( MetricsEventType.BUY_VERIFY_RECEIPT_ERROR, new Dictionary<string, string> { {"text", errorStr } } );

			// Only a connection failure shows this alert; a rejected receipt just logs the error
			// and reports it.
			NativeDialogController.ShowAlert("Error", string.Format("Unable to connect to {0}. Please close application then restart it again. If problem persists, contact {1}", AppConfig.PROJECT_NAME, RemoteConfig.SupportEmail), "Ok");

			if (_Fail != null)
			{
				_Fail(_Purchase.productId);
			}
        }

		// The pending ID is cleared whatever the outcome, so a later purchase list no longer skips
		// this product.
		if (_Purchase.productId == m_ProductId)
		{
			m_ProductId = string.Empty;
		}
    }
}
