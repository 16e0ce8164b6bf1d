/*
 * Fills a summon-stone shop popup with up to six product slots for the selected tab. Init picks
 * the starting tab from optional TapPos metadata. A coroutine then waits a frame before
 * setController rebuilds the slots and moves the tab highlight to match. The tab button handlers
 * rerun setController, and SelectTap is the state shared by these steps.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using Telreto.FxR.Common;
using Telreto.FxR.Api;
using Telreto.FxR;

namespace Telreto.FxR.GUI
{
	public class SmShopPopupController : PopupController
	{
		[SerializeField]
		TapBase TapMenu;

		SmShopPopupView SmshopPopupView;

		public enum SmTapMenu{
			STONE_HIGH = 0,
			STONE_MID=1,
			STONE_LOW=2,
			SALEITEM_CRYSTAL=3,
			SALEITEM_STONE_HIGH = 4,
			SALEITEM_RUBY = 5,
			SALEITEM_STONE_LOW = 6
		}
		SmTapMenu SelectTap;

		public override void Init(EntityMetaData metaData)
		{
			base.Init (metaData);
			this.SmshopPopupView = this.view as SmShopPopupView;

			// Replaces the serialized TapMenu reference with the TapBase on this same GameObject.
			this.TapMenu = GetComponent<TapBase> ();
			this.SelectTap = SmTapMenu.STONE_HIGH;

			if (metaData ["TapPos"] != null) {
				// The boxed value must be an int for this cast; positions outside 0 to 2 keep the
				// STONE_HIGH default.
				int pos = (int)metaData ["TapPos"];
				switch (pos) {
				case 0:
					this.SelectTap = SmTapMenu.STONE_HIGH; break;
				case 1:
					this.SelectTap = SmTapMenu.STONE_MID; break;
				case 2:
					this.SelectTap = SmTapMenu.STONE_LOW; break;
				}
			}

			StartCoroutine (SeTabAfter1Frame ());
		}

		IEnumerator SeTabAfter1Frame(){
			
			// Yielding a plain float makes Unity resume the coroutine on the next frame.
			yield return 1f;
	
			if (null != this.SmshopPopupView) {
				this.setController ();
			}
		}
		#region eventHandling
		public void OnCloseButtonPressed(GameObject sender)
		{
			GUIController.Instance.CloseEntityPopupExceptTooltip();
		}

		#endregion

		/// <summary>
		/// Initializes the tab control and fills the slots under the view's Slots object for
		/// SelectTap. It then highlights tab 0, 1 or 2.
		/// </summary>
		void setController(){
			this.TapMenu.Init ();
			SmShopSlotController[] slotlist = this.SmshopPopupView.Slots.GetComponentsInChildren<SmShopSlotController>();

			this.MakeSlots (slotlist,this.SelectTap);
			switch(SelectTap){
			case SmTapMenu.STONE_HIGH:
				this.TapMenu.TapChange (0);break;
			case SmTapMenu.STONE_MID:
				this.TapMenu.TapChange (1);break;
			case SmTapMenu.STONE_LOW:
				this.TapMenu.TapChange (2);break;
			}
		}

		void MakeSlots(SmShopSlotController[] slotlist, SmTapMenu productType) {
			
			Hashtable shopStorage = ModelManager.Instance.LocalDataStorage.GetPruductItemList();

			// count is the next expected product number, and count minus one is the slot it fills.
			int count = 1;
			string finder = string.Empty;
			switch (productType) {
			case SmTapMenu.STONE_HIGH:
				finder = "summon_stone_gold_";
				break;
			case SmTapMenu.STONE_MID:
				finder = "summon_stone_silver_";
				break;
			case SmTapMenu.STONE_LOW:
				finder = "summon_stone_ruby_";
				break;
			}

			// The loop reads up to Idx_N when the table has N keys. A gap in the sequence leaves
			// later slots unfilled.
			for (int i = 1; i <= shopStorage.Keys.Count; i++) {

				string key = "Idx_" + (i);

				Hashtable itemDic = shopStorage[key] as Hashtable;
				if (itemDic.ContainsKey ("product_id")) {
					string compare = itemDic["product_id"] as string;
					// Example for STONE_MID: the first match must equal summon_stone_silver_1 and
					// fills slot 0, then the search moves to summon_stone_silver_2. A number found
					// at a lower Idx than its predecessor is passed over.
					string finder2 = finder + (count).ToString ();
					if (string.Equals(compare,finder2)) {
						slotlist [count-1].SetSlot (productType, key);
						count++;
						if (count > 6) {
							break;
						}
					}
				}
			}
		}

		#region TapButtonChange
		/// <summary>
		/// Each tab handler ignores a press on the tab already selected, so slots are rebuilt only
		/// on a change.
		/// </summary>
		public void OnTapButton_High(){
			if (this.SelectTap != SmTapMenu.STONE_HIGH) {
				this.SelectTap = SmTapMenu.STONE_HIGH;
				this.setController ();
			}
		}
		public void OnTapButton_Mid(){
			if (this.SelectTap != SmTapMenu.STONE_MID) {
				this.SelectTap = SmTapMenu.STONE_MID;
				this.setController ();
			}
		}
		public void OnTapButton_Low(){
			if (this.SelectTap != SmTapMenu.STONE_LOW) {
				this.SelectTap = SmTapMenu.STONE_LOW;
				this.setController ();
			}
		}
		#endregion
	}
}
