/*
 * Market binding for an Android carrier billing path, where most queries return fixed answers and
 * the restore and product-data methods are empty. A purchase stores its callbacks, then asks the
 * CmBillingAndroid singleton to bill the item and report to OnChinaMobileBillingResult on the
 * object named MarketManager. That handler parses the status and fires the matching stored
 * callback, so PurchaseProduct must run before a result arrives.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

public class ChinaMobileBinding : MonoBehaviour, IMarketBinding {
	
	/// <summary>
	/// Kept between PurchaseProduct and the asynchronous result; each purchase overwrites them, so
	/// only the latest request's callbacks are reached.
	/// </summary>
	private Action onSuccess_;
	private Action<MarketErrorCode> onFailed_;

    void Awake()
    {
    }

    public void Init()
    {
    }

    static Dictionary<string, int> abn = null;

	public bool IsMarketAvailable() {
		return true;
	}

	public void InitResult(Action onSucced, Action<MarketErrorCode> onFailed) {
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

    public void ResurrectRestore(Action<int> OnSucceed, Action OnFailed) {
       
    }

	// Product Data Requests
	
	public void RequestProductData(string[] identifiers, Action onSucceed, Action onFailed) {
	}
	
	// Purchase
	
	public void PurchaseProduct(string identifier, Action<MarketPurchasePhase> onPhase, Action onSucceed, Action<MarketErrorCode> onFailed, string itemName, string itemPrice) {
        onSuccess_ = onSucceed;
		onFailed_ = onFailed;
        CmBillingAndroid.Instance.DoBilling(true,true,identifier, string.Empty, "MarketManager", "OnChinaMobileBillingResult");
	}

    public void OnChinaMobileBillingResult(string result)
    {
        if (Debug.isDebugBuild)
        {
            Debug.Log("BillingResult=" + result);
        }

        // The status code is the second '|'-separated field, so the result must contain at least
        // one '|'; for "abc|3", pieces[1] is "3" and the purchase reports Canceled.
        string[] pieces = result.Split('|');
        switch (pieces[1])
        {
            // Status "0" fires neither callback, so the caller hears nothing for it.
            case "0":
                break;
            case "3":
                if (onFailed_ != null)
                {
                    onFailed_(MarketErrorCode.Canceled);
                }
                break;
            case "2":
                if (onFailed_ != null)
                {
                    onFailed_(MarketErrorCode.CM_Failed);
                }
                break;
            case "1":
                if (onSuccess_ != null)
                {
                    // The charge is reported to TalkingData, with the shop storage's current order
                    // ID, only when its SDK is initialised and before the success callback runs.
                    if (CPIManager.Instance.GetTalkingDataInitState())
                    {
                        TDGAVirtualCurrency.OnChargeSuccess(
                            Telreto.FxR.ModelManager.Instance.ShopStorage.GetCurrentTalkingDataOrderID());
                    }
                    onSuccess_();
                }
                break;
        }
    }
}
