/*
 * A persistent Unity component that fronts the game's store code. Start names its GameObject
 * "MarketManager", keeps it across scene loads, takes the UnionBillingBinding component on the
 * same object as its IMarketBinding, and calls Init on it. Every public method after that forwards
 * its arguments unchanged to that binding, so none may be called before Start has run. The static
 * Instance property finds the object by that name.
 */
using System;
using UnityEngine;


public class MarketManager : MonoBehaviour 
{
    static bool _didFindBefore;
    static MarketManager _instance;
    
    
    protected static String LookupName = "MarketManager";
    
    public static MarketManager Instance
    {
        get
        {
            // The search runs at most once. If it finds nothing, _didFindBefore stays true and
            // Instance returns null from then on, so the object must already be named
            // "MarketManager" before the first read.
            if (_instance == null && !_didFindBefore)
            {
                GameObject found = GameObject.Find(LookupName);
                _instance = found != null ? found.GetComponent<MarketManager>() : null;

                if (_instance == null)
                {
                    Debug.Log("Couldn't find GameObject: "+LookupName);
                }
                _didFindBefore = true;

                return _instance;
            }
            else
                return _instance;
        }
    }

    IMarketBinding _marketBinding;

    void Start ()
    {
        // The name matters because the bindings pass "MarketManager" to Java as the target of
        // their result callbacks, and UnionBillingBinding sits on this same object.
        // DontDestroyOnLoad keeps that target alive across scene loads.
        gameObject.name = LookupName;
        DontDestroyOnLoad(gameObject);
        _marketBinding = MakeMarketBinding();
        _marketBinding.Init();
    }


    public bool IsMarketAvailable ()
    {
        return _marketBinding.IsMarketAvailable();
    }

    public void RequestProductData (string[] identifiers, Action OnSucceed, Action OnFailed)
    {
        _marketBinding.RequestProductData (identifiers, OnSucceed, OnFailed);
    }

    public void PurchaseProduct(string identifier, Action<MarketPurchasePhase> OnPhasePassed, Action OnSucceed, Action<MarketErrorCode> OnFailed, string itemName, string itemPrice)
    {
        _marketBinding.PurchaseProduct (identifier, OnPhasePassed, OnSucceed, OnFailed, itemName, itemPrice);
    }

    public void InitResult(Action OnSucceed, Action<MarketErrorCode> OnFailed)
    {
        _marketBinding.InitResult(OnSucceed, OnFailed);
    }

    public void CrystalRestore(Action OnSucceed, Action OnFailed)
    {
        _marketBinding.CrystalRestore(OnSucceed, OnFailed);
    }

    public void PackageRestore(Action OnSucceed, Action<int> OnFailed)
    {
        _marketBinding.PackageRestore(OnSucceed, OnFailed);
    }
    public void ResurrectRestore(Action<int> OnSucceed, Action OnFailed)
    {
        _marketBinding.ResurrectRestore(OnSucceed, OnFailed);
    }

    public bool IsResurrectRestoreCheck()
    {
        return _marketBinding.IsResurrectRestoreCheck();
    }

    public bool IsPackageRestoreCheck()
    {
        return _marketBinding.IsPackageRestoreCheck();
    }

    public bool IsCrystalRestoreCheck()
    {
        return _marketBinding.IsCrystalRestoreCheck();
    }

    IMarketBinding MakeMarketBinding ()
    {
        // Returns null when no UnionBillingBinding is attached, in which case the Init call in
        // Start throws NullReferenceException.
        return gameObject.GetComponent<UnionBillingBinding>();
    }
}
