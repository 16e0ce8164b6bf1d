namespace Telreto.FxR
{
	/// <summary>
	/// "ProductType" of an entry in a package's contents; OfflineManager.BuyPackage grants type 2 as
	/// a character and type 3 as a weapon.
	/// </summary>
	public enum PurchaseProductType
	{
		CHARACTER = 2,
		WEAPON = 3
	}
}
