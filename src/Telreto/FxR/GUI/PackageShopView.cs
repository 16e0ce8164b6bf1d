/*
 * Package shop popup that, on Init, shows the package the package storage currently points to and
 * labels the cash buy button with its price.
 */
using UnityEngine;

namespace Telreto.FxR.GUI
{
    public class PackageShopView : PopupView
    {
        [SerializeField] private GameObject[] Package;
        [SerializeField] private GameObject[] Package_IOS;

        [SerializeField] private GameObject BuyButton_cash;
        [SerializeField] private GameObject BuyButton_crystal;

        [SerializeField] private UILabel2 BuyLabel_cash;
        [SerializeField] private UILabel2 BuyLabel_crystal;

        public override void Init()
        {
            base.Init();

            ModelManager.Instance.PackageStorage.setPackBuyCheck();
            int IdxValue= ModelManager.Instance.PackageStorage.GetPackageIdx();
            string PackagePrice = ModelManager.Instance.PackageStorage.GetPackagePriceCash(IdxValue);

            // The package index is 1-based here: an index of 1 activates Package[0].
            Package[IdxValue - 1].SetActive(true);
            // The price string is placed into the localized cash-buy template.
            BuyLabel_cash.text = string.Format(TextManager.Instance["Shop.PackageShop.cashBuyLabel"], PackagePrice);
            // Only the cash button is offered; the crystal button is hidden.
            BuyButton_crystal.SetActive(false);

        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
        }

    }
}
