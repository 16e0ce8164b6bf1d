/*
 * Sets the sale shop popup's title and talk-box text from the sale shop index held in ShopStorage.
 * It also exposes the slot container to the code that fills it.
 */
using UnityEngine;
using Telreto.FxR.Common;

namespace Telreto.FxR.GUI
{
    public class SaleShopPopupView : PopupView
    {
        [SerializeField] GameObject slots;
        [SerializeField] UILabel2 TalkBoxLabel;

        public GameObject Slots
        {
            get
            {
                // UnityEngine.Object overloads ==, so a destroyed container fails this check and
                // callers get a real null.
                if (slots != null)
                {
                    return slots;
                }
                else
                {
                    return null;
                }
            }
        }
        public override void Init()
        {
            base.Init();

            // Indexes 0 to 3 each pick their own pair of text keys. Any other index leaves the
            // title and talk box as they were.
            if (ModelManager.Instance.ShopStorage.SaleShopIndex == 0)
            {
                SetTitle(TextManager.Instance["SaleShop.Shop10.Title"]);
                TalkBoxLabel.text = TextManager.Instance["SaleShop.Shop10.Contents"]; 
            }
            else if (ModelManager.Instance.ShopStorage.SaleShopIndex == 1)
            {
                SetTitle(TextManager.Instance["SaleShop.Shop20.Title"]);
                TalkBoxLabel.text = TextManager.Instance["SaleShop.Shop20.Contents"];
            }
            else if (ModelManager.Instance.ShopStorage.SaleShopIndex == 2)
            {
                SetTitle(TextManager.Instance["SaleShop.Shop30.Title"]);
                TalkBoxLabel.text = TextManager.Instance["SaleShop.Shop30.Contents"];
            }
            else if (ModelManager.Instance.ShopStorage.SaleShopIndex == 3)
            {
                SetTitle(TextManager.Instance["SaleShop.Shop40.Title"]);
                TalkBoxLabel.text = TextManager.Instance["SaleShop.Shop40.Contents"];
            }
        }

        public void OnMoneyRetrieved()
        {
        }

        public void OnSpecialLabelChanged(string prev, string text)
        {
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
        }
    }
}
