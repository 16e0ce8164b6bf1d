/*
 * Shows the sale shop popup for the sale selected by ShopStorage.SaleShopIndex (0 to 3). Init
 * leaves only that sale's bust shot visible, and one frame later the slots are bound to products.
 * MakeSlots scans the local product list for ids made of "SaleShop_", the sale index and a running
 * slot number. It hands each match to the next slot, together with a tab menu picked from the sale
 * index.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Telreto.FxR.Api;

namespace Telreto.FxR.GUI
{
	public class SaleShopPopupController : PopupController 
	{


		protected SaleShopPopupView saleShopPopupView;


		[SerializeField]
		GameObject	bustshot1;
		[SerializeField]
		GameObject	bustshot2;
		[SerializeField]
		GameObject	bustshot3;
		[SerializeField]
		GameObject	bustshot4;


		public override void Init (EntityMetaData metaData)
		{
			base.Init (metaData);
			saleShopPopupView = view as SaleShopPopupView;

			// An index outside 0 to 3 hides all four bust shots.
			if( ModelManager.Instance.ShopStorage.SaleShopIndex != 0)  bustshot1.SetActive(false);
			if( ModelManager.Instance.ShopStorage.SaleShopIndex != 1)  bustshot2.SetActive(false);
			if( ModelManager.Instance.ShopStorage.SaleShopIndex != 2)  bustshot3.SetActive(false);
			if( ModelManager.Instance.ShopStorage.SaleShopIndex != 3)  bustshot4.SetActive(false);

			// Slot binding is deferred a frame: yielding a plain value in a Unity coroutine
			// resumes on the next frame.
			StartCoroutine(SeTabAfter1Frame());
		}

		IEnumerator SeTabAfter1Frame()
		{
			yield return 1f;
			if(saleShopPopupView != null)
			{
				setController();
			}
		}

		void Start () 
		{

		}

		protected override void OnDestroy ()
		{
			base.OnDestroy ();
		}

		public override void OnCancelPressed ()
		{
			base.OnCancelPressed ();
		}

		private void setController()
		{
			// Slots are filled in the order GetComponentsInChildren returns them, so the k-th slot
			// gets the k-th matched product.
			SmShopSlotController[] slot = saleShopPopupView.Slots.GetComponentsInChildren<SmShopSlotController>();			
			MakeSlots(slot);
		}

		private void MakeSlots(SmShopSlotController[] slotlist)
		{
			Hashtable itemList = ModelManager.Instance.LocalDataStorage.GetPruductItemList();
			// One-based count of slots filled; setcheckidx-1 is both the slot index and the suffix
			// of the next product id sought.
			int setcheckidx = 1;

			string productId;
			productId = productId = "SaleShop_" + ModelManager.Instance.ShopStorage.SaleShopIndex;

			SmShopPopupController.SmTapMenu tapmenu = SmShopPopupController.SmTapMenu.SALEITEM_CRYSTAL;

			// Index 0 and any value not listed keep SALEITEM_CRYSTAL.
			if(ModelManager.Instance.ShopStorage.SaleShopIndex == 1)   tapmenu = SmShopPopupController.SmTapMenu.SALEITEM_STONE_HIGH;
			else if(ModelManager.Instance.ShopStorage.SaleShopIndex == 2)   tapmenu = SmShopPopupController.SmTapMenu.SALEITEM_RUBY;
			else if(ModelManager.Instance.ShopStorage.SaleShopIndex == 3)   tapmenu = SmShopPopupController.SmTapMenu.SALEITEM_STONE_LOW;

			// Starts at 1 and reads up to Idx_N when the table has N keys. Every such key must
			// exist or itemData is null.
			for(int i = 1 ; i <= itemList.Keys.Count ; ++i)
			{				
				string itemIdx = "Idx_" + i;
				Hashtable itemData = itemList[itemIdx] as Hashtable;
				if(itemData.ContainsKey("product_id"))
				{
					string itemData2 = itemData["product_id"] as string;
					// Only the next id in sequence is accepted. With sale index 2 the scan first
					// wants "SaleShop_20" and then "SaleShop_21", so a "SaleShop_21" listed before
					// "SaleShop_20" is passed over.
					string checkstring = productId + (setcheckidx-1).ToString();
					if(string.Equals(itemData2 ,checkstring))
					{
						slotlist[setcheckidx-1].SetSlot(tapmenu, itemIdx);
						setcheckidx++;
						// At most four slots are filled; the slot list must hold at least as many
						// entries as there are products matched.
						if( setcheckidx > 4)
							break;
					}
				}
			}
		}
		public void OnCloseButtonPressed(GameObject sender)
		{
			GUIController.Instance.CloseEntityPopupExceptTooltip ();
		}


		
        
	}
}
