// Stand-in for the Google Play in-app-billing plug-in: GoogleIAB (requests), GoogleIABManager (its answer
// events), GooglePurchase and GoogleSkuInfo. Answers come on the next frame: billing is supported, the inventory
// is empty, and every purchase and consume fails through the failure events. It never pays.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class GoogleIAB
{
    /// <summary>
    /// The key is ignored and billing is always reported as supported in this stub, while the
    /// plug-in asks the Play billing service.
    /// </summary>
    public static void init(string publicKey)
    {
        Player.RunOnMainThread(GoogleIABManager.BillingSupported);
    }

    /// <summary>
    /// The flag is ignored in this stub; the plug-in uses it to turn checks of purchase signatures
    /// on or off.
    /// </summary>
    public static void setAutoVerifySignatures(bool shouldVerify) { }

    public static void queryInventory(string[] skus)
    {
        Player.RunOnMainThread(GoogleIABManager.EmptyInventory);
    }

    public static void purchaseProduct(string sku)
    {
        Player.RunOnMainThread(() => GoogleIABManager.PurchaseFailed("Purchase of " + sku + " is not available here"));
    }

    public static void consumeProduct(string sku)
    {
        Player.RunOnMainThread(() => GoogleIABManager.ConsumeFailed("Nothing to consume for " + sku));
    }
}

public static class GoogleIABManager
{
    public static event Action billingSupportedEvent;
    public static event Action<string> billingNotSupportedEvent;
    public static event Action<List<GooglePurchase>, List<GoogleSkuInfo>> queryInventorySucceededEvent;
    public static event Action<string> queryInventoryFailedEvent;
    public static event Action<string, string> purchaseCompleteAwaitingVerificationEvent;
    public static event Action<GooglePurchase> purchaseSucceededEvent;
    public static event Action<string> purchaseFailedEvent;
    public static event Action<GooglePurchase> consumePurchaseSucceededEvent;
    public static event Action<string> consumePurchaseFailedEvent;

    internal static void BillingSupported()
    {
        billingSupportedEvent?.Invoke();
    }

    internal static void EmptyInventory()
    {
        queryInventorySucceededEvent?.Invoke(new List<GooglePurchase>(), new List<GoogleSkuInfo>());
    }

    internal static void PurchaseFailed(string error)
    {
        purchaseFailedEvent?.Invoke(error);
    }

    internal static void ConsumeFailed(string error)
    {
        consumePurchaseFailedEvent?.Invoke(error);
    }
}

public class GooglePurchase
{
    public string orderId;
    public string productId;
    public string originalJson;
    public string signature;
}

public class GoogleSkuInfo
{
    public string productId;
    public string price;
}
