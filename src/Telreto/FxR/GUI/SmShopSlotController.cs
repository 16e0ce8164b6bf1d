/*
 * Holds one shop product slot. SetSlot copies a product's fields from the local product table into
 * this slot and its view. A press plays a sound, shows a confirmation popup with price and amount,
 * and on OK sends the stored product entry to a purchase API. The popup text, sound and API all
 * depend on itemType, one of SmShopPopupController's tab values. SetSlot must run before a press,
 * since the confirmation reads price and amount from it.
 */
using UnityEngine;
using System.Collections;
using System;
using Telreto.FxR.Common;
using Telreto.FxR.Api;
using Telreto.FxR;

namespace Telreto.FxR.GUI
{
	public class SmShopSlotController :ControllerBase
	{
		SmShopSlotView shopSlotView;
		public override void Init(EntityMetaData metaData)
		{
			base.Init (metaData);
			this.shopSlotView = this.view as SmShopSlotView;
		}
		protected override void OnDestroy()
		{
			base.OnDestroy ();
		}

		private string datakey = string.Empty;
		SmShopPopupController.SmTapMenu itemType;
		/// <summary>
		/// The raw product entry, sent unchanged as productItemType in every purchase call.
		/// </summary>
		Hashtable productData;

		/// <summary>
		/// Copies of the entry's numeric fields, cast to int in SetSlot.
		/// </summary>
		int amount;
		int product_type;
		int price_type;
		string price;
		int bonus_percent;
		int amount_bonus;

		#region setSlot
		public void SetSlot(SmShopPopupController.SmTapMenu _type , string _key){

			this.itemType = _type;
			this.datakey = _key;
			Hashtable tempItemDic = ModelManager.Instance.LocalDataStorage.GetPruductItemList();
			Hashtable itemDic = this.productData = tempItemDic [this.datakey] as Hashtable;


			// These casts require each value to be a boxed double, which is unboxed first and then
			// truncated; unboxing straight to int would throw InvalidCastException. For example,
			// 12.0 becomes 12.
			this.product_type = (int)(double)itemDic ["product_type"];
			this.amount = (int)(double)itemDic ["amount"];
			this.price_type = (int)(double)itemDic ["price_type"];
			this.price = itemDic ["price"] as string;
			this.bonus_percent = (int)(double)itemDic ["bonus_percent"];
			this.amount_bonus = (int)(double)itemDic ["amount_bonus"];

			// The view receives amount and bonus separately; the sale-item confirmations add them
			// together.
			this.shopSlotView.SetSells (this.itemType,this.amount,this.price_type,this.price,this.amount_bonus,this.bonus_percent);
		}
		#endregion

		#region Event Handling
		/// <summary>
		/// CRYSTAL plays for gold and silver stones, sale gold stone and sale ruby. RUBY plays for
		/// both ruby stone types, and COIN for sale crystal. CallAPI runs after every case.
		/// </summary>
		public void OnSlotPressed(GameObject sender)
		{
			switch (this.itemType) {
			case SmShopPopupController.SmTapMenu.STONE_HIGH:
			case SmShopPopupController.SmTapMenu.STONE_MID:
			case SmShopPopupController.SmTapMenu.SALEITEM_STONE_HIGH:
			case SmShopPopupController.SmTapMenu.SALEITEM_RUBY:
					SoundController.Instance.PlayEffect (SoundType.CRYSTAL);break;
			case SmShopPopupController.SmTapMenu.STONE_LOW:
			case SmShopPopupController.SmTapMenu.SALEITEM_STONE_LOW:
					SoundController.Instance.PlayEffect (SoundType.RUBY);break;
			case SmShopPopupController.SmTapMenu.SALEITEM_CRYSTAL:
					SoundController.Instance.PlayEffect (SoundType.COIN);break;
			}
			this.CallAPI ();
		}

		#endregion
		#region Api


		/// <summary>
		/// Each case passes the same four popup arguments: a price type label, the price, an item
		/// label and an amount. Regular stones show amount alone. Sale items show amount plus
		/// amount_bonus, so 100 and 20 show as 120.
		/// </summary>
		private void CallAPI(){
			switch (this.itemType) {
			case SmShopPopupController.SmTapMenu.STONE_HIGH:
			case SmShopPopupController.SmTapMenu.STONE_MID:
				string itemtext = null;
				if (this.itemType == SmShopPopupController.SmTapMenu.STONE_HIGH) {
					itemtext = TextManager.Instance["Gotcha.StableLabels.Gotcha.SummonStone_Gold"];
				} else {
					itemtext = TextManager.Instance["Gotcha.StableLabels.Gotcha.SummonStone_Silver"];
				}

				// Gold and silver stones share this popup and are both priced as Cash; only the
				// item label differs.
				PopupUtil.ShowAlertPopupOKCancel(
					"Shop.RubyProduct",
					new string[]{
						EnumToText.PriceTypeToString(ShopStorage.PriceType.Cash),
						this.price.ToString(),
						itemtext,
						this.amount.ToString()
					},
					"pop_icon_summonstone",
					OkButtonPress);
				break;
			// The ruby stone is priced as Money rather than Cash.
			case SmShopPopupController.SmTapMenu.STONE_LOW:
				PopupUtil.ShowAlertPopupOKCancel(
					"Shop.RubyProduct",
					new string[]{
						EnumToText.PriceTypeToString(ShopStorage.PriceType.Money),
						this.price.ToString(),
						TextManager.Instance["Gotcha.StableLabels.Gotcha.SummonStone_Ruby"],
						this.amount.ToString()
					},
					"pop_icon_summonstone",
					OkButtonPress);
				break;
			// Sale crystal is the only case priced as RealMoney and the only one confirmed through
			// Ok_SALEITEM_CRYSTAL.
			case SmShopPopupController.SmTapMenu.SALEITEM_CRYSTAL:
				PopupUtil.ShowAlertPopupOKCancel(
					"Shop.CashProduct",
					new string[]{
						EnumToText.PriceTypeToString(ShopStorage.PriceType.RealMoney),
						this.price.ToString(),
						TextManager.Instance["Message.ItemType.Cash"],
						(this.amount+this.amount_bonus).ToString()
					},
					"pop_icon_cny_white",
					Ok_SALEITEM_CRYSTAL
				);
				break;
			case SmShopPopupController.SmTapMenu.SALEITEM_STONE_HIGH:
				PopupUtil.ShowAlertPopupOKCancel(
					"Shop.RubyProduct",
					new string[]{
						EnumToText.PriceTypeToString(ShopStorage.PriceType.Cash),
						this.price.ToString(),
						TextManager.Instance["Gotcha.StableLabels.Gotcha.SummonStone_Gold"],
						(this.amount+this.amount_bonus).ToString()
					},
					"pop_icon_summonstone",
					OkButtonPress);
				break;
			// Sale ruby confirms through Ok_SALEITEM_RUBY; every stone case, sale or not, confirms
			// through OkButtonPress.
			case SmShopPopupController.SmTapMenu.SALEITEM_RUBY:
				PopupUtil.ShowAlertPopupOKCancel(
					"Shop.CrystalProduct",
					new string[]{
						EnumToText.PriceTypeToString(ShopStorage.PriceType.Cash),
						this.price.ToString(),
						TextManager.Instance["Message.ItemType.Money"],
						(this.amount+this.amount_bonus).ToString(),
					},
					"pop_icon_crystal",
					Ok_SALEITEM_RUBY);
				break;
			case SmShopPopupController.SmTapMenu.SALEITEM_STONE_LOW:
				PopupUtil.ShowAlertPopupOKCancel(
					"Shop.RubyProduct",
					new string[]{
						EnumToText.PriceTypeToString(ShopStorage.PriceType.Money),
						this.price.ToString(),
						TextManager.Instance["Gotcha.StableLabels.Gotcha.SummonStone_Ruby"],
						(this.amount+this.amount_bonus).ToString()
					},
					"pop_icon_summonstone",
					OkButtonPress);
				break;
			}

		}

		/// <summary>
		/// Buys any summon stone type through ReqBuySummonStone.
		/// </summary>
		void OkButtonPress() {
			ApiManager apiManager = ApiManager.Instance;
			string apiName = "ReqBuySummonStone";

			Hashtable apiParams = new Hashtable();
			apiParams.Add("productItemType",this.productData);

			apiManager.CallApi (apiName, apiParams,
				(Hashtable data)=>
				{
					string itemtext = null;
					// Picks the item label for the success message from itemType; types not listed
					// leave it null.
					if(this.itemType == SmShopPopupController.SmTapMenu.STONE_HIGH || this.itemType == SmShopPopupController.SmTapMenu.SALEITEM_STONE_HIGH) {
						itemtext = TextManager.Instance["Gotcha.StableLabels.Gotcha.SummonStone_Gold"];
					} else if(this.itemType == SmShopPopupController.SmTapMenu.STONE_MID) {
						itemtext = TextManager.Instance["Gotcha.StableLabels.Gotcha.SummonStone_Silver"];
					} else if(this.itemType == SmShopPopupController.SmTapMenu.STONE_LOW || this.itemType == SmShopPopupController.SmTapMenu.SALEITEM_STONE_LOW) {
						itemtext = TextManager.Instance["Gotcha.StableLabels.Gotcha.SummonStone_Ruby"];
					}
					string title = TextManager.Instance["Shop.SummonStonePurchaseSucceedPopup.Title"];
					string message = string.Format(TextManager.Instance["Shop.SummonStonePurchaseSucceedPopup.Contents"],itemtext);

					// Closing the success alert also closes the shop popup only for the two sale
					// stone types; regular stones keep the shop open.
					Action callbackAction = ()=>{
						if(this.itemType == SmShopPopupController.SmTapMenu.SALEITEM_STONE_HIGH || this.itemType == SmShopPopupController.SmTapMenu.SALEITEM_STONE_LOW) 
							GUIController.Instance.CloseEntityPopupExceptTooltip();
					};

					PopupUtil.ShowAlertPopup(
						title, message, callbackAction
					);
				},
				(int code, string message, Hashtable param) => {
					if(code == ApiManager.NOT_ENOUGH_PAYMENT) {
						// price_type 0 passes "ruby" to the not-enough-payment handler and any
						// other value passes "crystal"; other error codes go to the generic
						// handler.
						ErrorHandleUtil.Call_NOT_ENOUGH_PAYMENT((price_type==0)?"ruby":"crystal");
					} else 
						ErrorHandleUtil.ApiErrorHandler(code,message,param);
				});

		}

		/// <summary>
		/// Buys the sale crystal through ReqSaleBuyCrystal. Every error goes to the generic
		/// handler, and closing the success alert closes the shop popup.
		/// </summary>
		void Ok_SALEITEM_CRYSTAL() {

			ApiManager apiManager = ApiManager.Instance;
			string apiName = "ReqSaleBuyCrystal";

			Hashtable apiParams = new Hashtable();
			apiParams.Add("productItemType",this.productData);

			apiManager.CallApi (apiName, apiParams,
				(Hashtable data)=>
				{
					string title = TextManager.Instance["Shop.SummonStonePurchaseSucceedPopup.Title"];
					string message = string.Format(TextManager.Instance["Shop.SummonStonePurchaseSucceedPopup.Contents"],TextManager.Instance["Message.ItemType.Cash"]);
					
					Action callbackAction = ()=>{
						GUIController.Instance.CloseEntityPopupExceptTooltip();
					};
					
					PopupUtil.ShowAlertPopup(
						title, message, callbackAction
					);
				},
				(int code, string message, Hashtable param) => {
					ErrorHandleUtil.ApiErrorHandler(code,message,param);
				});

		}

		/// <summary>
		/// Buys the sale ruby through ReqSaleBuyRuby. A NOT_ENOUGH_PAYMENT error reports "crystal"
		/// regardless of price_type, and closing the success alert closes the shop popup.
		/// </summary>
		void Ok_SALEITEM_RUBY() {

			ApiManager apiManager = ApiManager.Instance;
			string apiName = "ReqSaleBuyRuby";

			Hashtable apiParams = new Hashtable();
			apiParams.Add("productItemType",this.productData);

			apiManager.CallApi (apiName, apiParams,
				(Hashtable data)=>
				{
					string title = TextManager.Instance["Shop.SummonStonePurchaseSucceedPopup.Title"];
					string message = string.Format(TextManager.Instance["Shop.SummonStonePurchaseSucceedPopup.Contents"],TextManager.Instance["Message.ItemType.Money"]);
					
					Action callbackAction = ()=>{
						GUIController.Instance.CloseEntityPopupExceptTooltip();
					};
					
					PopupUtil.ShowAlertPopup(
						title, message, callbackAction
					);
				},
				(int code, string message, Hashtable param) => {
					if(code == ApiManager.NOT_ENOUGH_PAYMENT) {
						ErrorHandleUtil.Call_NOT_ENOUGH_PAYMENT("crystal");
					} else 
						ErrorHandleUtil.ApiErrorHandler(code,message,param);
				});
			
		}
		#endregion
	}
}
