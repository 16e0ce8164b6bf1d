/*
 * Drives one package slot in the shop. Init turns the serialized zero-based slot index into a
 * one-based package index, asks the view to draw that package and keeps the buy type the view
 * reports. A press then shows the sold-out alert, or a confirmation for the crystal or cash price;
 * confirming sends ReqBuyPackage with the package index and the buy type as a string. On success
 * the slot is redrawn through setPackage, and the main view's package notification is hidden once
 * every package is sold out.
 */
using UnityEngine;
using System.Collections;
using Telreto.FxR.Api;

namespace Telreto.FxR.GUI
{
	public class PackageSlotController : ControllerBase 
	{

		PackageSlotView packageSlotView;

		/// <summary>
		/// Zero-based position set in the inspector; Init adds one, so 0 selects package 1.
		/// </summary>
		[SerializeField]
		int packageItemIdx = 0;
		int packageItemCodeIdx = 0;

		/// <summary>
		/// Replaced by the view's answer in setPackage; the crystal default only holds until Init
		/// runs.
		/// </summary>
		packageBuyType buyType = packageBuyType.crystal;

		public override void Init (EntityMetaData metaData)
		{			
			base.Init (metaData);
			packageSlotView = view as PackageSlotView;
			// Must come before setPackage, which reads the one-based index.
			packageItemCodeIdx = packageItemIdx + 1;
			setPackage();
		}

		protected override void OnDestroy ()
		{
			base.OnDestroy ();
		}

		private void setPackage()
		{			
			// Runs again after each purchase, so the slot shows the new stock and the next press
			// follows the updated buy type.
			buyType = packageSlotView.setPackage(packageItemCodeIdx);
		}

		public void OnSlotPressed(GameObject sender)
		{
			// Anything that is neither slodout nor crystal, including cash, takes the cash path.
			if(buyType == packageBuyType.slodout)
			{
				PopupUtil.ShowAlertPopupTextKey("Shop.PackagesSoldout");
			}
			else if(buyType == packageBuyType.crystal)
			{
				OnBuyButton_crystal();
			}
			else
			{
				OnBuyButton_cash();
			}
		}

		/// <summary>
		/// Sends the cash purchase, which OnBuyButton_cash calls only after the player confirms.
		/// Unlike the crystal path, it shows a loading overlay first, so both callbacks close
		/// overlays before showing anything else.
		/// </summary>
		public void BuyCashCallApi()
		{

			int packIdx = packageItemCodeIdx;
			string title = TextManager.Instance["Shop.PackageCashAlert.Title"];
			string message = string.Format( TextManager.Instance["Shop.PackageCashAlert.Contents"], ModelManager.Instance.PackageStorage.GetPackagePriceCash(packIdx));


			PopupUtil.ShowLoadingOverlayPopupTextKey("Shop.ShopPurchaseProcessing");

			ApiManager.Instance.CallApi(
				"ReqBuyPackage",
				new Hashtable
				{
					{"PackageIndex", packIdx},
					{"PackageBuyType", "cash"}
				},
				delegate(Hashtable data) {
					
					GUIController.Instance.CloseEntityAllOverlayPanels();
					// The slot refresh and the notification check wait until the success alert is
					// dismissed.
					PopupUtil.ShowAlertPopupTextKey("Shop.PackageBuySuccessPopup", delegate(){
						setPackage();
						MainView mainView = transform.root.GetComponentInChildren<MainView>();
						if(mainView != null && ModelManager.Instance.PackageStorage.IsAllSoldOut())
						{
							mainView.PackageShopNotification.SetActive(false);
						}
					});
										
				},
				delegate(int code, string msg, Hashtable param) {
					
					GUIController.Instance.CloseEntityAllOverlayPanels();
					// For code 212 the package storage reports which reward inventory the package
					// needs: 1 opens the character inventory expansion and 2 the weapon one, each
					// after the error popup.
					if(code == 212)
					{
						int invenType = ModelManager.Instance.PackageStorage.rewardInvenCheck(packIdx);
						if(invenType == 1)
						{
							ErrorHandleUtil.ApiErrorHandler(212, null, null, delegate(){
								PageInfoUtil.InventoryAdd(InventoryType.character, null);
							});
						}
						else if(invenType == 2)
						{
							ErrorHandleUtil.ApiErrorHandler(212, null, null, delegate(){
								PageInfoUtil.InventoryAdd(InventoryType.weapon, null);
							});
						}
					}
					else
					{
						ErrorHandleUtil.ApiErrorHandler(code, message, param);
					}

				}
			);


		}

		public void OnBuyButton_cash()
		{
			
			int packIdx = packageItemCodeIdx;
			string title = TextManager.Instance["Shop.PackageCashAlert.Title"];
			string message = string.Format( TextManager.Instance["Shop.PackageCashAlert.Contents"], ModelManager.Instance.PackageStorage.GetPackagePriceCash(packIdx));

			PopupUtil.ShowAlertPopupOKCancel(title, message, delegate(){
				
				BuyCashCallApi();
				
			});
			
		}
		
		public void OnBuyButton_crystal()
		{
			int packIdx = packageItemCodeIdx;
			string title = TextManager.Instance["Shop.PackageCrystalAlert.Title"];
			string message = string.Format(TextManager.Instance["Shop.PackageCrystalAlert.Contents"], ModelManager.Instance.PackageStorage.GetPackagePricePriceCrystal(packIdx));

			PopupUtil.ShowAlertPopupOKCancel(title, message, delegate(){

				ApiManager.Instance.CallApi(
					"ReqBuyPackage",
					new Hashtable
				    {
						{"PackageIndex", packIdx},
						{"PackageBuyType", "crystal"}
					},
					delegate(Hashtable data) {
						
						PopupUtil.ShowAlertPopupTextKey("Shop.PackageBuySuccessPopup", delegate(){
							setPackage();
							MainView mainView = transform.root.GetComponentInChildren<MainView>();
							if(mainView != null && ModelManager.Instance.PackageStorage.IsAllSoldOut())
							{
								mainView.PackageShopNotification.SetActive(false);
							}
						});
						
					},
					delegate(int code, string msg, Hashtable param) {
						
						// Code 206 shows the not-enough-payment prompt for crystal, the currency
						// this path spends.
						if(code == 206)
						{
							ErrorHandleUtil.Call_NOT_ENOUGH_PAYMENT("crystal");
						}
						else if(code == 212)
						{
							int invenType = ModelManager.Instance.PackageStorage.rewardInvenCheck(packIdx);
							if(invenType == 1)
							{
								ErrorHandleUtil.ApiErrorHandler(212, null, null, delegate(){
									PageInfoUtil.InventoryAdd(InventoryType.character, null);
								});
							}
							else if(invenType == 2)
							{
								ErrorHandleUtil.ApiErrorHandler(212, null, null, delegate(){
									PageInfoUtil.InventoryAdd(InventoryType.weapon, null);
								});
							}
						}
						else
						{
							ErrorHandleUtil.ApiErrorHandler(code, message, param);
						}
						
					}
				);

			});
		}

		/// <summary>
		/// Returned by PackageSlotView.setPackage; OnSlotPressed branches on these three values.
		/// </summary>
		public enum packageBuyType
		{
			slodout	=	0,
			crystal	=	1,
			cash	=	2
		}
	}
}
