/*
 * Sorts the inventory's actor and weapon lists by the option chosen in a dropdown and keeps that
 * order as the inventory changes. The choice is held in savedId, which is read from and written
 * back to the storage's savedSortId. SortList runs at Init, on each of four inventory change
 * events, and on a new selection. SwitchDropdownList fills the dropdown with localized option
 * names for an equip type and sets the label one frame later. OnDestroy removes the handlers and
 * the dropdown callbacks.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

namespace Telreto.FxR.GUI
{		
	public class ListOverlayPanelController : ControllerBase
	{
		[SerializeField]
		private UIPopupList2 popup;

		[SerializeField]
		private UILabel2 selectedLabel;

		[SerializeField]
		private UISprite downMark;
		
		private int savedId;

		public override void Init(EntityMetaData metadata)
		{
			base.Init(metadata);		
			
			InventoryStorage inventoryStorage = ModelManager.Instance.InventoryStorage;
			if (inventoryStorage != null) {
                savedId = inventoryStorage.savedSortId;
                SortList();

                inventoryStorage.InventoryChangedForSlot += SortList;
                inventoryStorage.InventoryChangedForWeapon += SortList;
                inventoryStorage.InventoryChangedForActor += SortList;
                inventoryStorage.InventoryChangedForMaxSize += SortList;
            }

            if (popup != null) {
                // Opening and folding both turn the arrow by 180 degrees, so it flips with each
                // open and close.
                popup.onDropdownClicked = delegate() {
                    downMark.transform.Rotate( new Vector3(0, 0, 180));
                };
                popup.onDropdownFolded = delegate() {
                    downMark.transform.Rotate( new Vector3(0, 0, 180));
                };
            }
		}

        IEnumerator RenameDefaultValue(InventoryStorage.EquipType equipType)
        {
            // Yielding a value that is not a yield instruction waits one frame. The label then
            // takes the localized entry at savedId, so savedId must fall within that equip type's
            // list.
            yield return 1f;
            selectedLabel.text = TextManager.Instance.GetValue<ArrayList>("Inventory.ListOverlayPanel.DropdownList"+equipType.ToString())[savedId] as string;
        }


		protected override void OnDestroy() {
            if (ModelManager.Instance.InventoryStorage != null)
            {
                ModelManager.Instance.InventoryStorage.InventoryChangedForSlot -= SortList;
                ModelManager.Instance.InventoryStorage.InventoryChangedForWeapon -= SortList;
                ModelManager.Instance.InventoryStorage.InventoryChangedForActor -= SortList;
                ModelManager.Instance.InventoryStorage.InventoryChangedForMaxSize -= SortList;
            }

            if (popup != null) {
                popup.onDropdownClicked = null;
                popup.onDropdownFolded = null;
            }
		}

		public void OnSelectionChange()
		{
            // The handlers are removed around ForceInvoke so the forced notification reaches other
            // listeners without running SortList here a second time.
            savedId = popup.selectedId;
			SortList();
            if (ModelManager.Instance.InventoryStorage != null) {
                ModelManager.Instance.InventoryStorage.savedSortId = savedId;
                ModelManager.Instance.InventoryStorage.InventoryChangedForSlot -= SortList;
                ModelManager.Instance.InventoryStorage.InventoryChangedForWeapon -= SortList;
                ModelManager.Instance.InventoryStorage.InventoryChangedForActor -= SortList;
                ModelManager.Instance.InventoryStorage.InventoryChangedForMaxSize -= SortList;
                ModelManager.Instance.InventoryStorage.ForceInvoke();
                ModelManager.Instance.InventoryStorage.InventoryChangedForSlot += SortList;
                ModelManager.Instance.InventoryStorage.InventoryChangedForWeapon += SortList;
                ModelManager.Instance.InventoryStorage.InventoryChangedForActor += SortList;
                ModelManager.Instance.InventoryStorage.InventoryChangedForMaxSize += SortList;
            }
		}

		public void SortList()
		{	
			List<ActorModel> actorsList = ModelManager.Instance.InventoryStorage.Actors;
			List<WeaponModel> weaponsList = ModelManager.Instance.InventoryStorage.Weapons;
			
			// The cases follow SortBy values 0 to 4, and each sorter is applied to both lists. Any
			// other id leaves both lists in their current order.
			switch(savedId)
			{
			case (int)SortBy.Time:
				actorsList.Sort(Sorters.InventorySorters.SortByKey);
				weaponsList.Sort(Sorters.InventorySorters.SortByKey);
				break;
			case (int)SortBy.AttackUp:
				actorsList.Sort(Sorters.InventorySorters.SortByAttack);
				weaponsList.Sort(Sorters.InventorySorters.SortByAttack);
				break;
			case (int)SortBy.CooltimeUp:
				actorsList.Sort(Sorters.InventorySorters.SortBySpeed);
				weaponsList.Sort(Sorters.InventorySorters.SortBySpeed);
				break;
			case (int)SortBy.TypeUp:
				actorsList.Sort(Sorters.InventorySorters.SortByType);
				weaponsList.Sort(Sorters.InventorySorters.SortByType);
				break;
			case (int)SortBy.RankUp:
				actorsList.Sort(Sorters.InventorySorters.SortByRank);
				weaponsList.Sort(Sorters.InventorySorters.SortByRank);
				break;
            default:
                break;
            }

		}
        public void Start()
        {
            SwitchDropdownList(InventoryStorage.EquipType.Actor);
        }

        public void SwitchDropdownList(InventoryStorage.EquipType equipType) {

            

            if (ModelManager.Instance.InventoryStorage != null) {
                // Takes the saved choice from storage when the storage exists; otherwise the
                // current savedId stays.
                savedId = ModelManager.Instance.InventoryStorage.savedSortId;
            }

           popup.items.Clear();
            foreach (string s in TextManager.Instance.GetValue<ArrayList>("Inventory.ListOverlayPanel.DropdownList"+equipType.ToString())) {
                popup.items.Add(s);
            }

            StartCoroutine(RenameDefaultValue(equipType));



        }
		/// <summary>
		/// Values match the dropdown positions and the ids stored in savedSortId.
		/// </summary>
		private enum SortBy
		{
			Time = 0,
			AttackUp = 1,
			CooltimeUp = 2,
			TypeUp = 3,
			RankUp = 4,
		}
	}
}
