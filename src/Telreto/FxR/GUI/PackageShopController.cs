/*
 * Runs the package shop popup and its purchase flow. Init refreshes the package storage's buy
 * check. Each buy button reads the current package index, confirms the price in an OK/Cancel
 * alert, then calls ReqBuyPackage with that index and a buy type of cash or crystal. On success,
 * dismissing the alert closes all popups and hides the main view's package badge once every
 * package is sold out. On error 212, the storage decides whether the character or weapon inventory
 * should be expanded.
 */
using System.Collections;
using UnityEngine;

using Telreto.FxR.Api;

namespace Telreto.FxR.GUI
{
    public class PackageShopController : PopupController
    {
        void Start()
        {
        }

        public override void Init(EntityMetaData metaData)
        {
            base.Init(metaData);

            // The buy check is refreshed on open. The buy buttons look up the package index again
            // on each press, so the index is not cached here.
            ModelManager.Instance.PackageStorage.setPackBuyCheck();

            int packIdx = ModelManager.Instance.PackageStorage.GetPackageIdx();
        }


        protected override void OnDestroy()
        {
            base.OnDestroy();
        }

        #region button action

        /// <summary>
        /// Closes every entity popup, not only this one.
        /// </summary>
        public void OnCloseButtoon()
        {
            GUIController.Instance.CloseEntityAllPopups();
        }

        /// <summary>
        /// Reached from OnBuyButton_cash once the user confirms. It shows a loading overlay, then
        /// requests the purchase with buy type "cash".
        /// </summary>
        public void BuyCashCallApi()
        {
            int packIdx = ModelManager.Instance.PackageStorage.GetPackageIdx();

            string title = TextManager.Instance["Shop.PackageCashAlert.Title"];
            string message = string.Format(TextManager.Instance["Shop.PackageCashAlert.Contents"], ModelManager.Instance.PackageStorage.GetPackagePriceCash(packIdx));

            PopupUtil.ShowLoadingOverlayPopupTextKey("Shop.ShopPurchaseProcessing");

            ApiManager.Instance.CallApi("ReqBuyPackage", new Hashtable{
                {"PackageIndex", packIdx},
                {"PackageBuyType", "cash"}
            }, (Hashtable data) =>
            {

                // Cleanup runs in the alert's close callback, so the popups stay up until the user
                // dismisses the success alert.
                PopupUtil.ShowAlertPopupTextKey("Shop.PackageBuySuccessPopup", () =>
                {
                    GUIController.Instance.CloseEntityAllPopups();

                    // Searches everything under this object's root for a MainView. If none is
                    // found, the badge is left as it is.
                    MainView rootMainView = transform.root.GetComponentInChildren<MainView>();
                    if (rootMainView != null && ModelManager.Instance.PackageStorage.IsAllSoldOut())
                    {
                        rootMainView.PackageShopNotification.SetActive(false);
                    }
                });
            }, (int code, string msg, Hashtable param) =>
            {
                // Unlike the crystal path, this handler closes the loading overlay that was opened
                // before the call.
                GUIController.Instance.CloseEntityAllOverlayPanels();

                if (code == 212) // reward inven error
                {
                    // For a 212 error, 1 offers character inventory expansion and 2 offers weapon
                    // expansion. Any other value shows nothing at all.
                    int rewardInvenCode = ModelManager.Instance.PackageStorage.rewardInvenCheck(packIdx);
                    if (rewardInvenCode == 1)
                    {
                        ErrorHandleUtil.ApiErrorHandler(212, null, null, () =>
                        {
                            PageInfoUtil.InventoryAdd(InventoryType.character);
                        });
                    }
                    else if (rewardInvenCode == 2)
                    {
                        ErrorHandleUtil.ApiErrorHandler(212, null, null, () =>
                        {
                            PageInfoUtil.InventoryAdd(InventoryType.weapon);
                        });
                    }
                }
                else
                {
                    ErrorHandleUtil.ApiErrorHandler(code, message, param);
                }
            });
        }

        public void OnBuyButton_cash()
        {
            int packIdx = ModelManager.Instance.PackageStorage.GetPackageIdx();

            string title = TextManager.Instance["Shop.PackageCashAlert.Title"];
            string message = string.Format(TextManager.Instance["Shop.PackageCashAlert.Contents"], ModelManager.Instance.PackageStorage.GetPackagePriceCash(packIdx));
            // The purchase request runs only from the OK callback. No action is passed for Cancel.
            PopupUtil.ShowAlertPopupOKCancel(title, message, () =>
            {
                BuyCashCallApi();
            });
            return;
        }

        public void OnBuyButton_crystal()
        {
            int packIdx = ModelManager.Instance.PackageStorage.GetPackageIdx();

            string title = TextManager.Instance["Shop.PackageCrystalAlert.Title"];
            string message = string.Format(TextManager.Instance["Shop.PackageCrystalAlert.Contents"], ModelManager.Instance.PackageStorage.GetPackagePricePriceCrystal(packIdx));

            PopupUtil.ShowAlertPopupOKCancel(title, message, () =>
            {
                // The crystal purchase opens no loading overlay, so its error handler does not
                // close one.
                ApiManager.Instance.CallApi("ReqBuyPackage", new Hashtable{
                    {"PackageIndex", packIdx},
                    {"PackageBuyType", "crystal"}
                }, (Hashtable data) =>
                {

                    PopupUtil.ShowAlertPopupTextKey("Shop.PackageBuySuccessPopup", () =>
                    {
                        GUIController.Instance.CloseEntityAllPopups();

                        MainView rootMainView = transform.root.GetComponentInChildren<MainView>();
                        if (rootMainView != null && ModelManager.Instance.PackageStorage.IsAllSoldOut())
                        {
                            rootMainView.PackageShopNotification.SetActive(false);
                        }
                    });

                }, (int code, string msg, Hashtable param) =>
                {
                    // Error 206 goes to the not-enough-payment handler for crystal instead of the
                    // generic handler.
                    if (code == 206)
                    {
                        ErrorHandleUtil.Call_NOT_ENOUGH_PAYMENT("crystal");
                    }
                    else if (code == 212) // reward inven error
                    {
                        int rewardInvenCode = ModelManager.Instance.PackageStorage.rewardInvenCheck(packIdx);
                        if (rewardInvenCode == 1)
                        {
                            ErrorHandleUtil.ApiErrorHandler(212, null, null, () =>
                            {
                                PageInfoUtil.InventoryAdd(InventoryType.character);
                            });
                        }
                        else if (rewardInvenCode == 2)
                        {
                            ErrorHandleUtil.ApiErrorHandler(212, null, null, () =>
                            {
                                PageInfoUtil.InventoryAdd(InventoryType.weapon);
                            });
                        }
                    }
                    else
                    {
                        ErrorHandleUtil.ApiErrorHandler(code, message, param);
                    }
                });
            });

            return;
        }

        /// <summary>
        /// Shows the inventory-full restore message. When it is dismissed, code 1 opens character
        /// expansion and code 2 opens weapon expansion. Other codes only show the message.
        /// </summary>
        private void OnRestorePackageFail(int code)
        {
            PopupUtil.ShowAlertPopupTextKey("Shop.PackageRestoreFailInvenMax", () =>
            {
                if(code == 1) PageInfoUtil.InventoryAdd(InventoryType.character);
                else if(code == 2) PageInfoUtil.InventoryAdd(InventoryType.weapon);

            });
        }

        #endregion
    }
}
