/*
 * Fills one shop slot: the amount label, a sprite for the item on sale, a sprite for the currency
 * it costs, the price text and the bonus highlight. Init wraps both sprites in SpriteScaler
 * objects bound to the common atlas. SetSells then sends the item type and price type through
 * SetSellingItem and SetSellingValuable, which change sprites only through those scalers. Init
 * must therefore run, with both sprites assigned, before SetSells or either sprite setter is
 * called.
 */
using Telreto.FxR.Api;
using System;
using UnityEngine;

namespace Telreto.FxR.GUI
{
    public class SmShopSlotView : ViewBase
    {
        [SerializeField]
        private GameObject slot;

        [SerializeField]
        private UISprite sellitem;
        private SpriteScaler sellitemSet;

        [SerializeField]
        private UILabel2 sellitemLabel;

        [SerializeField]
        private UISprite sellitemValuable;
        private SpriteScaler sellitemValuableSet;

        [SerializeField]
        private UIAtlas commonAtlas;

        [SerializeField]
        private UILabel2 sellitemPrice;

        [SerializeField]
        private SlotHighlight slotHighlight;

        [SerializeField]
        private Color bonusTextColor;

        [SerializeField]
        private Color bonusTextEffectColor;

        public override void Init()
        {
            base.Init();

            // The scalers are built only when both sprites are assigned; if either sprite is
            // missing, both scalers stay null.
            if (sellitem != null && sellitemValuable != null)
            {
                // Each scaler gets the sprite's scale as it is at Init time, before any sprite has
                // been swapped.
                sellitemSet = new SpriteScaler(sellitem, sellitem.transform.localScale.x, sellitem.transform.localScale.y, commonAtlas);
                sellitemValuableSet = new SpriteScaler(sellitemValuable, sellitemValuable.transform.localScale.x, sellitemValuable.transform.localScale.y, commonAtlas);
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
        }

        /// <summary>
        /// The price is shown exactly as given. amount_bonus and bonus_percent control the two
        /// highlight parts separately, so a slot can show a percent ribbon, a bonus amount, both or
        /// neither.
        /// </summary>
        public void SetSells(SmShopPopupController.SmTapMenu type, int amount, int price_type, string price, int amount_bonus, int bonus_percent)
        {
            this.sellitemLabel.text = amount.ToString();

            SetSellingItem(type);

            SetSellingValuable(price_type);

            // A bonus_percent of 20 shows a ribbon reading "+20%". Zero or a negative value hides
            // both the ribbon text and its sprite.
            if (bonus_percent > 0)
            {
                slotHighlight.SetRibbonEnable(true);
                slotHighlight.SetRibbonText(bonus_percent.ToString());
                sellitemPrice.text = price;

            }
            else
            {
                slotHighlight.SetRibbonEnable(false);
                sellitemPrice.text = price;
            }

            // An amount_bonus of 500 shows "+500"; zero or a negative value hides that label.
            if (amount_bonus > 0)
            {
                slotHighlight.SetBonusAmoutEnable(true);
                slotHighlight.SetBonusAmount(amount_bonus);
            }
            else
            {
                slotHighlight.SetBonusAmoutEnable(false);
            }
        }

        public void SetSellingItem(SmShopPopupController.SmTapMenu type)
        {
            // STONE_MID, STONE_LOW and SALEITEM_STONE_LOW all use the summonstone_2 sprite. A type
            // with no case here leaves the previous sprite in place.
            switch (type)
            {
                case SmShopPopupController.SmTapMenu.STONE_HIGH:
                    sellitemSet.SetSprite("summonstone_1");
                    break;
                case SmShopPopupController.SmTapMenu.STONE_MID:
                    sellitemSet.SetSprite("summonstone_2");
                    break;
                case SmShopPopupController.SmTapMenu.STONE_LOW:
                    sellitemSet.SetSprite("summonstone_2");
                    break;
                case SmShopPopupController.SmTapMenu.SALEITEM_CRYSTAL:
                    sellitemSet.SetSprite("common_crystal");
                    break;
                case SmShopPopupController.SmTapMenu.SALEITEM_STONE_HIGH:
                    sellitemSet.SetSprite("summonstone_1");
                    break;
                case SmShopPopupController.SmTapMenu.SALEITEM_RUBY:
                    sellitemSet.SetSprite("common_ruby");
                    break;
                case SmShopPopupController.SmTapMenu.SALEITEM_STONE_LOW:
                    sellitemSet.SetSprite("summonstone_2");
                    break;
            }
        }

        public void SetSellingValuable(int price_type)
        {
            // Price codes map to icons as follows: 1 to common_crystal, 0 to common_ruby and 12 to
            // pop_icon_cny_white. Any other code keeps the current icon.
            switch (price_type)
            {
                case 1:
                    sellitemValuableSet.SetSprite("common_crystal");
                    break;
                case 0:
                    sellitemValuableSet.SetSprite("common_ruby");
                    break;
                case 12:
                    sellitemValuableSet.SetSprite("pop_icon_cny_white");
                    break;
            }
        }

        /// <summary>
        /// Serializable so that the ribbon and bonus widgets can be assigned as one group on the
        /// slot in the Unity inspector.
        /// </summary>
        [Serializable]
        private class SlotHighlight
        {
            [SerializeField]
            private UILabel2 ribbonText;

            [SerializeField]
            private UILabel2 bonusAmount;

            [SerializeField]
            private UISprite ribbonSprite;

            public void SetRibbonText(string text)
            {
                ribbonText.text = string.Format("+{0}%", text);
            }

            public void SetBonusAmount(int amount)
            {
                bonusAmount.text = string.Format("+{0}", amount);
            }

            public void SetBonusAmoutEnable(bool enable)
            {
                bonusAmount.gameObject.SetActive(enable);
            }

            public void SetRibbonEnable(bool enable)
            {
                ribbonText.gameObject.SetActive(enable);
                ribbonSprite.gameObject.SetActive(enable);
            }
        }
    }
}
