/*
 * Runs the shop popup. Init picks the starting tab from the "pressed_button_type" metadata
 * (default "ruby2"), hooks the tab event and ShopStorage's change events, and selects the tab one
 * frame later. TabChange swaps between the regular slots and the package strip, scrolling the
 * strip to the package reported by buyFirstPackCheck. When shop info changes, the current tab is
 * redrawn; when store prices arrive, they are copied into the cash products. OnDestroy removes the
 * same handlers Init added.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Telreto.FxR.Api;

namespace Telreto.FxR.GUI
{
	public class ShopPopupController : PopupController 
	{
		[SerializeField]
		private string	couponPath;
		ShopPopupView	shopPopupView;
		TabController	tabController;
		/// <summary>
		/// Tracks the tab on screen, so OnShopInfoChanged and ShopPriceReset can redraw it.
		/// </summary>
		private string	curTab = "ruby2";

		[SerializeField]
		Transform packageItemTf;

		[SerializeField]
		UIPanel packagePanel;
		

		public event Action <GameObject >	MakeTab;

		public override void Init (EntityMetaData metaData)
		{
			base.Init (metaData);
			
			this.MakeTab += OnTabPressed;

			if(metaData["pressed_button_type"]!= null)
			{
				curTab = metaData["pressed_button_type"] as string;
			}
			shopPopupView = view as ShopPopupView;
			tabController = this.GetComponentInChildren<TabController>();

			if(ModelManager.Instance.ShopStorage != null)
			{
				// These handlers stay attached to ShopStorage unless OnDestroy removes them, so
				// the subscriptions there and here must stay in step.
				ModelManager.Instance.ShopStorage.OnShopInfoChanged += OnShopInfoChanged;	
				ModelManager.Instance.ShopStorage.OnShopPurchaseListInfoChanged += ShopPriceReset;
			}

			// The tab is chosen a frame after Init: yielding a plain value in a Unity coroutine
			// resumes on the next frame.
			StartCoroutine(SetRubyTabAfter1Frame());
		}

		void Start()
		{
		}
		
		IEnumerator SetRubyTabAfter1Frame()
		{
			yield return 1f;
			if(shopPopupView != null && tabController != null)
			{
				tabController.TabChanger(shopPopupView.Slots, curTab);
			}
		}
		
		protected override void OnDestroy ()
		{
			base.OnDestroy ();
			this.MakeTab -= OnTabPressed;
			if(ModelManager.Instance.ShopStorage != null)
			{
				ModelManager.Instance.ShopStorage.OnShopInfoChanged -= OnShopInfoChanged;
				ModelManager.Instance.ShopStorage.OnShopPurchaseListInfoChanged -= ShopPriceReset;
			}
		}

		private void RefreshCrystalPrice()
		{
			if(tabController != null && shopPopupView != null)
			{
				tabController.TabChanger(shopPopupView.Slots, "crystal");
			}
		}

		public void OnCloseButtonPressed (GameObject sender)
		{
			GUIController.Instance.CloseEntityPopupExceptTooltip ();
        }



		public void OnTabPressed(GameObject sender)
		{
			// The tab name comes from the StringTag on the pressed button.
			curTab = sender.GetComponent<StringTag>().StrTag;

			TabChange(curTab);
		}

		public void TabChange(string selectedTab)
		{
			curTab = selectedTab;
			
			if(curTab.Equals("package"))
			{
				// Each package takes 340 units. For index 2 the strip moves to x = -680 and the
				// panel's clip range is set to x = 680 with an 840 by 300 window, bringing that
				// package into view.
				int packIdx = ModelManager.Instance.PackageStorage.buyFirstPackCheck();
				packageItemTf.localPosition = new Vector3((float)(-(packIdx*340)), 12f, 0);
				packagePanel.clipRange = new Vector4((float)(packIdx*340), 0f, 840f, 300f);
				shopPopupView.Slots.SetActive(false);
				shopPopupView.Slots_Package.SetActive(true);
				tabController.TabChanger(shopPopupView.Slots_Package, selectedTab);
			}
			else
			{
				shopPopupView.Slots.SetActive(true);
				shopPopupView.Slots_Package.SetActive(false);
				tabController.TabChanger(shopPopupView.Slots, selectedTab);
			}
		}
		/// <summary>
		/// Same steps as TabChange; OnShopInfoChanged uses it to redraw the current tab.
		/// </summary>
		public void TabChangeChanged(string selectedTab)
		{
			curTab = selectedTab;
			
			if(curTab.Equals("package"))
			{
				int packIdx = ModelManager.Instance.PackageStorage.buyFirstPackCheck();
				packageItemTf.localPosition = new Vector3((float)(-(packIdx*340)), 12f, 0);
				packagePanel.clipRange = new Vector4((float)(packIdx*340), 0f, 840f, 300f);
				shopPopupView.Slots.SetActive(false);
				shopPopupView.Slots_Package.SetActive(true);
				tabController.TabChanger(shopPopupView.Slots_Package, selectedTab);
			}
			else
			{
				shopPopupView.Slots.SetActive(true);
				shopPopupView.Slots_Package.SetActive(false);
				tabController.TabChanger(shopPopupView.Slots, selectedTab);
			}
		}

		/// <summary>
		/// Codes 1 and 2 open the character and weapon inventory expansions once the alert is
		/// closed; other codes only show the alert.
		/// </summary>
		void OnPackageRestoreFail(int code)
		{
			if (Debug.isDebugBuild) 
			{
				Debug.Log( "OnPackageRestoreFail code : " + code);
			}

			PopupUtil.ShowAlertPopupTextKey("Shop.PackageRestoreFailInvenMax",
			                                delegate() {
				if(code == 1)
				{
					PageInfoUtil.InventoryAdd(InventoryType.character, null);
				}
				else if(code == 2)
				{
					PageInfoUtil.InventoryAdd(InventoryType.weapon, null);
				}
			}
			);
			
			if(Debug.isDebugBuild)
			{
				Debug.Log( "OnPackageRestoreFail finish?");
			}
			
		}

		private void OnShopInfoChanged()
		{
			TabChangeChanged(curTab);
		}

		public void OnCouponPressed()
		{
			GUIController.Instance.OpenEntityPopup(couponPath,
			                                       new PopupEntityMetaData {
				Title = TextManager.Instance["Shop.CouponPopup.Title"],
				Message = TextManager.Instance["Shop.CouponPopup.Contents"],
			});
		}

	    
		public override void OnCancelPressed ()
		{
			base.OnCancelPressed ();
		}

		/// <summary>
		/// Copies store-localized price strings, keyed by market id, into the PriceText of each
		/// cash product.
		/// </summary>
		private void ShopPriceReset(Dictionary <string, string> prices)
		{
            int idx = 0;
			foreach (string key in ModelManager.Instance.ShopStorage.CashProducts.Keys)
			{				
				if(prices.ContainsKey(ModelManager.Instance.ShopStorage.CashProducts[key].MarketId))
				{
					ModelManager.Instance.ShopStorage.CashProducts[key].PriceText = prices[ModelManager.Instance.ShopStorage.CashProducts[key].MarketId];
					Debug.Log(ModelManager.Instance.ShopStorage.CashProducts[key].PriceText);
				}
                else
                {
                    // The first cash product without a price shows the load-failed alert and ends
                    // the loop, so the products after it keep their old text.
                    PopupUtil.ShowAlertPopupTextKey("Shop.ShopPurchaseItemLoadFailedPopup");
                    break;
                }
                idx++;
			}
			
			// The crystal tab is redrawn through RefreshCrystalPrice so it picks up the new price
			// text; other tabs are left alone.
			if(curTab == "crystal")
			{
				RefreshCrystalPrice();
			}
		}
	}
}
