/*
 * Shop screen view that shows item counts, price, name, description and a selection ring. Init
 * subscribes to the shop-info and item-change events of the model storages and calls both handlers
 * once so the labels start filled; OnDestroy unsubscribes them. Of the two handlers, only the item
 * handler writes anything, putting the berserk and revival counts into their labels.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

namespace Telreto.FxR.GUI
{
    public class ShopView : ViewBase
    {

        [Serializable]
        public enum ShopItemType
        {
            BERSERK,
            REVIVAL,
        }

        [SerializeField]
        private UILabel2        priceLabel;
        [SerializeField]
        private UILabel2        berserkAmount;
        [SerializeField]
        private UILabel2        revivalAmount;
        [SerializeField]
        private UILabel2        itemName;
        [SerializeField]
        private UILabel2        itemDescription;

        /// <summary>
        /// Index 0 is the berserk ring and index 1 the revival ring, so SetRings needs at least two
        /// entries.
        /// </summary>
        [SerializeField]
        private List<UISprite>  selectedRings;

        public override void Init()
        {
            ShopStorage ss = ModelManager.Instance.ShopStorage;

            if (ss != null){
                ss.OnShopInfoChanged += OnShopInfoChanged;
            }

            ItemStorage i = ModelManager.Instance.ItemStorage;
            if (i != null)
            {
                i.ItemChanged += OnItemsChanged;
            }

            // Called directly so the labels are filled before any event fires.
            OnShopInfoChanged();
            OnItemsChanged();
        }

        private void OnShopInfoChanged()
        {

        }

        private void SetText(UILabel2 label, int price)
        {
            label.text = string.Format ("{0}", price);
        }

        /// <summary>
        /// Exactly one ring is enabled for the chosen type; any other enum value leaves both rings
        /// as they were.
        /// </summary>
        public void SetRings(ShopItemType type) {
            switch (type)
            {
            case ShopItemType.BERSERK:
                selectedRings[0].enabled = true;
                selectedRings[1].enabled = false;
                break;
            case ShopItemType.REVIVAL:
                selectedRings[0].enabled = false;
                selectedRings[1].enabled = true;
                break;
            }

        }

        public void SetPrice(string price) {
            priceLabel.text = price;
        }

        public void SetItemName(string name) {
            itemName.text = name;
        }

        public void SetItemDescription(string des) {
            itemDescription.text = des;
        }

        /// <summary>
        /// This handler checks ItemStorage for null, as Init does.
        /// </summary>
        private void OnItemsChanged()
        {
            ItemStorage i = ModelManager.Instance.ItemStorage;
            if (i == null) return;
            SetText(berserkAmount, i.BerserkCount);
            SetText(revivalAmount, i.RevivalCount);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            // Each storage is checked for null before unsubscribing, and ModelManager itself may
            // already be gone.
            if (ModelManager.Instance != null)
            {
                if (ModelManager.Instance.ShopStorage != null)
                {
                    ModelManager.Instance.ShopStorage.OnShopInfoChanged -= OnShopInfoChanged;
                }

                if (ModelManager.Instance.ItemStorage != null)
                {
                    ModelManager.Instance.ItemStorage.ItemChanged -= OnItemsChanged;
                }
            }

        }
    }
}
