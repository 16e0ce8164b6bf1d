/*
 * Holds a purchase's product id and receipt string and saves each under its own preference key.
 * Building with no arguments loads both back. GetCache repackages them under the "product_id" and
 * "receipt_data" keys that the hashtable constructor reads, so its output can be passed back in.
 * Whether a cache exists is judged by the product key alone, so the receipt may still be null.
 */
using UnityEngine;
using System.Collections;
using Telreto.FxR.Util;

namespace Telreto.FxR.Cache
{
	public class iOSPurchaseCache
	{
		private bool isInited = false;
		private string product_local_id = null;
		private string receipt = null;

		#region Constructor
		public iOSPurchaseCache()
		{
			Init();
		}
		
		public iOSPurchaseCache(Hashtable caching)
		{
			// The hashtable must not be null; a missing or non-string entry leaves that field null
			// before both are saved.
			if(caching["product_id"] != null) product_local_id = caching["product_id"] as string;
			if(caching["receipt_data"] != null) receipt = caching["receipt_data"] as string;			
			SaveStatus();
		}
		
		private void Init()
		{
			if(isInited)
			{
				return;
			}
			isInited = true;
			if(FxRPlayerPrefs.HasKey("iOSPurchaseCache.product_local_id"))
			{
				product_local_id = (string) FxRPlayerPrefs.GetString("iOSPurchaseCache.product_local_id", true);
			}
			if(FxRPlayerPrefs.HasKey("iOSPurchaseCache.receipt"))
			{
				receipt = (string) FxRPlayerPrefs.GetString("iOSPurchaseCache.receipt", true);
			}
		}
		#endregion
		

		#region SaveLoad
		private void SaveStatus()
		{
			FxRPlayerPrefs.SetString("iOSPurchaseCache.product_local_id", product_local_id, true, false);
			FxRPlayerPrefs.SetString("iOSPurchaseCache.receipt", receipt, true, false);
		}
		
		public Hashtable GetCache()
		{
			// Only the product key is checked, so the returned table can carry a null receipt.
			if(FxRPlayerPrefs.HasKey("iOSPurchaseCache.product_local_id"))
			{
				Hashtable t = new Hashtable();
				t.Add("product_id", product_local_id);
				t.Add("receipt_data", receipt);
				return t;
			}
			return null;
		}
		
		public static void RemoveCache()
		{
			if(FxRPlayerPrefs.HasKey("iOSPurchaseCache.product_local_id"))
			{
				FxRPlayerPrefs.DeleteKey("iOSPurchaseCache.product_local_id");
			}
			if(FxRPlayerPrefs.HasKey("iOSPurchaseCache.receipt"))
			{
				FxRPlayerPrefs.DeleteKey("iOSPurchaseCache.receipt");
			}
		}
		#endregion
	}
}
