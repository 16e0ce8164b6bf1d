/*
 * Declares the market operations that a platform store binding must supply: initialization and
 * availability checks, product data requests, purchases, and three restore flows. Results come
 * back through callbacks, with purchase progress reported as MarketPurchasePhase values and
 * failures as MarketErrorCode values.
 */
using System;

public interface IMarketBinding {
	void Init ();
	bool IsMarketAvailable ();
	void RequestProductData (string[] identifiers, Action onSucceed, Action onFailed);
	void PurchaseProduct (string identifier, Action<MarketPurchasePhase> onPhase, Action onSucceed, Action<MarketErrorCode> onFailed, string itemName, string itemPrice);

	void InitResult (Action onSucced, Action<MarketErrorCode> onFailed);

	void CrystalRestore(Action OnSucceed, Action OnFailed);

	void PackageRestore(Action OnSucceed, Action<int> OnFailed);

	void ResurrectRestore(Action<int> OnSucceed, Action OnFailed);

	bool IsResurrectRestoreCheck();

	bool IsPackageRestoreCheck();

	bool IsCrystalRestoreCheck();
}
