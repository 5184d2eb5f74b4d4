// Stand-in for the Google Play billing plugin (Payment, Purchase, Product): billing is supported but nothing is ever paid.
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

    // Supported, so the store opens; every purchase then fails.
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

    // The store knows no products.
    public static void requestProducts(string[] skus, Action<Product[]> success, Action<string> failure)
    {
        if (success != null)
            success(new Product[0]);
    }
}
