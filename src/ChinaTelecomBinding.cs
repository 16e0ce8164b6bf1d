/*
 * Implements IMarketBinding for one carrier payment path. PurchaseProduct keeps the caller's
 * success and failure callbacks and asks the Java object to pay. It passes the GameObject name
 * "MarketManager" and the method name OnChinaTelecomBillingResult, so the outcome can come back as
 * a string. Every other member is an empty or fixed-value stub: the market is always reported
 * available and every restore check returns false.
 */
using System;
using UnityEngine;

/// <summary>
/// 具体的实现
/// </summary>
public class ChinaTelecomBinding : MonoBehaviour, IMarketBinding
{
    private AndroidJavaObject ChinaTelecomObject;


    //声明成功和败失的回调函数
    System.Action onSuccess_ = null;
    System.Action<MarketErrorCode> onFailed_ = null;

    #region implemented abstract members of MkManager

    void Awake()
    {
    }

    public void Init()
    {

    }


    public bool IsMarketAvailable()
    {
        return true;
    }

    public void InitResult(Action onSucced, Action<MarketErrorCode> onFailed)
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

    public bool IsCrystalRestoreCheck()
    {
        return false;
    }

    public void CrystalRestore(Action OnSucceed, Action OnFailed)
    {
    }

    public void PackageRestore(Action OnSucceed, Action<int> OnFailed)
    {
    }
    public void ResurrectRestore(Action<int> OnSucceed, Action OnFailed)
    {
    }

    public void RequestProductData(string[] identifiers, Action onSucceed, Action onFailed)
    {
    }

    public void PurchaseProduct(string identifier, Action<MarketPurchasePhase> onPhase, Action onSucceed, Action<MarketErrorCode> onFailed, string itemName, string itemPrice)
    {

        // Only the latest purchase's callbacks are kept. Each call overwrites them and they are
        // not cleared after a result, so any result reaches whichever purchase was started last.
        onSuccess_ = onSucceed;
        onFailed_ = onFailed;
        ChinaTelecomObject.Call("Pay", identifier , "MarketManager", "OnChinaTelecomBillingResult");

    }

    public void OnChinaTelecomBillingResult(string result)
    {

        if (Debug.isDebugBuild)
            Debug.Log("BillingResult=" + result);
        // The result is matched by prefix, in order. "success..." fires success, "failed..." maps
        // to CM_Failed and "cancel..." maps to Canceled. Any other string, including an empty one,
        // fires nothing.
        if (result.StartsWith("success"))
        {
            if (onSuccess_ != null)
            {
                // The charge is reported with the shop's current order ID only when a success
                // callback exists and CPIManager reports its init state as true.
                if (CPIManager.Instance.GetTalkingDataInitState()) //talkingdataSDK 如果初始化成功，进入如下
                    TDGAVirtualCurrency.OnChargeSuccess(Telreto.FxR.ModelManager.Instance.ShopStorage.GetCurrentTalkingDataOrderID());
                onSuccess_();
            }
        }
        else if (result.StartsWith("failed"))
        {
            if (onFailed_ != null)
                onFailed_(MarketErrorCode.CM_Failed);
        }
        else if (result.StartsWith("cancel"))
        {
            if (onFailed_ != null)
                onFailed_(MarketErrorCode.Canceled);
        }
    }

    #endregion
}
