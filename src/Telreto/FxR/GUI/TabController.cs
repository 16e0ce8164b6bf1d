/*
 * Switches a shop between product tabs. TabChanger fills the ShopSlotController slots under a
 * given object for the chosen award type, then enables only the matching tab button. Products come
 * from the ShopStorage dictionary for that type. An empty dictionary is first loaded through
 * PageInfoUtil.LoadShopInfo, and its callback fills the slots. Filling sorts products by amount,
 * filters them by price type and product id, and blanks the remaining slots up to six.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Telreto.FxR.GUI {
	public class TabController : ControllerBase {
		[UnityEngine.SerializeField]
		GameObject tabs;
		public GameObject Tabs {
			get {
				return tabs;
			}
		}
		public override void Init(EntityMetaData metaData) {
			base.Init(metaData);
		}
		protected override void OnDestroy() {
			base.OnDestroy();
		}
		/// <summary>
		/// Number of slots MakeTabSlots fills or marks Empty.
		/// </summary>
		static int MAXSLOT = 6;

		/// <summary>
		/// Tab identifiers compared in TabChanger and against each tab button's StringTag.
		/// </summary>
		public static class AwardType {
			public const string Coin = "coin";
			public const string Ruby = "ruby2";
			public const string Crystal = "crystal";
			public const string Package = "package";
		}

		public void TabChanger(GameObject slots,string whatTab) {
			// The Package tab gets no slot refill, only the button highlight.
			if(whatTab != AwardType.Package) {
				SlotChange(slots,whatTab);
			}
			TabButtonChange(whatTab);
		}

		void SlotChange(GameObject slots, string productType) {
			ShopSlotController[] slotlist = slots.GetComponentsInChildren<ShopSlotController>();
			ShopStorage shopStorage = ModelManager.Instance.ShopStorage;
			Dictionary<string,ShopStorage.ProductInfo> products = null;
			// Coin maps to the "ap" list, Ruby to "money", Crystal to "cash", and any other string
			// to "gotcha".
			if(productType == AwardType.Coin) {
				if(shopStorage.ApProducts.Count == 0) {
					// products stays null on this path, so the fill below is skipped and the load
					// callback fills the slots instead.
					PageInfoUtil.LoadShopInfo("ap",()=>{
						products = shopStorage.ApProducts;
						MakeTabSlots(slotlist,products,productType);
					});
				} else {
					products = shopStorage.ApProducts;
				}
			} else if(productType == AwardType.Ruby) {
				if(shopStorage.MoneyProducts.Count == 0) {
					PageInfoUtil.LoadShopInfo("money",()=>{
						products = shopStorage.MoneyProducts;
						MakeTabSlots(slotlist,products,productType);
					});
				} else {
					products = shopStorage.MoneyProducts;
				}
			} else if(productType == AwardType.Crystal) {
				if(shopStorage.CashProducts.Count == 0) {
					PageInfoUtil.LoadShopInfo("cash",()=>{
						products = shopStorage.CashProducts;
						MakeTabSlots(slotlist,products,productType);
					});
				} else {
					products = shopStorage.CashProducts;
				}
			} else {
				if(shopStorage.GotchaProducts.Count == 0) {
					PageInfoUtil.LoadShopInfo("gotcha",()=>{
						products = shopStorage.GotchaProducts;
						MakeTabSlots(slotlist,products,productType);
					});
				} else {
					products = shopStorage.GotchaProducts;
				}
			}


			if(products != null) {
				MakeTabSlots(slotlist,products,productType);
			}
		}

		void MakeTabSlots(ShopSlotController[] slotlist,Dictionary<string,ShopStorage.ProductInfo> products, string productType) {
			int count = 0;

			// Dictionary order carries no meaning, so the values are copied into a list and sorted
			// with ShopProductSortByAmount.
			List<ShopStorage.ProductInfo> productInfoList = new List<ShopStorage.ProductInfo>();
			foreach(KeyValuePair<string,ShopStorage.ProductInfo> product in products) {
				productInfoList.Add(product.Value);
			}
			productInfoList.Sort(Sorters.ShopProductSortByAmount);

			foreach(ShopStorage.ProductInfo productInfo in productInfoList) {
				// Stops once every slot holds a product; extra products are not shown.
				if(count >= slotlist.Length) {
					break;
				}
				// RealMoney products show only when the id contains "cash_" and not "iOS". Cash
				// products show unless the id contains "SaleShop", and every other price type
				// shows. With six products where two fail these filters, count ends at 4.
				if(productInfo.PriceType == ShopStorage.PriceType.RealMoney) {
					if(productInfo.ProductId.IndexOf("iOS") == -1 && productInfo.ProductId.IndexOf("cash_") > -1) {
						ShopSlotController slot = slotlist[count];
						slot.SetSlot(ShopSlotController.SlotType.HasItem);
						slot.ShopSlotItemChange(productType,productInfo);
						count++;
					}
				} else if(productInfo.PriceType == ShopStorage.PriceType.Cash) {
					if(productInfo.ProductId.IndexOf("SaleShop") == -1) {
						ShopSlotController slot = slotlist[count];
						slot.SetSlot(ShopSlotController.SlotType.HasItem);
						slot.ShopSlotItemChange(productType,productInfo);
						count++;
					}
				} else {
					ShopSlotController slot = slotlist[count];
					slot.SetSlot(ShopSlotController.SlotType.HasItem);
					slot.ShopSlotItemChange(productType,productInfo);
					count++;
				}
			}

			// Marks slots count through 5 as Empty; count 4 empties slots 4 and 5.
			if(count < MAXSLOT) {
				for(int i=count;i<MAXSLOT;i++) {
					slotlist[i].SetSlot(ShopSlotController.SlotType.Empty);
				}
			}
		}

		/// <summary>
		/// Buttons and tags are paired by position, so each button needs its StringTag at the same
		/// index. The button whose tag equals whatTab is enabled and the rest are disabled.
		/// </summary>
		void TabButtonChange(string whatTab) {
			TabButtonController[] buttons = this.tabs.GetComponentsInChildren<TabButtonController>();
			StringTag[] tags = this.tabs.GetComponentsInChildren<StringTag>();

			for(int i = 0;i< buttons.Length;i++) {
				if(tags[i].StrTag != whatTab) {
					buttons[i].Enabled(false);
				} else {
					buttons[i].Enabled(true);
				}
			}
		}
	}
}
