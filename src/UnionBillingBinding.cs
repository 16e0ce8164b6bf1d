/*
 * Drives a Java-side billing manager that selects one of several stores at run time. Init fetches
 * the Java singleton. InitResult stores the init callbacks and starts the manager, whose answer
 * reaches OnUnionBillingInitResult and sets isCurrentStore. PurchaseProduct then stores the
 * billing callbacks and picks the Java payment call by that store name, naming a result method on
 * the "MarketManager" GameObject. Each result method maps the returned string onto the stored
 * callbacks; on success it reports the charge with the shop's current order ID when CPIManager
 * says it is initialized.
 */
using System;
using UnityEngine;

/// <summary>
/// 具体的实现
/// </summary>
public class UnionBillingBinding : MonoBehaviour, IMarketBinding
{

    private AndroidJavaObject unionBillingObject;

    //声明成功和败失的回调函数
    System.Action InitonSuccess_ = null;
    /// <summary>
    /// Init callbacks are kept apart from billing callbacks, so a purchase cannot replace them
    /// while init is pending. Each pair is overwritten by the next InitResult or PurchaseProduct
    /// and is not cleared after use.
    /// </summary>
    System.Action<MarketErrorCode> InitonFailed_ = null;

    System.Action BillingonSuccess_ = null;
    System.Action<MarketErrorCode> BillingonFailed_ = null;

    /// <summary>
    /// The store name comes from the init result. It is empty until a successful init and reset to
    /// empty on failure or cancel, and while empty PurchaseProduct falls through to the generic
    /// DoBilling call.
    /// </summary>
    string isCurrentStore = string.Empty;

    #region implemented abstract members of MkManager

    public void Init()
    {
        // Attaches the calling thread to the JVM before any JNI use. unionBillingObject is
        // assigned only here, so every later method depends on Init having run.
        AndroidJNI.AttachCurrentThread();

        AndroidJavaClass class_2 = new AndroidJavaClass("com.cyletix.unionbillingplugin.UnionBillingManager");
        unionBillingObject = class_2.CallStatic<AndroidJavaObject>("getInstance");
        
    }


    public void InitResult(Action onSucced, Action<MarketErrorCode> onFailed)
    {
        InitonSuccess_ = onSucced;
        InitonFailed_ = onFailed;
        // The outcome arrives later, as a string, at OnUnionBillingInitResult.
        unionBillingObject.Call("initBillingManager");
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

    public bool IsMarketAvailable()
    {
        return true;
    }

    public void RequestProductData(string[] identifiers, Action onSucceed, Action onFailed)
    {

    }

    public void PurchaseProduct(string identifier, Action<MarketPurchasePhase> onPhase, Action onSucceed, Action<MarketErrorCode> onFailed, string itemName, string itemPrice)
    {
        BillingonSuccess_ = onSucceed;
        BillingonFailed_ = onFailed;
        // Store names are compared exactly and case-sensitively. Each branch names a different
        // result method, so which handler runs depends on the store chosen at init.
        if (isCurrentStore.Equals("chinamobile"))
        {
            unionBillingObject.Call("CMDoBilling", true, true, identifier, "MarketManager", "OnUnionBillingChinaMobileBillingResult");
        }
        else if (isCurrentStore.Equals("chinamobilemm"))
        {
            unionBillingObject.Call("purchaseByMMBilling", identifier, "MarketManager", "OnUnionBillingOnChinaMobileMMBillingResult");
        }
        else if (isCurrentStore.Equals("chinatelecomofficial"))
        {
            unionBillingObject.Call("PayUnionBillingChinaTelecom", identifier, "MarketManager", "OnUnionBillingChinaTelecomBillingResult");
        }
        else if (isCurrentStore.Equals("chinaunicomofficial"))
        {
            // "key|id" splits into productKey "key" and productID "id". An identifier with no '|'
            // makes temp[1] throw IndexOutOfRangeException.
            string[] temp = identifier.Split(new char[] { '|' });
            string productKey = temp[0];
            string productID = temp[1];

            unionBillingObject.Call("PayUnionBillingChinaUnicom",
                false, true, productID, string.Empty, itemName, itemPrice, productKey, "MarketManager", "OnUnionBillingChinaUnicomBillingResult");
        }
        else
        {
            // Unlike the other branches, this call names no GameObject or method to reply to.
            unionBillingObject.Call("DoBilling", identifier, string.Empty);
        }
    }

    public void OnUnionBillingInitResult(string result)
    {
        if (result.StartsWith("success"))
        {
            //on success, the store name is passed
            string[] temp = result.Split(new char[] { '|' });
            // A success result carries the store name after a '|', so "success|chinamobilemm" sets
            // isCurrentStore to "chinamobilemm". A success string with no '|' makes temp[1] throw
            // before any callback runs.
            isCurrentStore = temp[1];
            Telreto.FxR.ModelManager.Instance.ShopStorage.currentStoreName = isCurrentStore;

            if (InitonSuccess_ != null)
            {
                // The caller's success callback runs before the store-specific initialization
                // calls below are issued.
                InitonSuccess_();
            }

            // Only three store names get a further init call here. "chinatelecomofficial" and
            // unrecognized names get none.
            if (isCurrentStore.Equals("chinamobile"))
            {
                unionBillingObject.Call("InitCMBilling");
            }
            else if (isCurrentStore.Equals("chinaunicomofficial"))
            {
                string cpID = "YOUR_CP_ID";
                string cpCode = "YOUR_CP_CODE";
                string appID = "YOUR_APP_ID";
                unionBillingObject.Call("InitUnionBillingChinaUnicom",
                    appID, cpCode, cpID, "示例信息技术有限公司", "000-00000000", "幻影骑士团", "uid");
            }
            else if (isCurrentStore.Equals("chinamobilemm"))
            {
                string appID = "YOUR_MM_APP_ID";
                string appKey = "YOUR_MM_APP_KEY";
                // The answer to this init goes to OnUnionBillingOnChinaMobileMMInitResult, which
                // only logs it in debug builds.
                unionBillingObject.Call("initMMBilling", appID, appKey, "MarketManager", "OnUnionBillingOnChinaMobileMMInitResult");
            }

        }
        else if (result.StartsWith("fail"))
        {
            //on fail, we treat it as no store available for consistency
            isCurrentStore = string.Empty;
            Telreto.FxR.ModelManager.Instance.ShopStorage.currentStoreName = isCurrentStore;

            if (InitonFailed_ != null)
            {
                // Any result starting with "fail" reports CM_Failed. Every string matching neither
                // prefix, empty included, reports Canceled in the branch below.
                InitonFailed_(MarketErrorCode.CM_Failed);
            }
        }
        else
        {
            //on cancel, we treat it as no store available for consistency
            isCurrentStore = string.Empty;
            Telreto.FxR.ModelManager.Instance.ShopStorage.currentStoreName = isCurrentStore;

            if (InitonFailed_ != null)
            {
                InitonFailed_(MarketErrorCode.Canceled);
            }
        }
    }

    public void OnUnionBillingBillingResult(string result)
    {
        // A "success" prefix succeeds, and a "fail" prefix, which also covers "failed", gives
        // CM_Failed. Any other string, empty included, gives Canceled.
        // OnUnionBillingChinaMobileBillingResult applies the same mapping.
        if (result.StartsWith("success"))
        {
            if (BillingonSuccess_ != null)
            {
                if (CPIManager.Instance.GetTalkingDataInitState()) //talkingdataSDK 如果初始化成功，进入如下
                    TDGAVirtualCurrency.OnChargeSuccess(Telreto.FxR.ModelManager.Instance.ShopStorage.GetCurrentTalkingDataOrderID());
                BillingonSuccess_();
            }
        }
        else if (result.StartsWith("fail"))
        {
            if (BillingonFailed_ != null)
                BillingonFailed_(MarketErrorCode.CM_Failed);
        }
        else
        {
            if (BillingonFailed_ != null)
                BillingonFailed_(MarketErrorCode.Canceled);
        }
    }

    public void OnUnionBillingChinaMobileBillingResult(string result)
    {
        if (result.StartsWith("success"))
        {
            if (BillingonSuccess_ != null)
            {
                if (CPIManager.Instance.GetTalkingDataInitState()) //talkingdataSDK 如果初始化成功，进入如下
                    TDGAVirtualCurrency.OnChargeSuccess(Telreto.FxR.ModelManager.Instance.ShopStorage.GetCurrentTalkingDataOrderID());
                BillingonSuccess_();
            }
        }
        else if (result.StartsWith("fail"))
        {
            if (BillingonFailed_ != null)
                BillingonFailed_(MarketErrorCode.CM_Failed);
        }
        else
        {
            if (BillingonFailed_ != null)
                BillingonFailed_(MarketErrorCode.Canceled);
        }
    }

    public void OnUnionBillingOnChinaMobileMMInitResult(string result)
    {
        if (Debug.isDebugBuild)
            Debug.Log("china mobile mm init result : " + result);
    }

    public void OnUnionBillingOnChinaMobileMMBillingResult(string result)
    {
        if (Debug.isDebugBuild)
            Debug.Log("china mobile mm billing result : " + result);
        // Unlike the other handlers, a string starting with neither "success" nor "fail" fires no
        // callback here.
        if (result.StartsWith("success"))
        {
            if (BillingonSuccess_ != null)
            {
                if (CPIManager.Instance.GetTalkingDataInitState()) //talkingdataSDK 如果初始化成功，进入如下
                    TDGAVirtualCurrency.OnChargeSuccess(Telreto.FxR.ModelManager.Instance.ShopStorage.GetCurrentTalkingDataOrderID());
                BillingonSuccess_();
            }
        }
        else if (result.StartsWith("fail"))
        {
            if (BillingonFailed_ != null)
                BillingonFailed_(MarketErrorCode.CM_Failed);
        }
    }


    public void OnUnionBillingChinaUnicomBillingResult(string result)
    {
        // "success_sms" and "success_3rdpay" both succeed, "failed" and "otherpay" give CM_Failed,
        // and "cancel" gives Canceled. Any other string fires nothing.
        if (result.StartsWith("success_sms"))
        {
            if (BillingonSuccess_ != null)
            {
                if (CPIManager.Instance.GetTalkingDataInitState()) //talkingdataSDK 如果初始化成功，进入如下
                    TDGAVirtualCurrency.OnChargeSuccess(Telreto.FxR.ModelManager.Instance.ShopStorage.GetCurrentTalkingDataOrderID());
                BillingonSuccess_();
            }
        }
        else if (result.StartsWith("success_3rdpay"))
        {
            if (BillingonSuccess_ != null)
            {
                if (CPIManager.Instance.GetTalkingDataInitState()) //talkingdataSDK 如果初始化成功，进入如下
                    TDGAVirtualCurrency.OnChargeSuccess(Telreto.FxR.ModelManager.Instance.ShopStorage.GetCurrentTalkingDataOrderID());
                BillingonSuccess_();
            }
        }
        else if (result.StartsWith("failed"))
        {
            if (BillingonFailed_ != null)
                BillingonFailed_(MarketErrorCode.CM_Failed);
        }
        else if (result.StartsWith("cancel"))
        {
            if (BillingonFailed_ != null)
                BillingonFailed_(MarketErrorCode.Canceled);
        }
        else if (result.StartsWith("otherpay"))
        {
            if (BillingonFailed_ != null)
                BillingonFailed_(MarketErrorCode.CM_Failed);
        }
    }

    public void OnUnionBillingChinaTelecomBillingResult(string result)
    {
        // A string that starts with none of "success", "failed" or "cancel" fires no callback.
        if (result.StartsWith("success"))
        {
            if (BillingonSuccess_ != null)
            {
                if (CPIManager.Instance.GetTalkingDataInitState()) //talkingdataSDK 如果初始化成功，进入如下
                    TDGAVirtualCurrency.OnChargeSuccess(Telreto.FxR.ModelManager.Instance.ShopStorage.GetCurrentTalkingDataOrderID());
                BillingonSuccess_();
            }
        }
        else if (result.StartsWith("failed"))
        {
            if (BillingonFailed_ != null)
                BillingonFailed_(MarketErrorCode.CM_Failed);
        }
        else if (result.StartsWith("cancel"))
        {
            if (BillingonFailed_ != null)
                BillingonFailed_(MarketErrorCode.Canceled);
        }
    }

    #endregion
}
