/*
 * Binds one shop slot to a product and runs its purchase. ShopSlotItemChange draws the product and
 * stores its index, type key, id and market id for the later steps. A press plays a sound for the
 * currency. CallAPI then looks the product up again through ShopInfoMatch and asks for
 * confirmation; on OK, BuySomething sends ReqProductPurchaseProcessor. Success records quest
 * progress for the product type and shows the matching success popup, while error code 206 opens
 * the not-enough-crystal prompt. OnFailed and OnSucceed handle store purchase results, and both
 * close overlays first.
 */
using UnityEngine;
using System;
using System.Collections;
using Telreto.FxR.Api;

namespace Telreto.FxR.GUI
{
    public class ShopSlotController : ControllerBase 
    {
        public enum SlotType
        {
            Empty = 0,
            SoldOut,
            HasItem
        }

        ShopSlotView shopSlotView;
        
        /// <summary>
        /// Filled by ShopSlotItemChange. product_type holds the ShopInfoMatch.Reverse key ("ap",
        /// "cash" or "money"), not the tab name.
        /// </summary>
        int     product_idx;
        string  product_type;
        string  product_id;
        string  market_id;

        public override void Init (EntityMetaData metaData)
        {            
            base.Init (metaData);
            shopSlotView = view as ShopSlotView;
        }

        protected override void OnDestroy ()
        {
            base.OnDestroy ();
        }

        /// <summary>
        /// itemtype is a tab name: Match turns it into the currency shown and Reverse into the key
        /// kept for the purchase, e.g. "crystal" is shown as crystal and stored as "cash".
        /// </summary>
        public void ShopSlotItemChange(string itemtype, ShopStorage.ProductInfo table)
        {
            // Real-money prices get two decimals, so 5 shows as "5.00"; other currencies use plain
            // ToString.
            if(table.PriceType == ShopStorage.PriceType.RealMoney)
            {
                shopSlotView.SetSells(ShopInfoMatch.Match(itemtype),
                              table.Amount.ToString(),
                              ShopInfoMatch.Match(table.PriceType),
                              string.Format("{0:f2}", table.Price));
            }
            else
            {
                shopSlotView.SetSells(ShopInfoMatch.Match(itemtype),
                              table.Amount.ToString(),
                              ShopInfoMatch.Match(table.PriceType),
                              table.Price.ToString());
            }


            product_idx = table.ProductIdx;
            product_type = ShopInfoMatch.Reverse(itemtype);
            product_id = table.ProductId;
            market_id = table.MarketId;
            
            // The ribbon is shown only for non-empty text, and the bonus only when it is above
            // zero.
            if(string.IsNullOrEmpty(table.RibbonText))
            {
                shopSlotView.SetRibbonEnable(false);
            }
            else
            {
                shopSlotView.SetRibbonEnable(true);
                shopSlotView.SetRibbonText(table.RibbonText);
            }
            
            if(table.BonusAmount > 0)
            {
                shopSlotView.SetBonusAmountEnable(true);
                shopSlotView.SetBonusAmount(table.BonusAmount);
            }
            else
            {
                shopSlotView.SetBonusAmountEnable(false);
            }
        }

        /// <summary>
        /// SoldOut leaves slot visibility to DisableSoldOut; only Empty and HasItem set it.
        /// </summary>
        public void SetSlot(SlotType slotType)
        {
            switch (slotType) 
            {
                case SlotType.Empty:
                    shopSlotView.SetActiveSlot(false);
                break;
                    
                case SlotType.SoldOut:
                    shopSlotView.DisableSoldOut();
                break;
                    
                case SlotType.HasItem:                    
                    shopSlotView.SetActiveSlot(true);
                break;
            }    
        }

        public void OnSlotPressed(GameObject sender)
        {
            switch (product_type) 
            {
                case "cash":
                    SoundController.Instance.PlayEffect (SoundType.CRYSTAL);                                               
                break;
                    
                case "money":                         
                    SoundController.Instance.PlayEffect (SoundType.RUBY);                    
                break;
                    
                case "ap":                    
                    SoundController.Instance.PlayEffect (SoundType.COIN);
                break;
            }

            // With product_type null neither branch runs, so a slot that was never bound ignores
            // the press; a non-cash product also needs an id.
            if(product_type != null && product_id != null && product_type != "cash")			
            {
                CallAPI ();
            }
            else if(product_type == "cash")
            {
                CallAPI ();
            }
        }

        /// <summary>
        /// Canceled closes the overlay and shows nothing; duplicate payment and invalid request
        /// share one alert text.
        /// </summary>
        private void OnFailed(MarketErrorCode marketErrorCode)
        {
            GUIController.Instance.CloseEntityAllOverlayPanels();

            switch (marketErrorCode) 
            {
                case MarketErrorCode.Canceled:
                break;
                    
                case MarketErrorCode.ApiErrorByDuplicatePayment:
                    PopupUtil.ShowAlertPopupTextKey ("Shop.ShopDuplicatedRequest");
                break;
                
                case MarketErrorCode.ApiErrorByInvalidRequest:
                    PopupUtil.ShowAlertPopupTextKey ("Shop.ShopDuplicatedRequest");
                break;
                
                case MarketErrorCode.ApiErrorByNetwork:
                    PopupUtil.ShowAlertPopupTextKey ("Shop.ShopPurchaseUnkwonError");
                break;                    
                    
                default:
                    PopupUtil.ShowAlertPopupTextKey ("Shop.ShopPurchaseFailInStore");
                break;
            }
        }

        private void OnSucceed()
        {
            ShopStorage.ProductInfo product;

            // product_type must map to a dictionary that holds product_id, or this lookup throws.
            product = ShopInfoMatch.ProductToUse(product_type)[product_id];

            // 만약 유료결제 기록이 아직 없다면.
            if (ModelManager.Instance.SettingStorage.UserRecord.IsPaid == false)
            {
                // 유료결제 여부를 true로 조정하여 적용시키도록 한다.
                ModelManager.Instance.SettingStorage.UserRecord.IsPaid = true;
            }
            
            GUIController.Instance.CloseEntityAllOverlayPanels();
            PopupUtil.ShowAlertPopupTextKey ("Shop.CristalPurchaseSucceedPopup");
        }
    
        private void OnPhasePassed(MarketPurchasePhase marketPurchasePhase)
        {
        
        }

        private void CallAPI()
        {
            if(ModelManager.Instance.ShopStorage != null)
            {
                ShopStorage.ProductInfo product = ShopInfoMatch.ProductToUse(product_type)[product_id];
                    
                // AwardType goes through StringUtil.ToUpperStart before it is parsed into
                // ProductType.
                ProductType type = EnumParser.Parse<ProductType>(StringUtil.ToUpperStart(product.AwardType), ProductType.SHOP_CRYSTAL);
                // SHOP_CRYSTAL picks the "Shop.CashProduct" text and the crystal icon; any other
                // type picks "Shop.CrystalProduct" and the ruby icon.
                string textKey = (type == ProductType.SHOP_CRYSTAL) ? "Shop.CashProduct" : "Shop.CrystalProduct";
                
                // The last argument is the total received, so Amount 100 with BonusAmount 20 shows
                // 120.
                PopupUtil.ShowAlertPopupOKCancel(textKey, new string[] { 
                    EnumToText.PriceTypeToString(product.PriceType),
                    product.PriceText.ToString(),
                    EnumToText.ProductTypeToAwardTypeString(type),
                    (product.Amount + product.BonusAmount).ToString()
                }, 
                (type == ProductType.SHOP_CRYSTAL) ? "pop_icon_crystal" : "pop_icon_ruby", 
                delegate () {

					BuySomething(product);
                });
            }
        }

		private void BuySomething(ShopStorage.ProductInfo product)
		{
			// The overlay stays until a callback closes it: HandlePurchaseSucceed on success, the
			// error delegate otherwise.
			PopupUtil.ShowLoadingOverlayPopupTextKey ("Shop.ShopPurchaseProcessing");
			
			int receivedAmount = product.Amount + product.BonusAmount;
			string priceType = product.PriceType.ToString();
			double price = product.Price;
			
			// Sends the product_idx stored by ShopSlotItemChange, together with the user id and
			// the ruby count from OfflineManager.
			ApiManager.Instance.CallApi(
				"ReqProductPurchaseProcessor", 
				new Hashtable 
				{	{"UID", ModelManager.Instance.UserDataStorage.UID}, 
					{"Ruby", OfflineManager.Instance.Ruby }, 
					{"ProductIdx", product_idx }
				}, 
				delegate(Hashtable datas) 
				{
				// Quest progress is stored as amount plus bonus, under buy_wing for "ap",
				// buy_crystal for "cash" and buy_ruby for "money".
				if(product_type == "ap")
				{
					ModelManager.Instance.QuestStorage.StoreQuestObject(QuestObjectiveType.buy_wing, receivedAmount.ToString());
				}
				else if(product_type == "cash")
				{					
					ModelManager.Instance.QuestStorage.StoreQuestObject(QuestObjectiveType.buy_crystal, receivedAmount.ToString());
				}
				else if(product_type == "money")
				{				
					ModelManager.Instance.QuestStorage.StoreQuestObject(QuestObjectiveType.buy_ruby, receivedAmount.ToString());	
				}
				HandlePurchaseSucceed(ShopInfoMatch.InstanceMatch(product_type));				
				},
				delegate(int code, string message, Hashtable param) 
				{
					GUIController.Instance.CloseEntityAllOverlayPanels();
					if(code == 206)
					{
						ErrorHandleUtil.Call_NOT_ENOUGH_PAYMENT("crystal");
					}
					else
					{
						ErrorHandleUtil.ApiErrorHandler(code, message, param);
					}
				}
				);
		}

        private void HandlePurchaseSucceed(string popupName)
        {
            GUIController.Instance.CloseEntityAllOverlayPanels();
			// popupName comes from ShopInfoMatch.InstanceMatch, so "cash" gives
			// "Shop.CristalPurchaseSucceedPopup".
			PopupUtil.ShowAlertPopupTextKey ("Shop." + popupName);
        }
        
    }
}
