// Stand-in for the Google Play billing plugin (Payment, Purchase, Product): billing is supported, the store sells the
// products below, and nothing is paid unless a test sets TestPays.
using System;
using System.Collections.Generic;
using UnityEngine;

public class Purchase
{
    public string orderId { get; set; }
    public string originalJson { get; set; }
    public string productId { get; set; }
    public string purchaseToken { get; set; }
    public string signature { get; set; }
}

public class Product
{
    public string ID { get; set; }
    public double Price { get; set; }
    public string LocalizedPrice { get; set; }
    public string Currency { get; set; }
}

public static class Payment
{
    // Set only by a test's own call: makePayment then succeeds with a Purchase. Nothing in the game sets it.
    public static bool TestPays;

    private static int s_TestOrders;

    public static event Action BillingSupported;
    public static event Action<string> BillingNotSupported;
    public static event Action<List<Purchase>> RequestPurchasesSuccess;
    public static event Action<Purchase> PurchaseProductSuccess;
    public static event Action<string, string> PurchaseProductFailed;
    public static event Action ServiceDisconnected;

    // Supported, so the store opens.
    public static void initialize()
    {
        if (BillingSupported != null)
            BillingSupported();
    }

    public static void unitialize()
    {
    }

    public static void cancelRequest()
    {
    }

    public static void requestPurchases()
    {
        if (RequestPurchasesSuccess != null)
            RequestPurchasesSuccess(new List<Purchase>());
    }

    public static void makePayment(string sku, string developerPayload)
    {
        if (!TestPays)
        {
            Debug.Log("Payment.makePayment " + sku + ": not paid");
            if (PurchaseProductFailed != null)
                PurchaseProductFailed(sku, "not paid");
            return;
        }
        int n = ++s_TestOrders;
        var purchase = new Purchase
        {
            orderId = "test-order-" + n,
            productId = sku,
            purchaseToken = "test-token-" + n,
            signature = string.Empty,
            originalJson = MiniJSON.Serialize(new Dictionary<string, object> {
                { "orderId", "test-order-" + n }, { "productId", sku },
                { "purchaseToken", "test-token-" + n }, { "developerPayload", developerPayload } })
        };
        if (PurchaseProductSuccess != null)
            PurchaseProductSuccess(purchase);
    }

    public static void consumePurchase(string purchaseToken)
    {
    }

    // The products the store sells, as set up in its console: the paid tiers of the game server stand-in, in US dollars.
    private static readonly Dictionary<string, double> s_Prices = new Dictionary<string, double> {
        { "chips_100000", 1.99 }, { "chips_1000000", 9.99 }, { "coins_50", 0.99 }, { "coins_300", 4.99 }, { "vip_030", 4.99 },
        { "vip_090", 11.99 }, { "vip_180", 19.99 }, { "tickets_5", 0.99 }, { "tickets_20", 2.99 } };

    public static void requestProducts(string[] skus, Action<Product[]> success, Action<string> failure)
    {
        var products = new List<Product>();
        foreach (string sku in skus)
            if (s_Prices.ContainsKey(sku))
                products.Add(new Product { ID = sku, Price = s_Prices[sku], LocalizedPrice = "$" + s_Prices[sku].ToString(System.Globalization.CultureInfo.InvariantCulture), Currency = "USD" });
        if (success != null)
            success(products.ToArray());
    }
}
