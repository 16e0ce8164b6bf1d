/*
 * Runs the item shop page. It tracks whether berserk or revival is chosen, shows that product's
 * price, name and description, and buys it through the shop_purchase API. Init selects berserk so
 * the view starts filled. The item buttons change the choice through ShopItemMatch, which keeps
 * the enum type and its product key in step. The ruby, crystal and coin buttons load shop info,
 * then open the shop popup. A purchase shows a loading overlay, which the success or failure
 * callback closes.
 */
namespace Telreto.FxR.GUI
{
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine;
    using Telreto.FxR.Api;

    public class ShopController : ControllerBase
    {

        // -- Fields ------------------------------------
        private ShopView                           shopView          ;
        /// <summary>
        /// Pairs the chosen item type with its key, which is used both for ItemProducts and as the
        /// purchase product_id. Setting ItemType updates SelectedItem; a type other than BERSERK or
        /// REVIVAL leaves SelectedItem unchanged.
        /// </summary>
        private class ShopItemMatch
        {
            private string                      selectedItem;
            private ShopView.ShopItemType       itemType    ;
            public string SelectedItem{ get { return selectedItem; } }
            public  ShopView.ShopItemType ItemType
            {
                get {   return  itemType    ;   }
                set {
                    itemType    = value;
                    switch(value)
                    {
                    case ShopView.ShopItemType.BERSERK:
                    {
                        selectedItem = "berserk";
                        break;
                    }
                    case ShopView.ShopItemType.REVIVAL:
                    {
                        selectedItem = "revival";
                        break;
                    }
                    }
                }
            }
        }
        private ShopItemMatch shopItemMatch = new ShopItemMatch();

        /// <summary>
        /// Shared failure callback for purchases. It only closes the overlay panels, which removes
        /// the loading popup; code, message and table are not read.
        /// </summary>
        static ApiManager.OnFailed OnBuyItemFailed =
            ( int code, string message, Hashtable ht ) =>
        {
            GUIController.Instance.CloseEntityAllOverlayPanels();
        };
        
        public ShopController()
        {

        }
        // -- Method ------------------------------------

        public override void Init(EntityMetaData metaData)
        {
            base.Init(metaData);
        
            // Cast with as, so shopView is null when the view is not a ShopView.
            shopView = view as ShopView;

            // Selecting berserk here means the page opens with a product already shown.
            OnBerserkItemPressed();
        }
        public void OnBerserkItemPressed()
        {
            shopItemMatch.ItemType = ShopView.ShopItemType.BERSERK;
            // The dictionary indexer throws when "berserk" is missing, so shop products must be
            // loaded before this page initialises.
            ShopStorage.ProductInfo itemProduct = ModelManager.Instance.ShopStorage.ItemProducts["berserk"];
            ShopViewSetting(itemProduct);
        }
        public void OnRevivalItemPressed()
        {
            shopItemMatch.ItemType = ShopView.ShopItemType.REVIVAL;
            ShopStorage.ProductInfo itemProduct = ModelManager.Instance.ShopStorage.ItemProducts["revival"];
            ShopViewSetting(itemProduct);

        }

        /// <summary>
        /// Text keys are built from ProductId; for example, a ProductId of "berserk" reads
        /// "Items.berserk.Name" and "Items.berserk.Description".
        /// </summary>
        private void ShopViewSetting(ShopStorage.ProductInfo itemProduct)
        {
            shopView.SetRings(shopItemMatch.ItemType);
            shopView.SetPrice(itemProduct.PriceText);
            shopView.SetItemName(TextManager.Instance["Items." + itemProduct.ProductId + ".Name"]);
            shopView.SetItemDescription(TextManager.Instance["Items." + itemProduct.ProductId + ".Description"]);
        }
        /// <summary>
        /// Each currency button pairs a shop-info category with a PressedPlus value: ruby loads
        /// "money", crystal loads "cash" and coin loads "ap". The popup opens from the completion
        /// callback, only after the info has loaded.
        /// </summary>
        public void OnRubyPressed()
        {
            PopupEntityMetaData metaData = new PopupEntityMetaData
            { PressedPlus = "ruby2" , SoundType = SoundType.NORMAL_POPUP.ToString() };
            PageInfoUtil.LoadShopInfo( "money" , delegate{
                GUIController.Instance.OpenEntityShopPopup(metaData);
            } );
        }
        public void OnCrystalPressed()
        {
            PopupEntityMetaData metaData = new PopupEntityMetaData
            { PressedPlus = "crystal" , SoundType = SoundType.NORMAL_POPUP.ToString() };
            PageInfoUtil.LoadShopInfo( "cash" , delegate{
                GUIController.Instance.OpenEntityShopPopup(metaData);
            } );

        }
        public void OnCoinPressed()
        {
            PopupEntityMetaData metaData = new PopupEntityMetaData
            { PressedPlus = "coin" , SoundType = SoundType.NORMAL_POPUP.ToString() };

            PageInfoUtil.LoadShopInfo( "ap" , delegate{
                GUIController.Instance.OpenEntityShopPopup(metaData);
            } );
        }
        /// <summary>
        /// Buys as product type "item", using the key of the current selection.
        /// </summary>
        public void OnBuyButtonPressed(GameObject Sender)
        {
            BuySomething("item",shopItemMatch.SelectedItem);
        }

        //일단 아이템
        public void BuySomething(string type, string id)
        {
            // id must be a key of ItemProducts. Its ModDate is sent as mod_date, together with the
            // product type and id.
            Dictionary<string, ShopStorage.ProductInfo> itemProducts = ModelManager.Instance.ShopStorage.ItemProducts;
            int openDate = 0;
            if(ModelManager.Instance.ShopStorage != null)
            {
                openDate = itemProducts[id].ModDate;
            }

            // The loading overlay stays up until HandlePurchaseSucceed or OnBuyItemFailed calls
            // CloseEntityAllOverlayPanels.
            PopupUtil.ShowLoadingOverlayPopupTextKey("Shop.ShopPurchaseProcessing");
            ApiManager.Instance.CallApi(
                "shop_purchase",
                new Hashtable()
                {
                    { "product_type", type },
                    { "product_id"  , id   },
                    { "mod_date", openDate }
                },
                delegate( Hashtable datas )
                {
                    // The alert is chosen from SelectedItem as read when the response arrives.
                    HandlePurchaseSucceed(shopItemMatch.SelectedItem);
                },
                OnBuyItemFailed
            );
        }

        /// <summary>
        /// Maps the item key to an alert text key; for example, "revival" shows
        /// "Shop.RevivalPurchaseSucceedPopup".
        /// </summary>
        void HandlePurchaseSucceed(string itemtype)
        {
            GUIController.Instance.CloseEntityAllOverlayPanels();
            string alert = null;
            switch(itemtype)
            {
            case "berserk":
            {
                alert = "BerserkPurchaseSucceedPopup";
                break;
            }
            case "revival":
            {
                alert = "RevivalPurchaseSucceedPopup";
                break;
            }
            }

            PopupUtil.ShowAlertPopupTextKey("Shop." + alert);
        }
    
    }
}
