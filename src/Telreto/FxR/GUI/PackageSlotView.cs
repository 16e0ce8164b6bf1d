/*
 * Shows one package in a shop slot. The view stores the package index, reads that package's cash
 * price from the package storage, fills the price label and currency icon, and toggles a sold-out
 * overlay. setPackage returns the buy type the caller should use: cash while the package can still
 * be bought, slodout once storage reports it as bought.
 */
using UnityEngine;
using Telreto.FxR.Common;

namespace Telreto.FxR.GUI
{
    public class PackageSlotView : ViewBase
    {
        [SerializeField] GameObject soldOutObj;
        [SerializeField] UITexture packageitemImg;
        [SerializeField] UITexture packageitemImg_ios;
        [SerializeField] UILabel2 packageitemPrice;
        [SerializeField] UISprite packageitemValuable;

        int packageIdx;

        public override void Init()
        {
            base.Init();
        }
        protected override void OnDestroy()
        {
            base.OnDestroy();
        }

        public PackageSlotController.packageBuyType setPackage(int idx)
        {
            packageIdx = idx;
            string price = ModelManager.Instance.PackageStorage.GetPackagePriceCash(packageIdx);
            int cash = ModelManager.Instance.PackageStorage.GetPackagePricePriceCrystal(packageIdx);

            PackageSlotController.packageBuyType useType = PackageSlotController.packageBuyType.crystal;
            // Only the non-iOS image is shown; the iOS texture is turned off on every call.
            packageitemImg_ios.enabled = false;
            packageitemImg.enabled = true;
            packageitemValuable.spriteName = "pop_icon_cny_white";
            packageitemPrice.text = price;
            useType = PackageSlotController.packageBuyType.cash;
            // The purchase check is given the index minus one, so a package set with idx 3 is
            // looked up at 2.
            if (ModelManager.Instance.PackageStorage.buyPackCheck(packageIdx - 1))
            {
                soldOutObj.SetActive(true);
                useType = PackageSlotController.packageBuyType.slodout;
            }
            else
            {
                soldOutObj.SetActive(false);
            }
            return useType;
        }

    }
}
