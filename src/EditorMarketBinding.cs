/*
 * Gives an IMarketBinding with no store behind it. It reports the market available and completes
 * every product-data request at once. It fails every purchase immediately with
 * MarketErrorCode.Unknown, so purchase flows can run without a device.
 */
using System;
using UnityEngine;


public class EditorMarketBinding : MonoBehaviour, IMarketBinding
{
    #region implemented abstract members of MkManager
    public void Init ()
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

    public void RequestProductData (string[] identifiers, Action onSucceed, Action onFailed)
    {
        // onSucceed is invoked synchronously, before this method returns, so a null callback
        // throws NullReferenceException. onFailed is never used here.
        onSucceed();
    }

    public void PurchaseProduct(string indentifier, Action<MarketPurchasePhase> onPhasePassed, Action onSucceed, Action<MarketErrorCode> onFailed, string itemName, string itemPrice)
    {
       
        onFailed(MarketErrorCode.Unknown);
    }
    #endregion
}
