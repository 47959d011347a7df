// Stand-in for the Android billing plug-in (a billing service): it connects, lists the products
// added with a price from the setting BILLING_PRICE, and answers every purchase unpaid. Answers
// come a frame later, as the store's do.
using System;
using System.Collections.Generic;
using UnityEngine;

public class BillingResult
{
    public bool IsSuccess { get; }
    public GooglePurchaseTemplate Purchase { get; }
    public BillingResult(bool success, GooglePurchaseTemplate purchase = null) { IsSuccess = success; Purchase = purchase; }
}

public class GooglePurchaseTemplate
{
    public string SKU;
}

public class GoogleProductTemplate
{
    public string SKU;
    public string LocalizedPrice;
}

public class AndroidInventory
{
    internal readonly Dictionary<string, GoogleProductTemplate> products = new Dictionary<string, GoogleProductTemplate>();
    public GoogleProductTemplate GetProductDetails(string sku) => products.TryGetValue(sku, out var p) ? p : null;
    /// <summary>
    /// Always false here; the plug-in reports the purchases the store lists.
    /// </summary>
    public bool IsProductPurchased(string sku) => false;
}

public class AndroidInAppPurchaseManager : MonoBehaviour
{
    public static string Price = Environment.GetEnvironmentVariable("BILLING_PRICE") ?? "1.00 USD";

    public static Action<BillingResult> ActionBillingSetupFinished = r => { };
    public static Action<BillingResult> ActionRetrieveProducsFinished = r => { };
    public static Action<BillingResult> ActionProductPurchased = r => { };
    public static Action<BillingResult> ActionProductConsumed = r => { };

    static AndroidInAppPurchaseManager client;
    readonly List<string> added = new List<string>();
    readonly Queue<Action> answers = new Queue<Action>();
    bool connected;

    public AndroidInventory Inventory { get; } = new AndroidInventory();

    public static AndroidInAppPurchaseManager Client
    {
        get
        {
            if (client == null)
            {
                client = new GameObject("AndroidInAppPurchaseManager").AddComponent<AndroidInAppPurchaseManager>();
                DontDestroyOnLoad(client.gameObject);
            }
            return client;
        }
    }

    public void AddProduct(string sku) => added.Add(sku);

    /// <summary>
    /// The key is ignored and setup always succeeds; the plug-in uses it to check purchase
    /// signatures.
    /// </summary>
    public void Connect(string base64Key)
    {
        answers.Enqueue(() => { connected = true; ActionBillingSetupFinished(new BillingResult(true)); });
    }

    public void RetrieveProducDetails()
    {
        answers.Enqueue(() =>
        {
            // All products share one price and get no title or description, unlike the store's
            // listing.
            foreach (string sku in added) Inventory.products[sku] = new GoogleProductTemplate { SKU = sku, LocalizedPrice = Price };
            ActionRetrieveProducsFinished(new BillingResult(connected));
        });
    }

    public void Purchase(string sku)
    {
        Debug.Log("Purchase " + sku + ": not paid");
        answers.Enqueue(() => ActionProductPurchased(new BillingResult(false, new GooglePurchaseTemplate { SKU = sku })));
    }

    void Update()
    {
        int n = answers.Count;
        for (int i = 0; i < n; i++) answers.Dequeue()();
    }
}
