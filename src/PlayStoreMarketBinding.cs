/*
 * Connects the game to Google Play billing through the GoogleIAB plugin; Init subscribes private
 * handlers to GoogleIABManager events and starts the plugin with publicKey, and those events drive
 * everything after. A product-data request queries inventory and pushes the returned prices into
 * ShopStorage. It then replays each unconsumed purchase through the server's
 * "and_purchase_complete" API before reporting success, or, when the server config asks to skip
 * restore, just consumes those purchases. A new purchase arrives for verification, goes through
 * the same API, and on success its consume is requested before the caller's success callback
 * fires. The isComsuming flag, set at each consume request and cleared by its result event, keeps
 * consumes one at a time.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;



public class PlayStoreMarketBinding : MonoBehaviour, IMarketBinding
{
    /// <summary>
    /// Passed to GoogleIAB.init in Init, so it must be set before Init runs.
    /// </summary>
    public string publicKey;

    private Dictionary<string, string> idToPrice = new Dictionary<string, string>();

    /// <summary>
    /// Follows the billingSupported and billingNotSupported events and gates PurchaseProduct. It
    /// starts false, so a purchase requested before the plugin answers does nothing.
    /// </summary>
    private bool isAvail = false;
    /// <summary>
    /// True from each consumeProduct call until its succeeded or failed event arrives. Both
    /// coroutines wait on it so only one consume is outstanding at a time.
    /// </summary>
    private bool isComsuming = false;

    private Action _onProductDataSucceed;
    private Action _onProductDataFailed;
    private Action<MarketPurchasePhase> _onPurchasePhase;
    private Action _onPurchaseSucceed;
    private Action<MarketErrorCode> _onPurchaseFailed;

    #region implemented abstract members of MarketBinding

    private void OnPurchaseAvail()
    {
        Debug.Log("PlayStoreMarketBinding => GoogleIAB is Availiable");
        isAvail = true;
    }
    private void OnPurchaseNotAvail(string error)
    {
        Debug.Log("PlayStoreMarketBinding => GoogleIAB is Availiable");
        isAvail = false;
    }

    private void OnPurchaseListReceived(List<GooglePurchase> purchases, List<GoogleSkuInfo> skus)
    {
        Debug.Log("PlayStoreMarketBinding => OnPurchaseListReceived (skus count: " + skus.Count + " purchases not processed: " + purchases.Count + ")");
        idToPrice = new Dictionary<string, string>();
        
        // Currency is chosen from the first SKU only, before sorting. If its price text contains
        // the localized KRW text the shop uses "KRW", else the JPY text gives "JPY", otherwise
        // "USD". With no SKUs the shop's currency is left unchanged.
        if(skus.Count > 0) {
            if (skus[0].price.Contains(Telreto.FxR.TextManager.Instance["Shop.Currency.KRW"]))
                Telreto.FxR.ModelManager.Instance.ShopStorage.currency = "KRW";
            else if (skus[0].price.Contains(Telreto.FxR.TextManager.Instance["Shop.Currency.JPY"]))
                Telreto.FxR.ModelManager.Instance.ShopStorage.currency = "JPY";
            else
                Telreto.FxR.ModelManager.Instance.ShopStorage.currency = "USD";
        }

        // Sorts the event's SKU list in place, ascending by the integer StringUtil.GetInt reads
        // from each price string.
        skus.Sort((f1, f2) => StringUtil.GetInt(f1.price) - StringUtil.GetInt(f2.price));

        for (int i = 0; i < skus.Count; ++i)
        {
            // Dictionary.Add throws ArgumentException if two SKUs share a productId. idToPrice is
            // rebuilt from scratch on every inventory result.
            idToPrice.Add(skus[i].productId, skus[i].price);
            Debug.Log(skus[i].productId + ": " + skus[i].price);
        }

        Telreto.FxR.ModelManager.Instance.ShopStorage.ApplyMarketProductPrice(idToPrice);

        bool skipRestore = false;

        {
            Telreto.FxR.Common.MemoryKeyValueCache cache_ = Telreto.FxR.Api.ApiManager.Instance.Cache;
            if (cache_["config_purchase"] != null)
            {
                Hashtable table = cache_["config_purchase"] as Hashtable;
                // Restore is skipped only when the cached config_purchase table holds exactly the
                // string "Y" under playstore_skip_restore. A missing entry or any other value
                // keeps restore on.
                if (table["playstore_skip_restore"] != null && "Y".Equals(table["playstore_skip_restore"] as String))
                {
                    skipRestore = true;
                }
            }
        }

        if(!skipRestore)
        {
            if (purchases.Count > 0)
            {
                // Pending purchases are replayed one at a time from index 0. The last one's API
                // success calls OnRestoreComplete, which fires the product-data success callback.
                // With no pending purchases, success fires at once.
                RestorePurchase(purchases, 0);
            }
            else
            {
                OnRestoreComplete();
            }
        }
        else
        {
            Debug.Log("PlayStoreMarketBinding => Skipping restore");
            // Pending purchases are consumed here without going through the purchase API.
            SkipPurchaseButComsume(purchases);
        }
    }

    private void OnPurchaseListReceiveFailed(string error)
    {
        Debug.Log("PlayStoreMarketBinding => Market Error (Product Data): " + error);
        
        if (_onProductDataFailed != null)
        {
            _onProductDataFailed();
        }

        // Callbacks are cleared after either outcome so a later inventory event cannot fire the
        // callbacks of an earlier request.
        ClearProductDataActions();
    }

    private void OnRestoreComplete()
    {
        Debug.Log("PlayStoreMarketBinding => Restore Complete");

        if (_onProductDataSucceed != null)
        {
            _onProductDataSucceed();
        }

        ClearProductDataActions();

    }

    /// <summary>
    /// Init turns auto verification off, so each completed purchase arrives here with its raw JSON
    /// and signature. It goes to the server as a new purchase, with isRestore false and no
    /// follow-up action.
    /// </summary>
    private void OnNeedVerification(string purchaseData, string signature)
    {
        CallPurchaseApi(purchaseData, signature, null, false);
    }

    private void OnProductPurchased(GooglePurchase purchase)
    {       
        Debug.Log("PlayStoreMarketBinding => Purchased: " + purchase.productId + "(" + purchase.orderId + ")");
       
    }

    private void OnProductPurchaseFailed(string error)
    {      
        Debug.Log("PlayStoreMarketBinding => Market Error (Purchase Failed): " + error);

        if(_onPurchaseFailed != null)
        {
            // Every purchase failure, whatever its error text, is reported to the caller as
            // Canceled.
            _onPurchaseFailed(MarketErrorCode.Canceled);
        }
        ClearPurchaseActions();
    }
    
    private void OnApiCallSucceed(Hashtable datas, string productID, Action nextAction, bool isRestore)
    {
        Debug.Log("PlayStoreMarketBinding => OnApiCallSucceed: " + productID );      
        // Set before the consume request so a waiting restore or skip coroutine starts nothing new
        // until OnConsumePurchaseSucceed or OnConsumePurchaseFailed clears it.
        isComsuming = true;
        GoogleIAB.consumeProduct(productID);
        SendKakaoPaymentInfo(productID);

        // A new purchase fires and then clears the caller's purchase callbacks. A restore instead
        // runs nextAction, which either advances the restore chain or finishes it.
        if(isRestore == false)
        {
            if(_onPurchaseSucceed != null)
            {
                _onPurchaseSucceed();
            }
            ClearPurchaseActions();
        }
        else
        {
            if(nextAction != null)
            {
                nextAction();
            }
        }
    }

    private void OnApiCallFailed(int errorcode, string errormessage, Hashtable param, string productID, Action nextAction, bool isRestore)
    {
    }

    private void OnConsumePurchaseSucceed(GooglePurchase purchase)
    {
        Debug.Log("PlayStoreMarketBinding => Consumed ( ProductID: " + purchase.productId + " Order: " + purchase.orderId + ")");
        isComsuming = false;
    } 
    
    private void OnConsumePurchaseFailed(string error)
    {
        Debug.Log("PlayStoreMarketBinding => Market Error (Consume Failed): " + error);
        isComsuming = false;
    }

    private void ClearProductDataActions()
    {
        _onProductDataSucceed = null;
        _onProductDataFailed = null;
    }

    private void ClearPurchaseActions()
    {
        _onPurchasePhase = null;
        _onPurchaseSucceed = null;
        _onPurchaseFailed = null;
    }

    private void SkipPurchaseButComsume(List<GooglePurchase> purchases)
    {
        StartCoroutine(SkipPurchaseButComsumeCoroutine(purchases));
    }

    private IEnumerator SkipPurchaseButComsumeCoroutine(List<GooglePurchase> purchases)
    {
        // Each iteration waits, one frame per yield, until the previous consume has reported, then
        // requests the next consume.
        foreach(GooglePurchase tmp in purchases)
        {
            while(isComsuming)
            {
                yield return 1;
            }

            isComsuming = true;
            GoogleIAB.consumeProduct(tmp.productId);
        }
    }

    private void CallPurchaseApi(string purchaseData, string signature, Action nextVerify, bool isRestore)
    {
        Hashtable purchaseHashtable = MiniJSON.jsonDecode(purchaseData) as Hashtable;
        
        // The purchase JSON's productId is the store ID. ShopStorage maps it to the game's
        // ProductInfo, and that ProductInfo's ProductId is what the server receives.
        string marketProductID = purchaseHashtable["productId"] as string;
        Telreto.FxR.ShopStorage.ProductInfo info = Telreto.FxR.ModelManager.Instance.ShopStorage.ProductInfoByMarketId(marketProductID);
        // When no product matches, no API call is made and neither callback nor nextVerify runs. A
        // restore chain therefore stops at that purchase, and a new purchase gets no result.
        if(info != null)
        {           
            Telreto.FxR.Api.ApiManager.Instance.CallApi("and_purchase_complete", new Hashtable
            {
                { "product_id", info.ProductId }, 
                { "purchase_data", purchaseData },
                { "signature", signature }
            },
            delegate (Hashtable datas) 
            {
                OnApiCallSucceed(datas, marketProductID, nextVerify, isRestore);
            },
            delegate(int errorcode, string errormessage, Hashtable param) 
            {
                OnApiCallFailed(errorcode, errormessage, param, marketProductID, nextVerify, isRestore);
            });
        }
    }

    private void RestorePurchase(List<GooglePurchase> purchases, int tracker)
    {
        StartCoroutine(RestorePurchaseCoroutine(purchases, tracker));
    }
    
    private IEnumerator RestorePurchaseCoroutine(List<GooglePurchase> purchases, int tracker)
    {
        // Waits until any outstanding consume has reported, so the next server call and its
        // consume do not overlap it.
        while (isComsuming)
        {
            yield return 1;
        }


        // tracker + 1 == Count marks the last purchase. With three purchases, indices 0 and 1 pass
        // a delegate that restarts the coroutine at the next index, and index 2 passes
        // OnRestoreComplete.
        if (tracker + 1 != purchases.Count)
        {
            Debug.Log("PlayStoreMarketBinding => RestorePurchase :" + purchases[tracker].productId);
            CallPurchaseApi(purchases[tracker].originalJson, purchases[tracker].signature, delegate() {
                RestorePurchase(purchases, ++tracker);
            }, true);
        }
        else
        {
            Debug.Log("PlayStoreMarketBinding => RestorePurchase :" + purchases[tracker].productId);
            CallPurchaseApi(purchases[tracker].originalJson, purchases[tracker].signature, OnRestoreComplete, true);
        }
    }

    [Obsolete]
    private void SendKakaoPaymentInfo(string productId)
    {
    }

    public void Init()
    {
        GoogleIABManager.billingSupportedEvent += OnPurchaseAvail;
        GoogleIABManager.billingNotSupportedEvent += OnPurchaseNotAvail;
        GoogleIABManager.queryInventorySucceededEvent += OnPurchaseListReceived;
        GoogleIABManager.queryInventoryFailedEvent += OnPurchaseListReceiveFailed;
        GoogleIABManager.purchaseCompleteAwaitingVerificationEvent += OnNeedVerification;
        GoogleIABManager.purchaseSucceededEvent += OnProductPurchased;
        GoogleIABManager.purchaseFailedEvent += OnProductPurchaseFailed;
        GoogleIABManager.consumePurchaseSucceededEvent += OnConsumePurchaseSucceed;
        GoogleIABManager.consumePurchaseFailedEvent += OnConsumePurchaseFailed;

        // Handlers are attached before GoogleIAB.init. Calling Init a second time would attach
        // each handler twice.
        GoogleIAB.setAutoVerifySignatures(false);
        GoogleIAB.init(publicKey);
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

    public bool IsMarketAvailable()
    {
        return isAvail;
    }
    public void RequestProductData(string[] identifiers, Action onSucceed, Action onFailed)
    {
        Debug.Log("PlayStoreMarketBinding => RequestProductData");
        _onProductDataSucceed = onSucceed;
        _onProductDataFailed = onFailed;
        GoogleIAB.queryInventory(identifiers);
    }

    public void PurchaseProduct(string identifier, Action<MarketPurchasePhase> onPhase, Action onSucceed, Action<MarketErrorCode> onFailed, string itemName, string itemPrice)
    {       
        Debug.Log("PlayStoreMarketBinding => PurchaseProduct");
        _onPurchasePhase = onPhase;
        _onPurchaseSucceed = onSucceed;
        _onPurchaseFailed = onFailed;

        // When billing is not available, no request is made and the stored callbacks stay unfired.
        if (isAvail)
        {
            GoogleIAB.purchaseProduct(identifier);
        }
    }

    #endregion
}
