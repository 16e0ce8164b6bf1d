/*
 * Displays one shop item slot: the item icon, amount, price and currency icon, plus a ribbon and
 * bonus badge held in SlotHighlight. Init wraps the item and currency sprites in SpriteScalers
 * using their starting scale. SetSells then fills all four parts, and SetActiveSlot or
 * DisableSoldOut change how the slot looks and whether it takes input.
 */
using System;
using UnityEngine;
using Telreto.FxR.Common;

namespace Telreto.FxR.GUI
{
    public class ShopSlotView : ViewBase
    {
        [SerializeField] GameObject slot;
        [SerializeField] UISprite sellitem;
        SpriteScaler sellitemSet;
        [SerializeField] UILabel2 sellitemLabel;
        [SerializeField] UISprite sellitemValuable;
        SpriteScaler sellitemValuableSet;
        [SerializeField] UILabel2 sellitemPrice;
        [SerializeField] UIAtlas commonAtlas;
        [Serializable]
        class SlotHighlight
        {
            [SerializeField] UILabel2 ribbonText;
            [SerializeField] UILabel2 bonusAmount;
            [SerializeField] UISprite ribbonSprite;

            public void SetRibbonText(string text)
            {
                ribbonText.text = text;
            }
            public void SetBonusAmount(int amount)
            {
                // Adds a plus sign, so 50 becomes +50.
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
        [SerializeField] SlotHighlight slotHighlight;
        public override void Init()
        {
            base.Init();
            // The scalers are made only when both sprites are assigned. Otherwise both stay null
            // and the icon setters do nothing.
            if (sellitem != null && sellitemValuable != null)
            {
                sellitemSet = new SpriteScaler(sellitem, sellitem.transform.localScale.x, sellitem.transform.localScale.y,commonAtlas);
                sellitemValuableSet = new SpriteScaler(sellitemValuable, sellitemValuable.transform.localScale.x, sellitemValuable.transform.localScale.y, commonAtlas);
            }
        }
        protected override void OnDestroy()
        {
            base.OnDestroy();
        }

        public void SetSells(string item, string amount, string valuable, string price)
        {
            SetSellingItem(item);
            SetSellingItemAmount(amount);
            SetSellingValuable(valuable);
            SetSellingPrice(price);
        }

        public void SetSellingItem(string item)
        {
            // Sprite names are built as common_ plus the item, so ruby gives common_ruby.
            if (sellitemSet != null)
                sellitemSet.SetSprite("common_" + item);
        }
        public void SetSellingValuable(string valuable)
        {
            // real_money maps to the pop_icon_cny_white sprite; any other currency uses the
            // common_ prefix.
            if (sellitemValuableSet != null && valuable != "real_money")
                sellitemValuableSet.SetSprite("common_" + valuable);
            else if (sellitemValuableSet != null && valuable == "real_money")
                sellitemValuableSet.SetSprite("pop_icon_cny_white");
        }
        public void SetSellingPrice(string price)
        {
            if (sellitemPrice != null)
                sellitemPrice.text = price;
        }
        public void SetSellingItemAmount(string amount)
        {
            // The leading newline pushes the amount onto a second line of the label.
            if (sellitemLabel != null)
                sellitemLabel.text = string.Format("\n{0}", amount);
        }

        public void SetActiveSlot(bool enable)
        {
            // Toggling the BoxCollider stops or restores taps along with the visuals, so slot must
            // carry a BoxCollider.
            slot.GetComponent<BoxCollider>().enabled = enable;
            sellitem.enabled = enable;
            sellitemLabel.enabled = enable;
            sellitemValuable.enabled = enable;
            sellitemPrice.enabled = enable;
            slotHighlight.SetRibbonEnable(enable);
            slotHighlight.SetBonusAmoutEnable(enable);
        }

        public void DisableSoldOut()
        {
            // A sold-out slot keeps its icon and amount at half alpha, hides the currency icon and
            // replaces the price with fixed text.
            sellitem.alpha = 0.5f;
            sellitemLabel.alpha = 0.5f;
            sellitemValuable.enabled = false;


            sellitemPrice.text = "SoldOut";
        }

        public void SetRibbonEnable(bool enable)
        {
            slotHighlight.SetRibbonEnable(enable);
        }
        public void SetBonusAmountEnable(bool enable)
        {
            slotHighlight.SetBonusAmoutEnable(enable);
        }
        public void SetRibbonText(string ribbonText)
        {
            slotHighlight.SetRibbonText(ribbonText);
        }
        public void SetBonusAmount(int amount)
        {
            // An amount of 0 hides the bonus badge rather than showing +0. A non-zero amount sets
            // the text but does not re-show a hidden badge.
            if (amount != 0)
                slotHighlight.SetBonusAmount(amount);
            else
                slotHighlight.SetBonusAmoutEnable(false);
        }
    }
}
