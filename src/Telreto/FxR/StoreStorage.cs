/*
 * Keeps the shop catalogue as per-category dictionaries of ProductInfo keyed by ProductId. Init
 * subscribes OnShopChanged to the API cache key "ProductType". On each change it picks the
 * dictionary that matches the type string, and RegisterShopInfo rebuilds that dictionary from the
 * cached "ProductList" and raises events. NeedMarketData and NeedMarketIds collect store ids for
 * real-money products, and ApplyMarketProductPrice clears their pending flag. The class also
 * builds order ids from the device id and current time and picks a sale shop index from balances;
 * TestStorage holds debug tile selection state.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Globalization;
using System.Collections.Generic;
using Telreto.FxR.Api;
using Telreto.FxR.Common;
using Telreto.FxR.Util;

namespace Telreto.FxR
{
	public class ShopStorage	: StorageBase
	{
		public string						currency;

		public bool							IsShopInfoLoaded;
		public int							SaleShopIndex;
		private string 						TalkingDataOrderID = string.Empty;
		private string 						TalkingDataAppCpaOrderID = string.Empty;
		private string ChinaUnicomOrderID = string.Empty;
		public Action<Dictionary<string, string>> OnShopPurchaseListInfoChanged;
		public string currentStoreName = string.Empty;

		#region IOS Heartbeat Flag Variables
		/// <summary>
		/// Init sets this to false, so the initial true lasts only until Init runs.
		/// </summary>
		public bool SaleShopOpenAble = true;
		#endregion

		/// <summary>
		/// The server sends the price type as an integer; the ProductInfo constructor maps 0, 1 and
		/// 12 to these members.
		/// </summary>
		public enum PriceType
		{
			Money,
			Cash,
			RealMoney
		}

		/// <summary>
		/// One product parsed from a server Hashtable; ProductIdx, ProductType, ProductId,
		/// AwardType, Amount, Price and PriceType must be present, since a missing key yields null
		/// and its ToString call throws.
		/// </summary>
		[System.Serializable]
		public class ProductInfo
		{
			public int 				ProductIdx;
			public string 			ProductType;
			public string 			ProductId;
			public string 			AwardType;
			public int 				ModDate;
			public int 				Amount;

			public PriceType 		PriceType;
			public double 			Price;
			public string 			PriceText;
			public string 			RibbonText;
			public int 				BonusAmount;

			/// <summary>
			/// A product without the store-specific DirectPayment key keeps this value, so several
			/// products can share MarketId "0".
			/// </summary>
			public string 			MarketId 					= "0";
			//0 means that it is Not for an item based on real money

			public bool				NeedMarketData;

			public ProductInfo(Hashtable hashtable)
			{
				ProductIdx											= int.Parse(hashtable["ProductIdx"].ToString());
				ProductType											= hashtable["ProductType"] as string;
				ProductId											= hashtable["ProductId"] as string;
				AwardType											= hashtable["AwardType"] as string;
				Amount												= int.Parse(hashtable["Amount"].ToString());

				this.BonusAmount 									= 0;
				if (hashtable.ContainsKey("BonusAmount"))
					this.BonusAmount 								= int.Parse(hashtable["BonusAmount"].ToString());

				if (hashtable.ContainsKey("RibbonText"))
					this.RibbonText									= hashtable["RibbonText"] as string;
				
				// The MarketId key depends on currentStoreName read through ModelManager's
				// ShopStorage, so the store name must be set before products are parsed; e.g.
				// "chinatelecomofficial" reads only DirectPaymentTelecom and ignores
				// DirectPayment.
				if(ModelManager.Instance.ShopStorage.currentStoreName.Equals("chinamobilemm"))
				{
					if(hashtable.ContainsKey("DirectPaymentMobileMM"))
						this.MarketId 								= hashtable["DirectPaymentMobileMM"] as string;
				}
				else if(ModelManager.Instance.ShopStorage.currentStoreName.Equals("chinatelecomofficial"))
				{
					if(hashtable.ContainsKey("DirectPaymentTelecom"))
						this.MarketId 								= hashtable["DirectPaymentTelecom"] as string;
				}
				else if(ModelManager.Instance.ShopStorage.currentStoreName.Equals("chinaunicomofficial"))
				{
					if(hashtable.ContainsKey("DirectPaymentUnicom"))
						this.MarketId 								= hashtable["DirectPaymentUnicom"] as string;
				}
				else
				{
					if (hashtable.ContainsKey("DirectPayment")) 			// if it is null then it is not for currency based item
						this.MarketId 									= hashtable["DirectPayment"] as string;
				}
				

				// double.Parse without a culture argument uses the current culture.
				Price											= double.Parse(hashtable["Price"].ToString());
				int priceType									= int.Parse(hashtable["PriceType"].ToString());

				// A code other than 0, 1 or 12 leaves PriceType at its enum default, Money,
				// because the field is never assigned.
				if (priceType == 0)
					PriceType									= PriceType.Money;
				else if (priceType == 1)
					PriceType									= PriceType.Cash;
				else if (priceType == 12)
					PriceType									= PriceType.RealMoney;
				
				if (PriceType == PriceType.RealMoney) {
					// Real-money prices always show two decimals with the current culture's
					// separator, e.g. 5 becomes "5.00"; other prices use invariant formatting, so
					// 300 stays "300".
					PriceText									= string.Format("{0:f2}", Price);
					// The product now waits for a store price; ApplyMarketProductPrice clears this
					// flag.
					NeedMarketData								= true;
				}
				else {
					PriceText 									= Price.ToString(CultureInfo.InvariantCulture);
					NeedMarketData								= false;
				}
			}
		}


		/// <summary>
		/// Each dictionary holds one category and is filled only by RegisterShopInfo. The fields
		/// are readonly, but their contents are replaced on every refresh.
		/// </summary>
		public readonly Dictionary<string, ProductInfo> ItemProducts				= new Dictionary<string, ProductInfo>();
		public readonly Dictionary<string, ProductInfo> ApProducts 					= new Dictionary<string, ProductInfo>();
		public readonly Dictionary<string, ProductInfo> MoneyProducts 				= new Dictionary<string, ProductInfo>();
		public readonly Dictionary<string, ProductInfo> GotchaProducts				= new Dictionary<string, ProductInfo>();
		public readonly Dictionary<string, ProductInfo> CashProducts 				= new Dictionary<string, ProductInfo>();
		public readonly Dictionary<string, ProductInfo> RefreshProducts 			= new Dictionary<string, ProductInfo>();
		public readonly Dictionary<string, ProductInfo> WeaponInvenAddProducts 		= new Dictionary<string, ProductInfo>();
		public readonly Dictionary<string, ProductInfo> CharacterInvenAddProducts 	= new Dictionary<string, ProductInfo>();
		public readonly Dictionary<string, ProductInfo> OpChangeProducts			= new Dictionary<string, ProductInfo>();
		public readonly Dictionary<string, ProductInfo> SummonStoneGoldProducts 	= new Dictionary<string, ProductInfo>();
		public readonly Dictionary<string, ProductInfo> SummonStoneSilverProducts 	= new Dictionary<string, ProductInfo>();
		public readonly Dictionary<string, ProductInfo> SummonStoneRubyProducts		= new Dictionary<string, ProductInfo>();

		public readonly Dictionary<string, ProductInfo> DirectPaymentProducts 		= new Dictionary<string, ProductInfo>();
		public readonly Dictionary<string, ProductInfo> AchievementCompleteProducts	= new Dictionary<string, ProductInfo>();
		public readonly Dictionary<string, ProductInfo> QuestChangeProducts			= new Dictionary<string, ProductInfo>();
		public readonly Dictionary<string, ProductInfo> RevivalProducts				= new Dictionary<string, ProductInfo>();
		public readonly Dictionary<string, ProductInfo> TeleportProducts			= new Dictionary<string, ProductInfo>();

		/// <summary>
		/// OnShopInfoChanged fires after any category refresh and after market prices are applied.
		/// The narrower events fire only for categories passed to RegisterShopInfo with a callback.
		/// </summary>
		public event Action OnShopInfoChanged;
		public event Action OnShopItemInfoChanged;
		public event Action OnShopApInfoChanged;
		public event Action OnShopGotchaInfoChanged;
		public event Action OnShopMoneyInfoChanged;
		public event Action OnShopCashInfoChanged;
		public event Action OnShopQuestInfoChanged;

		/// <summary>
		/// Linear search of CashProducts that returns the first product whose MarketId equals the
		/// argument, or null.
		/// </summary>
		public ProductInfo SearchCashProductsByInfo(string product_info) {
			foreach (var entry in CashProducts)
			{
				if (entry.Value.MarketId == product_info)
				{
					return entry.Value;
				}
			}

			return null;
		}

		/// <summary>
		/// OnShopChanged is the only caller of RegisterShopInfo, so no category dictionary fills
		/// until this subscription exists.
		/// </summary>
		public override void Init()
		{
			base.Init();

			MemoryKeyValueCache cache			= ApiManager.Instance.Cache;
			cache.Register(OnShopChanged, "ProductType");

			#region IOS Heartbeat Flag
			SaleShopOpenAble = false;
			#endregion
		}

		public void OnDestroy()
		{
			// The guard covers the manager or its cache already being gone during teardown.
			var	apiManager	= Telreto.FxR.Api.ApiManager.Instance;
			if (apiManager != null && apiManager.Cache != null)
				apiManager.Cache.Unregister(OnShopChanged);
		}

		/// <summary>
		/// Returns true as soon as any cash product still awaits a market price. Revival products
		/// are not checked here, unlike in NeedMarketIds.
		/// </summary>
		public bool NeedMarketData()
		{
			foreach (var product in CashProducts.Values)
				if(product.NeedMarketData)
				{
					Debug.Log("NeedMarketData: " + product.ProductId);
					return true;
				}

			return false;
		}

		/// <summary>
		/// Collects the MarketId of every cash and revival product plus the package direct-payment
		/// codes. There is no de-duplication, so repeats and default "0" ids are included.
		/// </summary>
		public string[] NeedMarketIds()
		{
			var ret	= new List<string>();
			foreach (var product in CashProducts.Values)
			{
				ret.Add(product.MarketId);
				Debug.Log("cash product.marketid : " + product.MarketId);
			}
			foreach (var product in RevivalProducts.Values)
			{
				ret.Add(product.MarketId);
				Debug.Log("rev product.marketid : " + product.MarketId);
			}
			var package_keylist = ModelManager.Instance.PackageStorage.GetPackageDirectPaymentCodeList();
			foreach(string p_key in package_keylist)
			{
				ret.Add(p_key);
				Debug.Log("pac product.marketid : " + p_key);
			}
			return ret.ToArray();
		}

		/// <summary>
		/// Only the flag changes: the received prices are logged, not written to Price or
		/// PriceText. The cash and general listeners are notified even if no id matched.
		/// </summary>
		public void ApplyMarketProductPrice(Dictionary<string, string> marketIdToPrice)
		{
			foreach (var marketId in marketIdToPrice.Keys)
			{
				var iapInfo = ProductInfoByMarketId(marketId);
				if (iapInfo != null)
				{
					Debug.Log(marketId + marketIdToPrice[marketId]);
					iapInfo.NeedMarketData 	= false;
				}
			}

			if (OnShopCashInfoChanged != null)
				OnShopCashInfoChanged();

			if (OnShopInfoChanged != null)
				OnShopInfoChanged();
		}

		/// <summary>
		/// Cash products are searched before revival products, so the cash entry wins when both
		/// share a MarketId; returns null when neither matches.
		/// </summary>
		public ProductInfo ProductInfoByMarketId(string marketId)
		{
			foreach (var product in CashProducts.Values)
			{
				if (product.MarketId == marketId)
					return product;
			}
			foreach (var product in RevivalProducts.Values)
			{
				if (product.MarketId == marketId)
					return product;
			}

			return null;
		}

		/// <summary>
		/// The "ProductType" value in the changed table selects the target dictionary, and an
		/// unknown type changes nothing. Every branch reads the same "ProductList" cache entry,
		/// taking it as the list for the type just announced.
		/// </summary>
		private void OnShopChanged(Hashtable previous, Hashtable changed)
		{
			if((changed["ProductType"] as string) == "SHOP_RUBY")
			{
				RegisterShopInfo("ProductList", OnShopMoneyInfoChanged, MoneyProducts);
			}
			else if((changed["ProductType"] as string) == "SHOP_CRYSTAL")
			{
				RegisterShopInfo("ProductList", OnShopCashInfoChanged, CashProducts);
			}
			else if((changed["ProductType"] as string) == "SHOP_USEABLEITEM")
			{
				RegisterShopInfo("ProductList", OnShopItemInfoChanged, ItemProducts);
			}
			else if((changed["ProductType"] as string) == "SHOP_AP")
			{
				RegisterShopInfo("ProductList", OnShopApInfoChanged, ApProducts);
			}
			else if((changed["ProductType"] as string) == "SHOP_GOTCHA")
			{
				RegisterShopInfo("ProductList", OnShopGotchaInfoChanged, GotchaProducts);
			}
			else if((changed["ProductType"] as string) == "SHOP_FRIEND_COOLTIME_REFRESH")
			{
				RegisterShopInfo("ProductList", null, RefreshProducts);
			}
			else if((changed["ProductType"] as string) == "SHOP_WEAPON_INVENTORY_LIMIT_EXTEND")
			{
				RegisterShopInfo("ProductList", null, WeaponInvenAddProducts);
			}
			else if((changed["ProductType"] as string) == "SHOP_CHARACTER_INVENTORY_LIMIT_EXTEND")
			{
				RegisterShopInfo("ProductList", null, CharacterInvenAddProducts);
			}
			else if((changed["ProductType"] as string) == "SHOP_OPTION_CHANGE_REFRESH") 
			{
				RegisterShopInfo("ProductList", null, OpChangeProducts);				
			}
			else if((changed["ProductType"] as string) == "SHOP_SUMMON_STONE_GOLD") 
			{
				RegisterShopInfo("ProductList", null, SummonStoneGoldProducts);				
			}
			else if((changed["ProductType"] as string) == "SHOP_SUMMON_STONE_SILVER") 
			{
				RegisterShopInfo("ProductList", null, SummonStoneSilverProducts);				
			}
			else if((changed["ProductType"] as string) == "SHOP_SUMMON_STONE_RUBY") 
			{
				RegisterShopInfo("ProductList", null, SummonStoneRubyProducts);				
			}
			else if((changed["ProductType"] as string) == "SHOP_DICRECT_PAYMENT") 
			{
				RegisterShopInfo("ProductList", null, DirectPaymentProducts);				
			}
			else if((changed["ProductType"] as string) == "SHOP_ACHIEVEMENT_COMPLETE") 
			{
				RegisterShopInfo("ProductList", null, AchievementCompleteProducts);				
			}
			else if((changed["ProductType"] as string) == "SHOP_QUEST_CHANGE") 
			{
				RegisterShopInfo("ProductList", null, QuestChangeProducts);				
			}
			else if((changed["ProductType"] as string) == "SHOP_REVIVAL") 
			{
				RegisterShopInfo("ProductList", null, RevivalProducts);
			}
			else if((changed["ProductType"] as string) == "SHOP_TELEPORT") 
			{
				RegisterShopInfo("ProductList", null, TeleportProducts);
			}
		}

		private void RegisterShopInfo(string stuff_type, Action changed, Dictionary<string, ShopStorage.ProductInfo> whereTo)
		{
			// The dictionary is cleared first, so if the cached list is missing the category ends
			// up empty and only OnShopInfoChanged fires.
			whereTo.Clear();

			MemoryKeyValueCache cache			= ApiManager.Instance.Cache;
			var list = cache[stuff_type] as ArrayList;
			if (list != null)
			{
				var collection = whereTo;
				foreach (var item in list)
				{
					var data = item as Hashtable;
					var info = new ShopStorage.ProductInfo(data);
					// A repeated ProductId overwrites the earlier entry instead of throwing, so
					// the last one in the list wins.
					collection[info.ProductId] = info;
				}
				if (changed != null)
					changed();
			}

			if (OnShopInfoChanged != null)
				OnShopInfoChanged();
		}

		#region TalkingData
		public string GetStartTalkingDataOrderID()
		{
			// Adding an int to a string concatenates, so the time parts are appended to the device
			// id as unpadded numbers rather than summed; e.g. hour 9, minute 5 and second 30 add
			// "9530".
			TalkingDataOrderID = SystemInfo.deviceUniqueIdentifier + System.DateTime.Now.Year + System.DateTime.Now.Month + System.DateTime.Now.Day + System.DateTime.Now.Hour + System.DateTime.Now.Minute + System.DateTime.Now.Second + System.DateTime.Now.Millisecond;
			return TalkingDataOrderID;
		}

		public string GetCurrentTalkingDataOrderID()
		{
			return TalkingDataOrderID;
		}

		public string GetCurrentTalkingDataOrderIDNotSave()
		{
			// Builds the same kind of id but stores it in TalkingDataAppCpaOrderID, leaving the
			// value from GetStartTalkingDataOrderID unchanged.
			TalkingDataAppCpaOrderID = SystemInfo.deviceUniqueIdentifier + System.DateTime.Now.Year + System.DateTime.Now.Month + System.DateTime.Now.Day + System.DateTime.Now.Hour + System.DateTime.Now.Minute + System.DateTime.Now.Second + System.DateTime.Now.Millisecond;
			return TalkingDataAppCpaOrderID;
		}
		#endregion

		#region ChinaUnicom
		public string GetStartChinaUnicomOrderID()
		{
			// Same construction as the TalkingData id; the two getters below return the stored
			// value without rebuilding it.
			ChinaUnicomOrderID = SystemInfo.deviceUniqueIdentifier + System.DateTime.Now.Year + System.DateTime.Now.Month + System.DateTime.Now.Day + System.DateTime.Now.Hour + System.DateTime.Now.Minute + System.DateTime.Now.Second + System.DateTime.Now.Millisecond;
			return ChinaUnicomOrderID;
		}
		public string GetCurrentChinaUnicomOrderID()
		{
			return ChinaUnicomOrderID;
		}
		public string GetCurrentChinaUnicomOrderIDNotSave()
		{
			return ChinaUnicomOrderID;
		}
		#endregion 


		public void SetSaleShopIndex()
		{
			// Checks run in order and the first match wins. With 10 crystals and a stored gold
			// summon stone count of 0 the index is 1; with 10 crystals, 2 gold stones and 500 ruby
			// it is 2.
			if( OfflineManager.Instance.Crystal < 7 )
			{
				SaleShopIndex = 0;
			}
			else if(FxRPlayerPrefs.GetInt("SummonStone_Gold") <= 0)
			{
				SaleShopIndex = 1;
			}
			else if(OfflineManager.Instance.Ruby < 1000)
			{
				SaleShopIndex = 2;
			}
			else
			{
				SaleShopIndex = 3;
			}
		}
	}

#region TestStorage
	/// <summary>
	/// Debug state for jumping to a stage tile; Init resets the selection and turns debug off.
	/// </summary>
	public class TestStorage : StorageBase
	{
		public bool	IsDebug;
		private List<string> TileNameList = new List<string>();
		public List<string> tileNameList {get{return this.TileNameList;}}
		public bool	TileJumpActive;
		public int 	TileSelectIndex;

		public override void Init()
		{
			base.Init();
			this.tileSelectInit();
			this.IsDebug = false;
		}
		private void tileSelectInit()
		{
			this.TileJumpActive = false;
			this.TileSelectIndex = 0;
		}
		public void TileNameInit()
		{
			// Clearing first means repeated calls rebuild the list rather than append to it.
			tileNameList.Clear();
			
			string data	= ResourceManager.Instance.LoadTileText("Stage_Normal.json", ModelManager.Instance.SettingStorage.IsUsingOverrideTileData);
			
			ArrayList list = MiniJSON.jsonDecode(data) as ArrayList;
			// The decoded list is walked from the end, so tileNameList[0] holds the name of the
			// last tile in Stage_Normal.json.
			for(int index = list.Count - 1; index >= 0; --index)
			{
				Hashtable tile = list[index] as Hashtable;
				tileNameList.Add(tile["Name"] as string);
			}
		}
		public string FindTileName(int index)
		{
			return tileNameList[index];
		}
	}
#endregion
}
