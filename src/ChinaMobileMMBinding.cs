/*
 * Market binding that bills through a Java object: availability is always true, the restore checks
 * are always false and the setup, restore and product-data methods are empty. PurchaseProduct
 * keeps the success and failure callbacks, then calls the Java method purchaseByMMBilling with the
 * product identifier and the object and method meant to receive the result. That result arrives
 * later as a string in OnChinaMobileMMBillingResult, which picks the stored callback by the
 * string's prefix.
 */
using UnityEngine;
using System;


public class ChinaMobileMMBinding : MonoBehaviour, IMarketBinding
{

    /// <summary>
    /// Every purchase call goes through this object, so it must hold a live Java instance before
    /// PurchaseProduct runs.
    /// </summary>
    AndroidJavaObject chinaMobileMMObject;
    private const string AppID = "YOUR_APP_ID";
    private const string AppKey = "YOUR_APP_KEY";
    private Action BillingonSuccess_;
    private Action<MarketErrorCode> BillingonFailed_;

    public void Init()
    {
    }

    public bool IsResurrectRestoreCheck()
    {
        return false;
    }

    public bool IsPackageRestoreCheck()
    {
        return false;
    }

    public bool IsCrystalRestoreCheck() { return false; }
    public void CrystalRestore(Action OnSucceed, Action OnFailed)
    {

    }

    public void PackageRestore(Action OnSucceed, Action<int> OnFailed)
    {


    }

    public void ResurrectRestore(Action<int> OnSucceed, Action OnFailed)
    {

    }


    public bool IsMarketAvailable()
    {
        return true;
    }

    public void InitResult(Action onSucced, Action<MarketErrorCode> onFailed)
    {
    }


    // Product Data Requests

    public void RequestProductData(string[] identifiers, Action onSucceed, Action onFailed)
    {
    }

    // Purchase

    public void PurchaseProduct(string identifier, Action<MarketPurchasePhase> onPhase, Action onSucceed, Action<MarketErrorCode> onFailed, string itemName, string itemPrice)
    {
        if (Debug.isDebugBuild)
        {
            Debug.Log("china mobile purchase call");
        }
        BillingonSuccess_ = onSucceed;
        BillingonFailed_ = onFailed;
        // The last two arguments name the receiving object and method, pairing this call with
        // OnChinaMobileMMBillingResult.
        chinaMobileMMObject.Call("purchaseByMMBilling", new object[] { identifier, "MarketManager", "OnChinaMobileMMBillingResult" });

    }

    /// <summary>
    /// Only logs the init outcome in debug builds; it changes no state and fires no callback.
    /// </summary>
    public void OnChinaMobileMMInitResult(string result)
    {
        if (Debug.isDebugBuild)
        {
            Debug.Log("china mobile mm init result : " + result);
        }
    }


    public void OnChinaMobileMMBillingResult(string result)
    {
        if (Debug.isDebugBuild)
        {
            Debug.Log("china mobile mm billing result : " + result);
        }
        // Only the prefix is checked: "success..." runs the success path, "fail..." reports
        // CM_Failed, and any other text fires no callback.
        if (result.StartsWith("success"))
        {
            if (BillingonSuccess_ != null)
            {
                // The TalkingData charge is recorded only when its SDK is initialised, and before
                // the caller's success callback runs.
                if (CPIManager.Instance.GetTalkingDataInitState())
                {
                    TDGAVirtualCurrency.OnChargeSuccess(
                        Telreto.FxR.ModelManager.Instance.ShopStorage.GetCurrentTalkingDataOrderID());
                }
                BillingonSuccess_();
            }
        }
        else if (result.StartsWith("fail"))
        {
            if (BillingonFailed_ != null)
            {
                BillingonFailed_(MarketErrorCode.CM_Failed);
            }
        }
    }

}
