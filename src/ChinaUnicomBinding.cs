/*
 * Implements IMarketBinding for a purchase path whose product identifier packs two values.
 * PurchaseProduct stores the caller's callbacks, splits the identifier, and hands the pieces, with
 * the item name and price, to the Java object's Pay method. It names the GameObject
 * "MarketManager" and the method OnChinaUnicomBillingResult as the place the result string comes
 * back. OnChinaUnicomBillingResult maps that string onto the stored success or failure callback.
 * The remaining interface members are stubs: the market is reported available and every restore
 * check returns false.
 */
using System;
using UnityEngine;

/// <summary>
/// 具体的实现
/// </summary>
public class ChinaUnicomBinding : MonoBehaviour, IMarketBinding
{
    const string cpID = "YOUR_CP_ID";
    const string cpCode = "YOUR_CP_CODE";
    const string appID = "YOUR_APP_ID";
    const string PaymentKey = "YOUR_PAYMENT_KEY";

    private AndroidJavaObject ChinaUnicomObject;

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
        if (Debug.isDebugBuild)
            Debug.Log("unicom purchase start");
        // These callbacks overwrite those of any earlier purchase and stay stored after its result
        // arrives.
        onSuccess_ = onSucceed;
        onFailed_ = onFailed;

        // The identifier must hold a '|'. "key|id" gives productKey "key" and productID "id".
        // Without a '|', temp[1] throws IndexOutOfRangeException, and any text after a second '|'
        // is ignored.
        string[] temp = identifier.Split(new char[] { '|' });
        string productKey = temp[0];
        string productID = temp[1];

        // The ID and key go to Pay together with two leading boolean flags, an empty string, and
        // the display name and price. The last two arguments name the GameObject and method that
        // receive the reply.
        ChinaUnicomObject.Call("Pay", false, true, productID, string.Empty, itemName, itemPrice, productKey, "MarketManager", "OnChinaUnicomBillingResult");

        if (Debug.isDebugBuild)
            Debug.Log("unicom purchase finish");
    }

    public void OnChinaUnicomBillingResult(string result)
    {
        if (Debug.isDebugBuild)
            Debug.Log("BillingResult : " + result);

        // "success_sms" and "success_3rdpay" both count as success and run the same charge report
        // and success callback. "failed" and "otherpay" both map to CM_Failed, "cancel" maps to
        // Canceled, and any other string fires nothing.
        if (result.StartsWith("success_sms"))
        {
            if (onSuccess_ != null)
            {
                if (CPIManager.Instance.GetTalkingDataInitState()) //talkingdataSDK 如果初始化成功，进入如下
                    TDGAVirtualCurrency.OnChargeSuccess(Telreto.FxR.ModelManager.Instance.ShopStorage.GetCurrentTalkingDataOrderID());
                onSuccess_();
            }
        }
        else if (result.StartsWith("success_3rdpay"))
        {
            if (onSuccess_ != null)
            {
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
        else if (result.StartsWith("otherpay"))
        {
            if (onFailed_ != null)
                onFailed_(MarketErrorCode.CM_Failed);
        }
    }

    #endregion
}
