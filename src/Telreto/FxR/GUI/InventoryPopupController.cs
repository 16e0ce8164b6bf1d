/*
 * Drives an inventory popup where the player picks actors and weapons, previews them on one of the
 * party slots and equips, sells, trains or rerolls options for them. Init subscribes to the list
 * controller's selection events and the storage's change events. It then disables every panel and
 * shows a loading overlay, and hands off to a delayed coroutine that builds the list, centers it
 * on the requested item or slot and turns the panels back on. A scratch slot, virtualSlotModel,
 * holds the pairing being previewed; SlotPressed and the selection handlers fill it, and Refresh
 * compares it with the real slot to set the buttons. Each server action builds a Hashtable
 * request, shows a loading overlay and closes all overlays again in both its success and failure
 * callbacks. Tutorial hooks move the inventory tutorial on when the equip and train buttons are
 * pressed.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Telreto.FxR.Api;

namespace Telreto.FxR.GUI
{
    /// <summary>
    /// Popup controller for the inventory screen; base.Init must run before anything reads the
    /// view, and OnDestroy must run base.OnDestroy and then drop every event subscription made in
    /// Init.
    /// </summary>
    public class InventoryPopupController : PopupController
	{
		#region Variables
		//Inspector 정의
        [SerializeField]
        InventoryPopupView      inventoryPopupView  = null;
		//Variables
        InventoryListController inventoryListController     = null;
        /// <summary>
        /// Looked up among the children in Init; used to sort the list when storage changes and to
        /// switch the dropdown when a slot is pressed; only the SlotPressed use checks it for null.
        /// </summary>
        ListOverlayPanelController listOverlayPanelController = null;

        /// <summary>
        /// Which side of the slot the popup is editing, Actor or Weapon; set by InitBasedOnType and
        /// by SlotPressed, and read by Refresh, the equip button and the capacity button.
        /// </summary>
        InventoryStorage.EquipType curInventoryType;
		/// <summary>
		/// Index into the storage slot list of the slot being edited; copied from tagetSlotNum or
		/// the coroutine's index once the delayed setup runs, and used by Refresh to index SlotList
		/// directly, so it must stay inside that list's range.
		/// </summary>
		int curSlotNumber;
		
		/// <summary>
		/// Scratch pairing of actor and weapon shown in the preview; it is compared by reference
		/// with the real slot to decide between equip and unequip, and handlers write into it
		/// instead of into storage.
		/// </summary>
		[SerializeField]
		SlotModel virtualSlotModel;
		
		/// <summary>
		/// Popup opened for info, upgrade results and option change results, all built from
		/// GotchaPopupEntityMetaData.
		/// </summary>
		[SerializeField]
		string popupPath;
		
        /// <summary>
        /// Popup that asks to confirm a training purchase; opened from OpenTrainPopup.
        /// </summary>
        [SerializeField]
        string trainPopupPath;
		
        /// <summary>
        /// Popup that asks to confirm an option change purchase; opened from OpenChangeOptionPopup.
        /// </summary>
        [SerializeField]
        string opChangePopupPath;

        /// <summary>
        /// Key of the item last sent for training or option change; the success callbacks look the
        /// item up again by this key, and Retrain reopens training for it, so both flows share and
        /// overwrite it.
        /// </summary>
        string tracedTrainInventorykey;
		
		//Tutorial Dialog 받아오기.
        bool useForTutorialBlock = false;
        /// <summary>
        /// Starts false so the first weapon selection event only sets it; from the second event on
        /// each selection resumes the tutorial tooltips. useForTutorialBlock does the same for
        /// actor selections.
        /// </summary>
        bool useForTutorialBlockWeapon = false;
		 
		/// <summary>
		/// List position of the item being sold, captured before the sale so OnSellSucceed can pick
		/// the neighbour that now sits there; -1 until a sell button press sets it.
		/// </summary>
		int previousModelIndex = -1;
        /// <summary>
        /// Sound name played after a sale or equip succeeds; Equip clears it to empty for weapons
        /// and for actors that are not found.
        /// </summary>
        string currentVoiceName = string.Empty;

        /// <summary>
        /// Public copy of the equip/unequip decision made in the last Refresh.
        /// </summary>
        public bool isUnequipMode = false;
		
        /// <summary>
        /// Every UIPanel under this popup's parent, collected in Init; disabled while loading and
        /// enabled again by both delayed setup coroutines.
        /// </summary>
        UIPanel[] panels;
		#endregion
		
		#region Tutorial

        /// <summary>
        /// Tooltip steps shown in phase 0 of the inventory tutorial, paired with the button names
        /// in invenTooltipsButtons.
        /// </summary>
        [SerializeField]
        List<TutorialManager.TutorialInfo> invenTooltips = new List<TutorialManager.TutorialInfo>();
        [SerializeField]
        List<string> invenTooltipsButtons = new List<string>();

        [SerializeField]
        List<TutorialManager.TutorialInfo> invenTooltips2 = new List<TutorialManager.TutorialInfo>();
        [SerializeField]
        List<string> invenTooltipsButtons2 = new List<string>();

        [SerializeField]
        List<TutorialManager.TutorialInfo> invenTooltips3 = new List<TutorialManager.TutorialInfo>();
        [SerializeField]
        List<string> invenTooltipsButtons3 = new List<string>();

    
        //Inventory 조건.
        InventoryStorage inventoryStorage = null;
        /// <summary>
        /// Item type parsed from the last metadata handled by InitBasedOnType; it chooses which key
        /// SetCenterAfter1Frame writes to InventorySelectWeaponKey and whether the slot arrows keep
        /// the weapon view.
        /// </summary>
        InventoryItemType invenType;
        /// <summary>
        /// Slot chosen by metadata or the slot arrows, kept across tab switches; the arrows cycle
        /// it through 0, 1 and 2, and it is passed as TargetSlot whenever the popup rebuilds
        /// itself.
        /// </summary>
        int tagetSlotNum = 0;

        /// <summary>
        /// Serialized, and then replaced in Init by the TapBase on this object; InitBasedOnType
        /// uses it before that replacement on the first call, so the inspector reference must
        /// already be set.
        /// </summary>
        [SerializeField]
        TapBase TapMenu = null;
		
        #endregion
				
        private void Start()
		{
        }
		
        /// <summary>
        /// Sets up subscriptions, hides the panels behind a loading overlay and routes the metadata
        /// to one of the delayed centering coroutines. InitBasedOnType runs at once, while the
        /// StartCoroutine arguments are evaluated, so tabs, focus and popup type are set before any
        /// coroutine resumes.
        /// </summary>
        public override void Init(EntityMetaData metaData)
        {
            base.Init(metaData);
			
            // Both controllers are optional children; code paths that find them null skip list
            // work or throw, depending on the path.
            inventoryListController = GetComponentInChildren<InventoryListController>();
            listOverlayPanelController = GetComponentInChildren<ListOverlayPanelController>();
			// These two handlers update the preview and call Refresh whenever the list's centered
			// item changes.
			if (inventoryListController != null)
			{
				inventoryListController.SelectedActorChanged += OnListSelectedActorChanged;
				inventoryListController.SelectedWeaponChanged += OnListSelectedWeaponChanged;
			}

            // If storage is missing, inventoryStorage stays null and the coroutines skip building
            // the list, but the panels are still enabled again.
            if (ModelManager.Instance.InventoryStorage != null)
            {
				inventoryStorage = ModelManager.Instance.InventoryStorage;
				// Storage raises these events after the inventory changes; each handler is removed
				// again in OnDestroy.
				inventoryStorage.InventoryChangedForSlot += OnInventoryChangedForSlot;
				inventoryStorage.InventoryChangedForWeapon += OnInventoryChangedForWeapon;
				inventoryStorage.InventoryChangedForActor += OnInventoryChangedForActor;
				inventoryStorage.InventoryChangedForMaxSize += OnInventoryChangedForInvenMaxSize;
            }
			
			// Replaces the serialized reference; if the base view is not an InventoryPopupView
			// this becomes null and every later view call throws.
			inventoryPopupView = view as InventoryPopupView;
			
			// Collected from the parent, so panels outside this object but under the same parent
			// are switched too.
			panels = transform.parent.GetComponentsInChildren<UIPanel>();
			// The overlay and the disabled panels stay until a SetCenterAfter1Frame coroutine
			// finishes and closes all overlay panels.
			PopupUtil.ShowLoadingOverlayPopupTextKey("Inventory.InventoryLoading");
			
			foreach (UIPanel panel in panels)
			{
				panel.enabled = false;
			}
			
            // Three routes. With a target_type string and a target_id string, the list is centered
            // on the item with that key after a one second wait. With only a slot, or no type at
            // all, the slot index route waits one frame. With neither, slot 0 is used. For example
            // target_type "WEAPON" with target_id "57" takes the key route.
            if (metaData["target_type"] is string)
            {
                if (metaData["target_id"] is string)
                {
                    // A boxed non-int here (a long, say) fails the unboxing cast with
                    // InvalidCastException, as at every (int) cast of target_slot.
                    tagetSlotNum = metaData["target_slot"] != null ? (int)metaData["target_slot"] : 0;
                    // tagetSlotNum is written before this call, and the string coroutine reads it
                    // only after its wait, so the slot is in place either way.
                    StartCoroutine(SetCenterAfter1Frame(metaData["target_id"] as string, InitBasedOnType(metaData)));
                }
                else if (metaData["target_slot"] != null)
                {
                    // The slot number is stored after the coroutine starts; this is safe because
                    // the coroutine's first statement is a yield.
                    StartCoroutine(SetCenterAfter1Frame((int)metaData["target_slot"], InitBasedOnType(metaData)));

                    tagetSlotNum = (int)metaData["target_slot"];
                }
				else
				{
					StartCoroutine(SetCenterAfter1Frame(0, InitBasedOnType(metaData)));
                    tagetSlotNum = 0;
				}
            }
            else if (metaData["target_slot"] != null)
            {
				StartCoroutine(SetCenterAfter1Frame((int)metaData["target_slot"], InitBasedOnType(metaData)));

                tagetSlotNum = (int)metaData["target_slot"];
            }
            else
            {
                StartCoroutine(SetCenterAfter1Frame(0, InitBasedOnType(metaData)));
                tagetSlotNum = 0;
            }

            // Started after routing so the tutorial check happens a frame later, once the tab and
            // list have been set up.
            StartCoroutine(InitTutorials());

            // Re-fetches the tab component and initializes it again after InitBasedOnType has
            // already switched tabs on the serialized reference.
            TapMenu = GetComponent<TapBase>();
            TapMenu.Init();
        }

        private InventoryItemType InitBasedOnType(EntityMetaData metaData)
        {
            // Missing or unparsable target_type falls back to ACTOR through the default passed to
            // EnumParser.
            InventoryItemType invenType = EnumParser.Parse(metaData["target_type"] as string, InventoryItemType.ACTOR);
			
			// Records the opening parameters with OfflineManager, using -1 when there is no slot
			// and the parsed type's name; the weapon and actor change handlers later compare
			// against this stored type.
			OfflineManager.Instance.SetInventoryMetaData(metaData["target_slot"] == null ? -1 : (int)metaData["target_slot"], null, invenType.ToString());
			
			// The local shadows the field, so the field is written explicitly here.
			this.invenType = invenType;
			
            // Tab 0 is the actor list and tab 1 the weapon list; any other item type, PARTY for
            // example, changes neither curInventoryType nor the tab, and only the popup type is
            // applied.
            switch (invenType)
            {
                case InventoryItemType.ACTOR:
                    curInventoryType = InventoryStorage.EquipType.Actor;
                    TapMenu.Init();
                    TapMenu.TapChange(0);
                    if (metaData["target_slot"] != null)
                    {
                        inventoryPopupView.SetFocusedSlot((int)metaData["target_slot"], InventoryStorage.EquipType.Actor);
                    }
                    else
                    {
                        inventoryPopupView.SetFocusedSlot(0, InventoryStorage.EquipType.Actor);
                    }
                    break;
                case InventoryItemType.WEAPON:
                    curInventoryType = InventoryStorage.EquipType.Weapon;
                    TapMenu.Init();
                    TapMenu.TapChange(1);
                    if (metaData["target_slot"] != null)
                    {
                        inventoryPopupView.SetFocusedSlot((int)metaData["target_slot"], InventoryStorage.EquipType.Weapon);
                    }
                    else
                    {
                        inventoryPopupView.SetFocusedSlot(0, InventoryStorage.EquipType.Weapon);
                    }
                    break;
            }
			
            // Applied on every call, including the tab switches that run through Init_Tap.
            SetPopupType(metaData);
			
			return invenType;
        }
		
        /// <summary>
        /// Only For_sell changes anything: it hides the equip button and flags the view for
        /// selling. A later call with Normal does not show the button again.
        /// </summary>
        private void SetPopupType(EntityMetaData metaData)
		{
            if (metaData["inventory_popup_type"] is string)
            {
                InventoryEntityMetaData.InventoryPopupType popupType = EnumParser.Parse(metaData["inventory_popup_type"] as string, InventoryEntityMetaData.InventoryPopupType.Normal);

                switch (popupType)
                {
                    case InventoryEntityMetaData.InventoryPopupType.For_sell:
                        inventoryPopupView.SetEquipButtonShown(false);
						inventoryPopupView.isForSell = true;
                        break;
                }
            }
		}
		
		/// <summary>
		/// The storage lives on the ModelManager singleton and can outlive this popup, so its
		/// events must not keep pointing at a destroyed controller.
		/// </summary>
		protected override void OnDestroy()
		{
			base.OnDestroy();

			if (inventoryListController != null)
			{
				inventoryListController.SelectedActorChanged -= OnListSelectedActorChanged;
				inventoryListController.SelectedWeaponChanged -= OnListSelectedWeaponChanged;
			}

			if (inventoryStorage != null)
			{
				inventoryStorage.InventoryChangedForSlot -= OnInventoryChangedForSlot;
				inventoryStorage.InventoryChangedForWeapon -= OnInventoryChangedForWeapon;
				inventoryStorage.InventoryChangedForActor -= OnInventoryChangedForActor;
				inventoryStorage.InventoryChangedForMaxSize -= OnInventoryChangedForInvenMaxSize;
			}
		}

        /// <summary>
        /// Re-routes the popup for a tab or slot change with the same rules as Init, but without
        /// new subscriptions, loading overlay or panel disabling. The coroutines still enable the
        /// panels and close all overlays when they finish. The key route leaves tagetSlotNum as it
        /// was.
        /// </summary>
        public void Init_Tap(EntityMetaData metaData)
		{
            if (metaData["target_type"] is string)
            {
                if (metaData["target_id"] is string)
                {
                    StartCoroutine(SetCenterAfter1Frame(metaData["target_id"] as string, InitBasedOnType(metaData)));
                }
                else if (metaData["target_slot"] != null)
                {
                    StartCoroutine(SetCenterAfter1Frame((int)metaData["target_slot"], InitBasedOnType(metaData)));
                    tagetSlotNum = (int)metaData["target_slot"];
                }
                else
                {
                    StartCoroutine(SetCenterAfter1Frame(0, InitBasedOnType(metaData)));
                    tagetSlotNum = 0;
                }
            }
            else if (metaData["target_slot"] != null)
            {
                StartCoroutine(SetCenterAfter1Frame((int)metaData["target_slot"], InitBasedOnType(metaData)));
                tagetSlotNum = (int)metaData["target_slot"];
            }
            else
            {
                StartCoroutine(SetCenterAfter1Frame(0, InitBasedOnType(metaData)));
                tagetSlotNum = 0;
            }

            StartCoroutine(InitTutorials());
        }
		
		/// <summary>
		/// Key route: despite the name it waits one second of scaled time, then centers the list on
		/// the item whose inventory key matches id. Types other than ACTOR and WEAPON skip the list
		/// work but still enable the panels.
		/// </summary>
		private IEnumerator SetCenterAfter1Frame(string id, InventoryItemType type)
		{
			yield return new WaitForSeconds(1);
			// The slot number comes from the field, because this route's metadata carries a key
			// rather than an index.
			curSlotNumber = tagetSlotNum;
			
			if (inventoryListController != null && inventoryStorage != null)
			{
				switch (type)
				{
					case InventoryItemType.ACTOR:
						SetCenterActor(id);
						break;
						
					case InventoryItemType.WEAPON:
						SetCenterWeapon(id);
						break;
				}
			}
			
            foreach (UIPanel panel in panels)
			{
				panel.enabled = true;
			}
			
			// Closes the loading overlay opened in Init; ShouldCheckSelected is set only after the
			// list has been built and centered.
			GUIController.Instance.CloseEntityAllOverlayPanels();
            if (inventoryListController != null)
                inventoryListController.ShouldCheckSelected = true;
        }
		
		/// <summary>
		/// Slot route: a boxed float is not a YieldInstruction, so Unity resumes this after one
		/// frame. It builds the list around the item already equipped in the slot and lets
		/// SlotPressed fill the preview.
		/// </summary>
		private IEnumerator SetCenterAfter1Frame(int index, InventoryItemType type)
		{
			yield return (object)1.0f;
			curSlotNumber = index;
			
			if (inventoryListController != null && inventoryStorage != null)
			{
                // The real slot at index; its actor and weapon decide where the list opens.
                var selected = inventoryStorage.GetSlotWithIndex(index, inventoryStorage.SlotList);

                if (type == InventoryItemType.WEAPON)
				{
            		// On the weapon side the preview uses the slot's own actor, so weapons are
            		// shown on the character that would carry them.
            		virtualSlotModel.ActorModel = selected.ActorModel;
                    // An empty slot opens the list at position 0.
                    int weaponIndex = selected.WeaponModel != null? inventoryStorage.GetModelCount(selected.WeaponModel):0;
					inventoryListController.MakeList(InventoryItemType.WEAPON, weaponIndex);
					// The one-argument SlotPressed reads the slot again through curSlotNumber,
					// which was set just above.
					SlotPressed(InventoryItemType.WEAPON);
				}
				else if (type == InventoryItemType.ACTOR)
				{
                    int actorIndex = selected.ActorModel != null ? inventoryStorage.GetModelCount(selected.ActorModel) : 0;
                    inventoryListController.MakeList(InventoryItemType.ACTOR, actorIndex);
                    // The actor side passes the slot already fetched, so it is not looked up
                    // twice.
                    SlotPressed(InventoryItemType.ACTOR, selected);
				}
				
                // The weapon side records the slot actor's best value, and the actor side records
                // the equipped weapon's id; "noItem" is stored when that part of the slot is
                // empty. invenType equals type here because both come from the same
                // InitBasedOnType call.
                if (invenType == InventoryItemType.WEAPON)
                {
                    if (selected.ActorModel != null)
                        ModelManager.Instance.InventoryStorage.InventorySelectWeaponKey = selected.ActorModel.best;
                    else
                        ModelManager.Instance.InventoryStorage.InventorySelectWeaponKey = "noItem";
                }
                else if (selected.WeaponModel != null)
                    ModelManager.Instance.InventoryStorage.InventorySelectWeaponKey = selected.WeaponModel.Id;
                else
                    ModelManager.Instance.InventoryStorage.InventorySelectWeaponKey = "noItem";
            }
			
            foreach (UIPanel panel in panels)
			{
				panel.enabled = true;
			}
			
			GUIController.Instance.CloseEntityAllOverlayPanels();
            if ( inventoryListController != null)
                inventoryListController.ShouldCheckSelected = true;
        }
		
		/// <summary>
		/// Builds the weapon list opened at the keyed weapon's position; an unknown key opens it at
		/// position 0 and leaves the centering to the list's defaults.
		/// </summary>
		private void SetCenterWeapon(string invenId)
		{
            WeaponModel dataToUse = inventoryStorage.GetWeaponByKey(invenId);

            int weaponIndex = dataToUse != null ? inventoryStorage.GetModelCount(dataToUse) : 0;
            inventoryListController.MakeList(InventoryItemType.WEAPON, weaponIndex);

            if (dataToUse != null)
				inventoryListController.SetCenterForList(dataToUse);
		}
		
		/// <summary>
		/// Same as SetCenterWeapon, for actors.
		/// </summary>
		private void SetCenterActor(string invenId)
		{
			ActorModel dataToUse = inventoryStorage.GetActorByKey(invenId);

            int actorIndex = dataToUse != null ? inventoryStorage.GetModelCount(dataToUse) : 0;
            inventoryListController.MakeList(InventoryItemType.ACTOR, actorIndex);

            if (dataToUse != null)
				inventoryListController.SetCenterForList(dataToUse);
		}
		
		/// <summary>
		/// Checks run in order: the item must be owned, then it must not be equipped; only then is
		/// a confirmation shown with the price and the localized name. For example an actor with Id
		/// "12" reads its name from "Hero.12.Name". Cancel does nothing.
		/// </summary>
		public void Sell(InventoryStorage.EquipType equipType, string inventoryKey)
		{
			bool hasItem = inventoryStorage.HasItem(equipType, inventoryKey);

            if (!hasItem)
            {
				PopupUtil.ShowAlertPopupTextKey("Inventory.NoEquipPopup", () => { return; });
				return;
            }
			
			bool isEquipped = inventoryStorage.IsEquipped(equipType, inventoryKey);

            if (isEquipped)
            {
				PopupUtil.ShowAlertPopupTextKey("Inventory.CannotSellEquippedItemPopup", () => { return; });
				return;
            }
			
			switch (equipType)
			{
				case InventoryStorage.EquipType.Actor:
                    {
                        ActorModel actorModel = inventoryStorage.GetActorByKey(inventoryKey);
                        // GetActorByKey is not null-checked here; HasItem succeeding above is what
                        // makes the lookup expected to find the actor.
                        PopupUtil.ShowAlertPopupOKCancel("Gotcha.SellActor", new string[] { actorModel.Price.ToString(), TextManager.Instance["Hero." + actorModel.Id + ".Name"] },
                                                            () => {
                                                                // The actor is looked up again inside the OK
                                                                // callback to keep its die sound, which
                                                                // OnSellSucceed plays after the server confirms.
                                                                currentVoiceName = inventoryStorage.GetActorByKey(inventoryKey).dieSoundName;
                                                                SendSell(InventoryStorage.EquipType.Actor, inventoryKey);
                                                            },
                                                            () => { return; });
                    }
					break;
				
				case InventoryStorage.EquipType.Weapon:
                    {
                        WeaponModel weaponModel = inventoryStorage.GetWeaponByKey(inventoryKey);
                        PopupUtil.ShowAlertPopupOKCancel("Gotcha.SellWeapon", new string[] { weaponModel.Price.ToString(), TextManager.Instance["Weapon." + weaponModel.Id + ".Name"] },
                                                            () => {
                                                                SendSell(InventoryStorage.EquipType.Weapon, inventoryKey);
                                                            },
                                                            () => { return; });
                    }
					break;
				
				// Types other than Actor and Weapon only show a generic alert and send nothing.
				default:
                    PopupUtil.ShowAlertPopupTextKey("Gotcha.SellItem", null, () => { return; });

                    break;
			}
		}
		
		/// <summary>
		/// Sends the sale request. The item key must be numeric: Convert.ToInt64 throws
		/// FormatException on other text before anything is sent.
		/// </summary>
		private void SendSell(InventoryStorage.EquipType equipType, string inventoryKey)
		{
			Hashtable parameters = new Hashtable()
			{
				{ "UID", ModelManager.Instance.UserDataStorage.UID },
				{ "Type", (int)equipType },
				{ "ItemIdx", Convert.ToInt64(inventoryKey) },
				{ "Ruby", OfflineManager.Instance.Ruby },
			};
			
			ActorModel sellTarget = inventoryStorage.GetActorByKey(inventoryKey);
			
			int prevMoney = ModelManager.Instance.UserDataStorage.Money;
			string prevType = ToApiString(equipType);

            // The overlay is closed by both OnSellSucceed and OnSellFailed.
            PopupUtil.ShowLoadingOverlayPopupTextKey("Inventory.SellLoading");
			ApiManager.Instance.CallApi("ReqItemSellProcessor", parameters, (datas) => {
				OnSellSucceed(datas, prevMoney, prevType);
            }, OnSellFailed);
		}
		
		/// <summary>
		/// After a sale the list is one shorter, and previousModelIndex, treated as a position in
		/// Actors or Weapons, now names the item that followed the sold one. If the sold item was
		/// last, the index steps back one. Example: 5 actors, the one at 4 is sold, Count becomes
		/// 4, so the preview moves to index 3. An emptied list skips the preview update.
		/// </summary>
		private void OnSellSucceed(Hashtable response, int prevMoney, string type)
		{
			GUIController.Instance.CloseEntityAllOverlayPanels();
            
            if (inventoryListController.InventoryTypeToUse == InventoryItemType.ACTOR && inventoryStorage.Actors.Count != 0)
			{
				if (previousModelIndex == inventoryStorage.Actors.Count)
				{
					previousModelIndex--;
				}
				
                // The die sound is played only when an actor is sold; a weapon sale plays nothing
                // here.
                if (SoundController.Instance != null)
                    SoundController.Instance.PlayEffectIndependant(0.5f, currentVoiceName);

				virtualSlotModel.ActorModel = inventoryStorage.Actors[previousModelIndex];
				SlotPressed(inventoryListController.InventoryTypeToUse, virtualSlotModel);
			}
            else if (inventoryListController.InventoryTypeToUse == InventoryItemType.WEAPON && inventoryStorage.Weapons.Count != 0)
			{
				if (previousModelIndex == inventoryStorage.Weapons.Count)
				{
					previousModelIndex--;
				}

                virtualSlotModel.WeaponModel = inventoryStorage.Weapons[previousModelIndex];

				SlotPressed(inventoryListController.InventoryTypeToUse, virtualSlotModel);
			}

            // Any GotchaView in the same scene root has its inventory previews refreshed, because
            // the sale changed what is owned.
            GotchaView gotchaView = transform.root.GetComponentInChildren<GotchaView>();

            if (gotchaView != null)
				gotchaView.SetInvenPreviews();
		}
		
		/// <summary>
		/// Closes the loading overlay and hands the error to the shared API handler.
		/// </summary>
		private void OnSellFailed(int errorCode, string errorMsg, Hashtable param)
		{
			GUIController.Instance.CloseEntityAllOverlayPanels();
			ErrorHandleUtil.ApiErrorHandler(errorCode, errorMsg, param);
        }
		
		/// <summary>
		/// Requests a level-up for the item, sending the current tutorial phase along. Nothing is
		/// sent when storage is missing, but the parameters, including the numeric key conversion,
		/// are built first.
		/// </summary>
		public void Train(InventoryStorage.EquipType equipType, string inventoryKey)
		{
			Hashtable parameters = new Hashtable()
			{
				{ "UID", ModelManager.Instance.UserDataStorage.UID },
				{ "Type", (int)equipType },
				{ "ItemIdx", Convert.ToInt64(inventoryKey) },
				{ "Ruby", OfflineManager.Instance.Ruby },
                { "TutorialPhase" , TutorialManager.Instance.Phase}
			};
			
			if (inventoryStorage != null)
			{
				PopupUtil.ShowLoadingOverlayPopupTextKey("Inventory.Training");
				// Kept for OnTrainSucceed and the Retrain button in the result popup.
				tracedTrainInventorykey = inventoryKey;
				
				int prevMoney = ModelManager.Instance.UserDataStorage.Money;
				string prevType = ToApiString(equipType);
				
				ApiManager.Instance.CallApi("ReqItemLevelUpProcessor", parameters, (datas) => {
                    OnTrainSucceed(datas, prevMoney, prevType);
                }, OnTrainFailed);
			}
		}
		
		/// <summary>
		/// The item is fetched again by the saved key so the preview, the list center and the
		/// upgrade popup use the post-upgrade model. Retrain in the popup calls OnRetrainButton,
		/// which reopens the training confirmation for the same key.
		/// </summary>
		private void OnTrainSucceed(Hashtable response, int prevMoney, string type)
		{
			GUIController.Instance.CloseEntityAllOverlayPanels();
			
			if (inventoryStorage != null)
			{
				// Anything that is not the actor list takes the weapon branch.
				if (inventoryListController.InventoryTypeToUse == InventoryItemType.ACTOR)
                {
                    ActorModel actorModel = inventoryStorage.GetActorByKey(tracedTrainInventorykey);
                    virtualSlotModel.ActorModel = actorModel;
                    inventoryPopupView.SetPreview(virtualSlotModel, null);
                    inventoryListController.SetCenterForList(virtualSlotModel.ActorModel);
					
					GotchaPopupEntityMetaData metaData = new GotchaPopupEntityMetaData
					{
						Popup = GotchaPopupType.UPGRADE.ToString(),
						Slot = virtualSlotModel,
						SoundType = SoundType.LEVEL_UP_POPUP.ToString(),
						Retrain = OnRetrainButton,
					};

                    GUIController.Instance.OpenEntityPopup(popupPath, metaData);
                    // Cleared only after the popup has been opened with this model.
                    actorModel.PrevActorModel = null;

                    //레벨업 했으면 퀘스트 오브젝트 갱신.
                    if (ModelManager.Instance.QuestStorage != null && actorModel.isMaxLevel)
                    {
                        // The quest objective name is built from the rank; for example Rank "S"
                        // gives "character_s_lv". A name with no matching QuestObjectiveType is
                        // parsed to Unknown.
                        string getString = "character_" + actorModel.Rank.ToLower() +"_lv";
                        QuestObjectiveType checkObjective = EnumParser.Parse(getString, QuestObjectiveType.Unknown);
                        ModelManager.Instance.QuestStorage.StoreQuestObject(checkObjective, "1");
                    }
                }
				else
                {
                    WeaponModel weaponModel = inventoryStorage.GetWeaponByKey(tracedTrainInventorykey);

                    virtualSlotModel.WeaponModel = weaponModel;
                    inventoryPopupView.SetPreview(virtualSlotModel, null, true);
                    inventoryListController.SetCenterForList(virtualSlotModel.WeaponModel);

					GotchaPopupEntityMetaData metaData = new GotchaPopupEntityMetaData
					{
						Popup = GotchaPopupType.UPGRADE.ToString(),
						Weapon = virtualSlotModel.WeaponModel,
						SoundType = SoundType.LEVEL_UP_POPUP.ToString(),
						Retrain = OnRetrainButton,
					};

					GUIController.Instance.OpenEntityPopup(popupPath, metaData);
                    weaponModel.PrevWeaponModel = null;

                    if (ModelManager.Instance.QuestStorage != null && weaponModel.isMaxLevel)
                    {
                        // Weapon version of the objective name, such as "weapon_s_lv" for Rank
                        // "S".
                        string getString = "weapon_" + weaponModel.Rank.ToLower() + "_lv";
                        QuestObjectiveType checkObjective = EnumParser.Parse(getString, QuestObjectiveType.Unknown);
                        ModelManager.Instance.QuestStorage.StoreQuestObject(checkObjective, "1");
                    }
                }
			}
		}
		
		/// <summary>
		/// A NOT_ENOUGH_PAYMENT error is reported as a ruby shortage; every other error goes to the
		/// shared API handler.
		/// </summary>
		private void OnTrainFailed(int errorCode, string errorMsg, Hashtable param)
		{
			GUIController.Instance.CloseEntityAllOverlayPanels();
			
			if (errorCode == ApiManager.NOT_ENOUGH_PAYMENT)
			{
				ErrorHandleUtil.Call_NOT_ENOUGH_PAYMENT("ruby");
			}
			else
			{
				ErrorHandleUtil.ApiErrorHandler(errorCode, errorMsg, param);
			}
		}
		
		/// <summary>
		/// Same request shape as Train without the tutorial phase. It reuses
		/// tracedTrainInventorykey, so after an option change, Retrain targets this item.
		/// </summary>
		public void ChangeOption(InventoryStorage.EquipType equipType, string inventoryKey)
		{
			Hashtable parameters = new Hashtable()
			{
				{ "UID", ModelManager.Instance.UserDataStorage.UID },
				{ "Type", (int)equipType },
				{ "ItemIdx", Convert.ToInt64(inventoryKey) },
				{ "Ruby", OfflineManager.Instance.Ruby },
			};
			
			if (inventoryStorage != null)
			{
				PopupUtil.ShowLoadingOverlayPopupTextKey("Inventory.OptionChanging");
				tracedTrainInventorykey = inventoryKey;
				
				int prevMoney = ModelManager.Instance.UserDataStorage.Money;
				string prevType = ToApiString(equipType);
				
				ApiManager.Instance.CallApi("ReqItemChangeOptionProcessor", parameters, (datas) => {
					OnChangeOptionSucceed(datas, prevMoney, prevType);
				}, OnChangeOptionFailed);
			}
		}
		
		/// <summary>
		/// Shows the changed options the same way as training, with an OPTIONCHANGE popup and no
		/// retrain callback. The weapon branch needs a weapon already in the preview; otherwise
		/// only the overlay is closed.
		/// </summary>
		private void OnChangeOptionSucceed(Hashtable response, int prevMoney, string type)
		{
			GUIController.Instance.CloseEntityAllOverlayPanels();
			
			if (inventoryStorage != null)
			{
				if (inventoryListController.InventoryTypeToUse == InventoryItemType.ACTOR)
				{
					ActorModel actorModel = inventoryStorage.GetActorByKey(tracedTrainInventorykey);
					virtualSlotModel.ActorModel = actorModel;
					inventoryPopupView.SetPreview(virtualSlotModel, null);
					inventoryListController.SetCenterForList(virtualSlotModel.ActorModel);
					
					GotchaPopupEntityMetaData metaData = new GotchaPopupEntityMetaData
					{
						Popup = GotchaPopupType.OPTIONCHANGE.ToString(),
						Slot = virtualSlotModel,
						SoundType = SoundType.NORMAL_POPUP.ToString(),
					};
					
					GUIController.Instance.OpenEntityPopup(popupPath, metaData);
				}
				else if (inventoryListController.InventoryTypeToUse == InventoryItemType.WEAPON && virtualSlotModel.WeaponModel != null)
				{
					WeaponModel weaponModel = inventoryStorage.GetWeaponByKey(tracedTrainInventorykey);
					virtualSlotModel.WeaponModel = weaponModel;
					inventoryPopupView.SetPreview(virtualSlotModel, null, true);
					inventoryListController.SetCenterForList(virtualSlotModel.WeaponModel);
					
					GotchaPopupEntityMetaData metaData = new GotchaPopupEntityMetaData
					{
						Popup = GotchaPopupType.OPTIONCHANGE.ToString(),
						Weapon = virtualSlotModel.WeaponModel,
						SoundType = SoundType.NORMAL_POPUP.ToString(),
					};
					
					GUIController.Instance.OpenEntityPopup(popupPath, metaData);
				}
			}
		}
		
		/// <summary>
		/// A NOT_ENOUGH_PAYMENT error is reported as a crystal shortage, matching the crystal price
		/// shown by OpenChangeOptionPopup.
		/// </summary>
		private void OnChangeOptionFailed(int errorCode, string errorMsg, Hashtable param)
		{
			GUIController.Instance.CloseEntityAllOverlayPanels();
			
			if (errorCode == ApiManager.NOT_ENOUGH_PAYMENT)
			{
				ErrorHandleUtil.Call_NOT_ENOUGH_PAYMENT("crystal");
			}
			else
			{
				ErrorHandleUtil.ApiErrorHandler(errorCode, errorMsg, param);
			}
		}
		
		/// <summary>
		/// Equips the item on the slot, or unequips it when it is already there. A null key skips
		/// the ownership check, and Convert.ToInt64 turns null into 0. The slot must index the
		/// OfflineManager slot list, whose entries must hold numeric CharactorIdx and WeaponIdx
		/// values.
		/// </summary>
		public void Equip(InventoryStorage.EquipType equipType, string inventoryKey, int slot)
		{
            if (inventoryKey != null)
            {
                bool hasItem = inventoryStorage.HasItem(equipType, inventoryKey);

                if (!hasItem)
                {
                    PopupUtil.ShowAlertPopupTextKey("Inventory.NoEquipPopup", () => { return; });
                    return;
                }
            }
			
			ArrayList slotList = OfflineManager.Instance.SlotData["SlotList"] as ArrayList;
			
			long ItemIdx = Convert.ToInt64(inventoryKey);
			
			// When the key matches what the slot already holds, ItemIdx is sent as -1. For
			// example, slot 1 holding CharactorIdx 42 with key "42" sends -1, which is the unequip
			// request matching Refresh's Unequip mode.
			if ((equipType == InventoryStorage.EquipType.Actor &&
				ItemIdx == Int64.Parse((slotList[slot] as Hashtable)["CharactorIdx"].ToString())) ||
				(equipType == InventoryStorage.EquipType.Weapon &&
				ItemIdx == Int64.Parse((slotList[slot] as Hashtable)["WeaponIdx"].ToString())))
			{
				ItemIdx = -1;
			}
			
			Hashtable parameters = new Hashtable()
			{
				{ "UID", ModelManager.Instance.UserDataStorage.UID },
				{ "Type", (int)equipType },
				{ "ItemIdx", ItemIdx },
				{ "SlotNum", (byte)slot },
			};
			
            // Only equipping an actor plays a voice line afterwards; weapons and unknown actors
            // play an empty name.
            if (equipType == InventoryStorage.EquipType.Actor)
            {
                ActorModel selectedActor = inventoryStorage.GetActorByKey(inventoryKey);

                if(selectedActor != null)
                    currentVoiceName = selectedActor.quoteSoundName;
                else
                    currentVoiceName = string.Empty;
            }
            else
                currentVoiceName = string.Empty;
			
			PopupUtil.ShowLoadingOverlayPopupTextKey("Inventory.EquipLoading");
			
			ApiManager.Instance.CallApi("ReqEquipProcessor", parameters,
				(data) => {
                    // The change quest objective is stored before the success handler runs, and
                    // only when the quest storage exists.
                    if (ModelManager.Instance.QuestStorage != null)
                        ModelManager.Instance.QuestStorage.StoreQuestObject(
                            equipType == InventoryStorage.EquipType.Actor ? QuestObjectiveType.character_change : QuestObjectiveType.weapon_change,
                            "1");

                    OnEquipSucceed(data);
                },
				OnEquipFailed
			);
		}
		
		/// <summary>
		/// Plays the voice line chosen in Equip, then rebuilds the popup for the current slot so
		/// the list and preview show the new equipment.
		/// </summary>
		private void OnEquipSucceed(Hashtable response)
		{
			GUIController.Instance.CloseEntityAllOverlayPanels();

            if (SoundController.Instance != null)
                SoundController.Instance.PlayEffectIndependant(0.5f, currentVoiceName);

            OnitemListRefresh();
		}
		
		/// <summary>
		/// Resets the preview to what the slot really holds before showing the error, so the screen
		/// does not show a failed equip as done.
		/// </summary>
		private void OnEquipFailed(int errorCode, string errorMsg, Hashtable param)
		{
			GUIController.Instance.CloseEntityAllOverlayPanels();
			
			SlotPressed(inventoryListController.InventoryTypeToUse);
			
			ErrorHandleUtil.ApiErrorHandler(errorCode, errorMsg, param);
        }
		
		#region Event Listener Methods
		
		private void OnInventoryChangedForSlot()
		{
		}
		
		/// <summary>
		/// Rebuilds the weapon list after storage changes, opening it at the previewed weapon's
		/// position. Ignored while the actor list is showing.
		/// </summary>
		private void OnInventoryChangedForWeapon()
		{
            if (inventoryListController.InventoryTypeToUse == InventoryItemType.ACTOR)
                return;

            listOverlayPanelController.SortList();

            int weaponIndex = virtualSlotModel.WeaponModel !=null?inventoryStorage.GetModelCount(virtualSlotModel.WeaponModel):0;

            inventoryListController.MakeList(InventoryItemType.WEAPON, weaponIndex);
			// A -1 position makes the preview take the model whose key the list reports as
			// centered.
			string selectedKey = inventoryListController.SetCenterForList(virtualSlotModel.WeaponModel, weaponIndex);
            if (weaponIndex == -1)
            {
                 virtualSlotModel.WeaponModel = inventoryStorage.GetWeaponByKey(selectedKey);
            }

			inventoryPopupView.SetPreview(virtualSlotModel, null, true);

			
			// The stored metadata is updated with the centered key only when the popup was opened
			// for weapons and the connection state is online.
			if ((string)OfflineManager.Instance.InventoryMetaData["target_type"] == InventoryItemType.WEAPON.ToString())
			{
                if (OfflineManager.Instance.ConnectionState == OfflineManager.ConnectionStates.connectingOnline)
                    OfflineManager.Instance.SetInventoryMetaData(-1, selectedKey, null);
			}
		}
		
		/// <summary>
		/// Actor mirror of OnInventoryChangedForWeapon.
		/// </summary>
		private void OnInventoryChangedForActor()
		{
            if (inventoryListController.InventoryTypeToUse == InventoryItemType.WEAPON)
                return;

            listOverlayPanelController.SortList();

            int actorIndex = virtualSlotModel.ActorModel != null ? inventoryStorage.GetModelCount(virtualSlotModel.ActorModel) : 0;

            inventoryListController.MakeList(InventoryItemType.ACTOR, actorIndex);
			string selectedKey = inventoryListController.SetCenterForList(virtualSlotModel.ActorModel, actorIndex);
            if (actorIndex == -1)
            {
				virtualSlotModel.ActorModel = inventoryStorage.GetActorByKey(selectedKey);
            }

			inventoryPopupView.SetPreview(virtualSlotModel, null, false);

			if ((string)OfflineManager.Instance.InventoryMetaData["target_type"] == InventoryItemType.ACTOR.ToString())
			{
                if (OfflineManager.Instance.ConnectionState == OfflineManager.ConnectionStates.connectingOnline)
                    OfflineManager.Instance.SetInventoryMetaData(-1, selectedKey, null);
			}
		}
		
		private void OnInventoryChangedForInvenMaxSize()
		{
			SetMaxSize();
		}
		
		/// <summary>
		/// Shows the owned count against the cap for whichever list is showing; other list types
		/// leave the counter unchanged.
		/// </summary>
		private void SetMaxSize()
		{
			switch (inventoryListController.InventoryTypeToUse)
			{
				case InventoryItemType.ACTOR:
                    if(inventoryStorage != null)
                        inventoryPopupView.SetCountMax(inventoryStorage.MaxActor, inventoryStorage.Actors.Count);
					break;
					
				case InventoryItemType.WEAPON:
                    if (inventoryStorage != null)
						inventoryPopupView.SetCountMax(inventoryStorage.MaxWeapon, inventoryStorage.Weapons.Count);
					break;
			}
		}

        #endregion

        /// <summary>
        /// Sets the button states from the preview and the real slot at curSlotNumber, compared by
        /// reference. A match means the button unequips. isOnChange is true only when pressing
        /// equip would change the slot.
        /// </summary>
        private void Refresh()
		{
			if (curInventoryType == InventoryStorage.EquipType.Actor)
			{
                bool isUnequipMode = (virtualSlotModel.ActorModel == inventoryStorage.SlotList[curSlotNumber].ActorModel);
                this.isUnequipMode = isUnequipMode;

                // The actor in slot 0 can never be unequipped, so the button is disabled there.
                if(isUnequipMode && curSlotNumber == 0)
                {
                    inventoryPopupView.SetEquipButtonEnabled(false);
                    inventoryStorage.isOnChange = false;
                }
                else
                {
                    SlotModel defaultSlot = inventoryStorage.GetSlotWithIndex(0, inventoryStorage.SlotList);
                    SlotModel selectedSlot = inventoryStorage.GetSlotWithIndex(curSlotNumber, inventoryStorage.SlotList);
                    // Slot 0's actor cannot be equipped into an empty slot either. Example:
                    // preview holds slot 0's actor while slot 2 is empty, so the button is
                    // disabled.
                    if(!isUnequipMode && virtualSlotModel.ActorModel == defaultSlot.ActorModel && selectedSlot.ActorModel == null)
                    {
                        inventoryPopupView.SetEquipButtonEnabled(false);
                        inventoryStorage.isOnChange = false;
                    }
                    else
                    {
                        inventoryPopupView.SetEquipButtonEnabled(true);
                        inventoryStorage.isOnChange = !isUnequipMode;
                    }
                        
                }
                inventoryPopupView.SetEquipMode(curInventoryType, isUnequipMode? InventoryPopupView.EquipMode.Unequip : InventoryPopupView.EquipMode.Equip);
                inventoryPopupView.SetTrainButtonEnabled(true);
            }
            else if (curInventoryType == InventoryStorage.EquipType.Weapon)
			{
                bool isUnequipMode = (virtualSlotModel.WeaponModel == inventoryStorage.SlotList[curSlotNumber].WeaponModel);
                this.isUnequipMode = isUnequipMode;

                // Weapons have no such limits; the button is always enabled and only its mode
                // changes.
                inventoryPopupView.SetEquipButtonEnabled(true);
                inventoryPopupView.SetEquipMode(curInventoryType, isUnequipMode ? InventoryPopupView.EquipMode.Unequip : InventoryPopupView.EquipMode.Equip);
                inventoryStorage.isOnChange = !isUnequipMode;
                inventoryPopupView.SetTrainButtonEnabled(true);
            }
            //Sellbutton Active Check
            inventoryPopupView.SetSellButtonEnabled(true);
            // An empty weapon inventory on the weapon list disables both equip and sell,
            // overriding the settings above.
            if (inventoryStorage.Weapons.Count == 0 && inventoryListController.InventoryTypeToUse == InventoryItemType.WEAPON)
            {
                inventoryPopupView.SetEquipButtonEnabled(false);
                inventoryPopupView.SetSellButtonEnabled(false);
            }
        }
		
		/// <summary>
		/// Type names for the API; types other than Actor and Weapon give null.
		/// </summary>
		public static string ToApiString(InventoryStorage.EquipType equipType)
		{
			switch(equipType)
			{
				case InventoryStorage.EquipType.Actor: return "character";
				case InventoryStorage.EquipType.Weapon: return "weapon";
				default: return null;
			}
		}
		
		/// <summary>
		/// Opens the training confirmation for the list that is showing, not for a type carried by
		/// the key. Max-level items get an alert instead.
		/// </summary>
		private void OpenTrainPopup(string inventoryKey)
		{
			if (inventoryStorage != null)
			{
				if (inventoryListController.InventoryTypeToUse == InventoryItemType.ACTOR)
				{
					ActorModel actorModel = inventoryStorage.GetActorByKey(inventoryKey);
					
					if (actorModel != null)
					{
						if (actorModel.isMaxLevel)
						{
							PopupUtil.ShowAlertPopupTextKey("Inventory.NotAbleTrainMaxLevel", () => { return; });
							return;
						}
						else
						{
							string priceType = "ruby";
							// Price and currency come from the first TrainingPriceInfo entry,
							// which must exist and hold numeric Price and PriceType values.
							int priceValue = int.Parse((inventoryStorage.GetActorByKey(inventoryKey).TrainingPriceInfo[0] as Hashtable)["Price"].ToString());
							int priceTypeNumber = int.Parse((inventoryStorage.GetActorByKey(inventoryKey).TrainingPriceInfo[0] as Hashtable)["PriceType"].ToString());
							string name = TextManager.Instance["Hero." + inventoryStorage.GetActorByKey(inventoryKey).Id + ".Name"];
							
							// PriceType 0 shows ruby, 1 shows crystal, and any other value keeps
							// the ruby label.
							if(priceTypeNumber == 0)
							{
								priceType = "ruby";
							}
							else if(priceTypeNumber == 1)
							{
								priceType = "crystal";
							}

							TrainPopupEntityMetaData metaData = new TrainPopupEntityMetaData
							{
								PriceType = priceType,
								PriceValue = priceValue,
								Name = name,
								OkayAction = () => {
									Train(InventoryStorage.EquipType.Actor, inventoryKey);
								},
								CancelAction = () => { return; },
								
								SoundType = SoundType.NORMAL_POPUP.ToString(),
							};
							
							GUIController.Instance.OpenEntityPopup(trainPopupPath, metaData);
						}
					}
				}
				else if (inventoryListController.InventoryTypeToUse == InventoryItemType.WEAPON)
				{
					WeaponModel weaponModel = inventoryStorage.GetWeaponByKey(inventoryKey);
					
					if (weaponModel != null)
					{
						if (weaponModel.isMaxLevel)
						{
							PopupUtil.ShowAlertPopupTextKey("Inventory.NotAbleTrainMaxLevel", () => { return; });
							return;
						}
						else
						{
							string priceType = "ruby";
							int priceValue = int.Parse((inventoryStorage.GetWeaponByKey(inventoryKey).TrainingPriceInfo[0] as Hashtable)["Price"].ToString());
							int priceTypeNumber = int.Parse((inventoryStorage.GetWeaponByKey(inventoryKey).TrainingPriceInfo[0] as Hashtable)["PriceType"].ToString());
							string name = TextManager.Instance["Weapon." + inventoryStorage.GetWeaponByKey(inventoryKey).Id + ".Name"];
							
							if(priceTypeNumber == 0)
							{
								priceType = "ruby";
							}
							else if(priceTypeNumber == 1)
							{
								priceType = "crystal";
							}

							TrainPopupEntityMetaData metaData = new TrainPopupEntityMetaData
							{
								PriceType = priceType,
								PriceValue = priceValue,
								Name = name,
								OkayAction = () => {
									Train(InventoryStorage.EquipType.Weapon, inventoryKey);
								},
								CancelAction = () => { return; },
								
								SoundType = SoundType.NORMAL_POPUP.ToString(),
							};
							
							GUIController.Instance.OpenEntityPopup(trainPopupPath, metaData);
						}
					}
				}
			}
		}
		
		/// <summary>
		/// Opens the option change confirmation when the item allows it; the price comes from
		/// storage, which ChangeOptionButton refreshes just before calling here.
		/// </summary>
		private void OpenChangeOptionPopup(string inventoryKey)
		{
			if (inventoryStorage != null)
			{
				if (inventoryListController.InventoryTypeToUse == InventoryItemType.ACTOR)
				{
					ActorModel actorModel = inventoryStorage.GetActorByKey(inventoryKey);
					
					if (actorModel != null)
					{
                        if (!actorModel.AbleChangeOption)
                        {
                            PopupUtil.ShowAlertPopupTextKey("Inventory.NotAbleOptionChange", () => { return; });
                            return;
                        }
                        else
                        {
                            OpChangePopupEntityMetaData metaData = new OpChangePopupEntityMetaData
                            {
                                PriceType = "crystal",
                                PriceValue = inventoryStorage.OptionChangePrice,
                                Option = inventoryStorage.GetActorByKey(inventoryKey).OptionList,
                                OkayAction = () => { ChangeOption(InventoryStorage.EquipType.Actor, inventoryKey); },
                                CancelAction = () => { return; },

                                SoundType = SoundType.NORMAL_POPUP.ToString(),
                            };

                            GUIController.Instance.OpenEntityPopup(opChangePopupPath, metaData);
                        }
					}
				}
				else if (inventoryListController.InventoryTypeToUse == InventoryItemType.WEAPON)
				{
					WeaponModel weaponModel = inventoryStorage.GetWeaponByKey(inventoryKey);
					
					if (weaponModel != null)
					{
                        if (!weaponModel.AbleChangeOption)
                        {
                            PopupUtil.ShowAlertPopupTextKey("Inventory.NotAbleOptionChange", () => { return; });
                            return;
                        }
                        else
                        {
                            OpChangePopupEntityMetaData metaData = new OpChangePopupEntityMetaData
                            {
                                PriceType = "crystal",
                                PriceValue = inventoryStorage.OptionChangePrice,
                                Option = inventoryStorage.GetWeaponByKey(inventoryKey).OptionList,
                                OkayAction = () => { ChangeOption(InventoryStorage.EquipType.Weapon, inventoryKey); },
                                CancelAction = () => { return; },

                                SoundType = SoundType.NORMAL_POPUP.ToString(),
                            };

                            GUIController.Instance.OpenEntityPopup(opChangePopupPath, metaData);
                        }
					}
				}
			}
		}
		
		#region Event Handler Methods - UGUI
		
		/// <summary>
		/// Opens an info popup. The actor list passes the whole preview slot; the weapon list
		/// passes only the weapon, and only when one is previewed.
		/// </summary>
		public void OnCharacterPressed(GameObject sender)
		{
			if (inventoryListController.InventoryTypeToUse == InventoryItemType.ACTOR)
			{
				GotchaPopupEntityMetaData metaData = new GotchaPopupEntityMetaData
				{
					Popup = GotchaPopupType.INFO.ToString(),
					Slot = virtualSlotModel,
					SoundType = SoundType.NORMAL_POPUP.ToString(),
				};

				GUIController.Instance.OpenEntityPopup(popupPath, metaData);
			}
			else if (inventoryListController.InventoryTypeToUse == InventoryItemType.WEAPON && virtualSlotModel.WeaponModel != null)
			{
				GotchaPopupEntityMetaData metaData = new GotchaPopupEntityMetaData
				{
					Popup = GotchaPopupType.INFO.ToString(),
					Weapon = virtualSlotModel.WeaponModel,
					SoundType = SoundType.NORMAL_POPUP.ToString(),
				};
				
				GUIController.Instance.OpenEntityPopup(popupPath, metaData);
			}
		}
		
		/// <summary>
		/// Reads the real slot at curSlotNumber and passes it to the two-argument overload; PARTY
		/// requests are ignored.
		/// </summary>
		private void SlotPressed(InventoryItemType type)
		{
			if(type != InventoryItemType.PARTY)
			{
				SlotModel targetSlotModel = inventoryStorage.GetSlotWithIndex(curSlotNumber, inventoryStorage.SlotList);
				Hashtable eventProperties = new Hashtable
				{
					{ "slot", curSlotNumber },
				};
				
				if(targetSlotModel.ActorModel != null)
				{
					eventProperties["char_rank"] = targetSlotModel.ActorModel.Rank;
					eventProperties["char_id"] = targetSlotModel.ActorModel.Id;
					eventProperties["char_level"] = targetSlotModel.ActorModel.Level;
				}

                if (targetSlotModel.WeaponModel != null)
				{
					eventProperties["weapon_rank"] = targetSlotModel.WeaponModel.Rank;
					eventProperties["weapon_id"] = targetSlotModel.WeaponModel.Id;
				}
				
				SlotPressed(type, targetSlotModel);
			}
		}
		
		/// <summary>
		/// Switches to the given side, rebuilds the list at the slot's item, and then picks what
		/// the preview shows. A slot with an actor shows its own actor, or its weapon on the weapon
		/// side. An empty slot keeps any previewed actor or falls back to the first actor. The view
		/// and buttons are refreshed at the end.
		/// </summary>
		private void SlotPressed(InventoryItemType type, SlotModel targetSlotModel)
		{
			bool showPreviewAfterSet = false;
			
			if (type == InventoryItemType.ACTOR)
			{
				curInventoryType = InventoryStorage.EquipType.Actor;
				inventoryPopupView.SetFocusedSlot(curSlotNumber, InventoryStorage.EquipType.Actor);
                int actorIndex = targetSlotModel.ActorModel != null ? inventoryStorage.GetModelCount(targetSlotModel.ActorModel) : 0;
                inventoryListController.MakeList(InventoryItemType.ACTOR, actorIndex);

                // Position 0, from an empty slot or an actor first in the list, centers on the
                // first actor, which requires at least one actor in storage.
                if (actorIndex == 0)
                {
					inventoryListController.SetCenterForList(inventoryStorage.Actors[0]);
					virtualSlotModel.ActorModel = inventoryStorage.Actors[0];
                }
			}
			else if (type == InventoryItemType.WEAPON)
			{
				curInventoryType = InventoryStorage.EquipType.Weapon;
				inventoryPopupView.SetFocusedSlot(curSlotNumber, InventoryStorage.EquipType.Weapon);
                int weaponIndex = targetSlotModel.WeaponModel != null ? inventoryStorage.GetModelCount(targetSlotModel.WeaponModel) : 0;
				inventoryListController.MakeList(InventoryItemType.WEAPON, weaponIndex);
			}
			
			// The capacity counter and dropdown follow the new side.
			SetMaxSize();
			
            if(listOverlayPanelController != null)
                listOverlayPanelController.SwitchDropdownList(curInventoryType);
			
			if (inventoryStorage != null)
			{
				if (targetSlotModel.ActorModel != null)
				{
					if (targetSlotModel.WeaponModel != null && type == InventoryItemType.WEAPON)
					{
						inventoryListController.SetCenterForList(targetSlotModel.WeaponModel);
						virtualSlotModel.WeaponModel = targetSlotModel.WeaponModel;
					}
					else if (targetSlotModel.ActorModel != null && type == InventoryItemType.ACTOR)
					{
						inventoryListController.SetCenterForList(targetSlotModel.ActorModel);
						virtualSlotModel.ActorModel = targetSlotModel.ActorModel;
						virtualSlotModel.WeaponModel = targetSlotModel.WeaponModel;
					}
				}
				else if (targetSlotModel.ActorModel == null)
				{
					if (type == InventoryItemType.ACTOR)
					{
						if (inventoryStorage.Actors.Count != 0)
						{
							// An actor already previewed is kept, so browsing an empty slot does
							// not reset the choice.
							if (virtualSlotModel.ActorModel == null)
							{
								inventoryListController.SetCenterForList(inventoryStorage.Actors[0]);
								virtualSlotModel.ActorModel = inventoryStorage.Actors[0];
							}
							
							if (targetSlotModel.WeaponModel != null)
							{
								virtualSlotModel.WeaponModel = targetSlotModel.WeaponModel;
							}
							
							showPreviewAfterSet = true;
						}
					}
					else if (type == InventoryItemType.WEAPON)
					{
						// The slot is read again through curSlotNumber, the same slot the
						// one-argument overload passed in.
						SlotModel changedSlotModel = inventoryStorage.GetSlotWithIndex(curSlotNumber, inventoryStorage.SlotList);
						
						if (changedSlotModel.ActorModel != null)
						{
							virtualSlotModel.ActorModel = changedSlotModel.ActorModel;
						}
						else
						{
							// Without any actors the preview actor becomes null and the preview
							// shows the weapon alone.
							virtualSlotModel.ActorModel = inventoryStorage.Actors.Count != 0 ? inventoryStorage.Actors[0] : null;
							showPreviewAfterSet = true;
						}
					}
				}
				else if (targetSlotModel.WeaponModel != null)
				{
					if (type == InventoryItemType.WEAPON)
					{
						inventoryListController.SetCenterForList(targetSlotModel.WeaponModel);
						virtualSlotModel.ActorModel = inventoryStorage.GetSlotWithIndex(curSlotNumber, inventoryStorage.SlotList).ActorModel;
						virtualSlotModel.WeaponModel = targetSlotModel.WeaponModel;
					}						
					else if (type == InventoryItemType.ACTOR)
					{
						inventoryListController.SetCenterForList(targetSlotModel.ActorModel);
						virtualSlotModel.ActorModel = targetSlotModel.ActorModel;
					}
				}
				else if (targetSlotModel.WeaponModel == null)
				{
					if (type == InventoryItemType.WEAPON)
					{
						if (inventoryStorage.Weapons.Count != 0)
						{
							inventoryListController.SetCenterForList(inventoryStorage.Weapons[0]);
							virtualSlotModel.ActorModel = inventoryStorage.GetSlotWithIndex(curSlotNumber, inventoryStorage.SlotList).ActorModel;
							virtualSlotModel.WeaponModel = inventoryStorage.Weapons[0];
							showPreviewAfterSet = true;
						}
					}
					else
                    {
                        //solo 에서 weapon 없는 actor가 center 올 경우.
						virtualSlotModel.WeaponModel = null;
					}
				}
				
				// Fallback picks are drawn with the view's default preview flag; otherwise a
				// weapon side with no weapon gets the first owned weapon when there is one.
				if (showPreviewAfterSet)
				{
					inventoryPopupView.SetPreview(virtualSlotModel, null);
				}
				else
				{
                    if (type == InventoryItemType.WEAPON && virtualSlotModel.WeaponModel == null)
                    {
                        if(inventoryStorage.Weapons.Count != 0)
                        {
                            virtualSlotModel.WeaponModel = inventoryStorage.Weapons[0];
                            inventoryListController.SetCenterForList(inventoryStorage.Weapons[0]);
                        }
                    }
					inventoryPopupView.SetPreview(virtualSlotModel, null, type == InventoryItemType.WEAPON);
				}
			}
			
			Refresh();
		}
		
		/// <summary>
		/// Called by the list when its centered weapon changes. The preview is redrawn only for a
		/// different weapon, with the real slot passed alongside, but the buttons are always
		/// refreshed.
		/// </summary>
		public void OnListSelectedWeaponChanged(WeaponModel weaponModelToUse)
		{
			if(!useForTutorialBlockWeapon)
			{
				useForTutorialBlockWeapon = true;
			}
			else
			{
				ResumeTutorial();
			}
			
			if (virtualSlotModel.WeaponModel != weaponModelToUse)
			{
				virtualSlotModel.WeaponModel = weaponModelToUse;
				inventoryPopupView.SetPreview(virtualSlotModel, inventoryStorage.GetSlotWithIndex(curSlotNumber, inventoryStorage.SlotList), true);
			}
			
			Refresh();
        }
		
		/// <summary>
		/// Called by the list when its centered actor changes. The new actor keeps the previewed
		/// weapon; if there is none, it borrows the slot's weapon so the preview is not left bare.
		/// </summary>
		public void OnListSelectedActorChanged(ActorModel actorModelToUse)
		{
			if(!useForTutorialBlock)
			{
				useForTutorialBlock = true;
			}
			else
			{
				ResumeTutorial();
			}
			
			if (virtualSlotModel.ActorModel != actorModelToUse)
			{
				virtualSlotModel.ActorModel = actorModelToUse;
				
				if (virtualSlotModel.WeaponModel == null)
				{
					SlotModel previousSlotModel = inventoryStorage.GetSlotWithIndex(curSlotNumber, inventoryStorage.SlotList);
					virtualSlotModel.WeaponModel = previousSlotModel.WeaponModel;
				}

                inventoryPopupView.SetPreview(virtualSlotModel, inventoryStorage.GetSlotWithIndex(curSlotNumber, inventoryStorage.SlotList));
			}
            Refresh();
        }
		
		/// <summary>
		/// Equips or unequips the previewed model on the current slot; that model must be non-null,
		/// or reading its key throws NullReferenceException. The tutorial advances as soon as the
		/// request is sent, before any response.
		/// </summary>
		public void OnEquipButtonPressed(GameObject sender)
		{
            string inventoryKey = null;

			if (curInventoryType == InventoryStorage.EquipType.Actor)
			{
                inventoryKey = virtualSlotModel.ActorModel.InventoryKey;
            }
			else
			{
                inventoryKey = virtualSlotModel.WeaponModel.InventoryKey;
            }
			
			Equip(curInventoryType, inventoryKey, curSlotNumber);

            NextTutorialPhaseFrom1();
        }
		
		/// <summary>
		/// The position is captured before the sale for OnSellSucceed. The branch follows the list
		/// that is showing, while Sell receives curInventoryType.
		/// </summary>
		public void OnSellButtonPressed(GameObject sender)
		{
			string inventoryKey = null;
			
			if (inventoryListController.InventoryTypeToUse == InventoryItemType.ACTOR)
			{
				if (virtualSlotModel.ActorModel != null)
				{
					inventoryKey = virtualSlotModel.ActorModel.InventoryKey;
					previousModelIndex = inventoryStorage.GetModelCount(virtualSlotModel.ActorModel);
					Sell(curInventoryType, inventoryKey);
				}
			}
			else
			{
				if (virtualSlotModel.WeaponModel != null)
				{
					inventoryKey = virtualSlotModel.WeaponModel.InventoryKey;
					previousModelIndex = inventoryStorage.GetModelCount(virtualSlotModel.WeaponModel);
					Sell(curInventoryType, inventoryKey);
				}
			}
		}
		
		/// <summary>
		/// The tutorial advances even when nothing is previewed and no popup opens.
		/// </summary>
		public void OnTrainButtonPressed()
		{
            if (inventoryListController.InventoryTypeToUse == InventoryItemType.ACTOR)
			{
				if (virtualSlotModel.ActorModel != null)
				{
					OpenTrainPopup(virtualSlotModel.ActorModel.InventoryKey);
				}
			}
			else if (inventoryListController.InventoryTypeToUse == InventoryItemType.WEAPON)
			{
				if(virtualSlotModel.WeaponModel != null)
				{
					OpenTrainPopup(virtualSlotModel.WeaponModel.InventoryKey);
				}
			}

            NextTutorialPhaseFrom2();
        }
		
		/// <summary>
		/// Reopens training for the key saved by the last Train or ChangeOption call.
		/// </summary>
		public void OnRetrainButton()
		{
			if (inventoryStorage != null)
			{
				OpenTrainPopup(tracedTrainInventorykey);
			}
		}

        /// <summary>
        /// After capacity is added, the counter is redrawn by the callback.
        /// </summary>
        public void OnInvenAddButton()
        {
            PageInfoUtil.InventoryAdd(curInventoryType == InventoryStorage.EquipType.Actor ? InventoryType.character : InventoryType.weapon, () =>
            {
                SetMaxSize();
            });
        }

        public void ChangeOptionButton()
        {
            // The option change price is read again from the product table each time, so the popup
            // shows the current value.
            ModelManager.Instance.InventoryStorage.OptionChangePrice = ModelManager.Instance.LocalDataStorage.GetPruductItemPrice(LocalDataStorage.ProductTable_change_option);

            if (inventoryListController.InventoryTypeToUse == InventoryItemType.ACTOR)
            {
                if (virtualSlotModel.ActorModel != null)
                {
                    OpenChangeOptionPopup(virtualSlotModel.ActorModel.InventoryKey);
                }
            }
            else if (inventoryListController.InventoryTypeToUse == InventoryItemType.WEAPON)
            {
                if (virtualSlotModel.WeaponModel != null)
                {
                    OpenChangeOptionPopup(virtualSlotModel.WeaponModel.InventoryKey);
                }
            }
        }

        /// <summary>
        /// Rebuilds the popup for the current slot with an empty type, which InitBasedOnType parses
        /// to its ACTOR fallback.
        /// </summary>
        public void OnTapButton_Character()
        {
            InventoryEntityMetaData metaData = new InventoryEntityMetaData
            {
                TargetSlot = tagetSlotNum,
                InventoryType = string.Empty,
            };
            Init_Tap(metaData);
        }

        public void OnTapButton_Wepon()
        {
            // A local storage reference shadows the field; every slot arrow and refresh method
            // below does the same.
            InventoryStorage inventoryStorage = ModelManager.Instance.InventoryStorage;

            // A slot with no actor cannot show the weapon list, so the tab press is ignored.
            if (inventoryStorage.GetSlotWithIndex(tagetSlotNum).ActorModel == null)
                return;
            InventoryEntityMetaData metaData = new InventoryEntityMetaData
            {
                TargetSlot = tagetSlotNum,
                InventoryType = InventoryItemType.WEAPON.ToString(),
            };
            Init_Tap(metaData);
        }

        public void OnSlotButton_Left()
        {
            InventoryStorage inventoryStorage = ModelManager.Instance.InventoryStorage;
            string inventoryType = string.Empty;

            // Left arrow cycles 0 to 1, 1 to 2 and 2 to 0; other values leave the slot unchanged.
            // The weapon view is kept only when already on weapons and the new slot has an actor;
            // otherwise the empty type falls back to actors.
            switch (tagetSlotNum)
            {
                case 0:
                    tagetSlotNum = 1;
                    if (inventoryStorage.GetSlotWithIndex(tagetSlotNum).ActorModel == null)
                    {
                        if (invenType == InventoryItemType.WEAPON)
                            inventoryType = string.Empty;
                    }
                    else
                    {
                        if (invenType == InventoryItemType.WEAPON)
                            inventoryType = InventoryItemType.WEAPON.ToString();
                    }
                    break;
                case 1:
                    tagetSlotNum = 2;
                    if (inventoryStorage.GetSlotWithIndex(tagetSlotNum).ActorModel == null)
                    {
                        if (invenType == InventoryItemType.WEAPON)
                            inventoryType = string.Empty;
                    }
                    else
                    {
                        if (invenType == InventoryItemType.WEAPON)
                            inventoryType = InventoryItemType.WEAPON.ToString();
                    }
                    break;
                case 2:
                    tagetSlotNum = 0;
                    if (inventoryStorage.GetSlotWithIndex(tagetSlotNum).ActorModel == null)
                    {
                        if (invenType == InventoryItemType.WEAPON)
                            inventoryType = string.Empty;
                    }
                    else
                    {
                        if (invenType == InventoryItemType.WEAPON)
                            inventoryType = InventoryItemType.WEAPON.ToString();
                    }
                    break;
            }

            InventoryEntityMetaData metaData = new InventoryEntityMetaData
            {
                TargetSlot = tagetSlotNum,
                InventoryType = inventoryType,
            };
            Init_Tap(metaData);
        }

        public void OnSlotButton_Right()
        {
            InventoryStorage inventoryStorage = ModelManager.Instance.InventoryStorage;
            string inventoryType = string.Empty;

            // Right arrow cycles the other way: 0 to 2, 1 to 0 and 2 to 1, with the same rule for
            // keeping the weapon view.
            switch (tagetSlotNum)
            {
                case 0:
                    tagetSlotNum = 2;
                    if (inventoryStorage.GetSlotWithIndex(tagetSlotNum).ActorModel == null)
                    {
                        if (invenType == InventoryItemType.WEAPON)
                            inventoryType = string.Empty;
                    }
                    else
                    {
                        if (invenType == InventoryItemType.WEAPON)
                            inventoryType = InventoryItemType.WEAPON.ToString();
                    }
                    break;
                case 1:
                    tagetSlotNum = 0;
                    if (inventoryStorage.GetSlotWithIndex(tagetSlotNum).ActorModel == null)
                    {
                        if (invenType == InventoryItemType.WEAPON)
                            inventoryType = string.Empty;
                    }
                    else
                    {
                        if (invenType == InventoryItemType.WEAPON)
                            inventoryType = InventoryItemType.WEAPON.ToString();
                    }
                    break;
                case 2:
                    tagetSlotNum = 1;
                    if (inventoryStorage.GetSlotWithIndex(tagetSlotNum).ActorModel == null)
                    {
                        if (invenType == InventoryItemType.WEAPON)
                            inventoryType = string.Empty;
                    }
                    else
                    {
                        if (invenType == InventoryItemType.WEAPON)
                            inventoryType = InventoryItemType.WEAPON.ToString();
                    }
                    break;
            }

            InventoryEntityMetaData metaData = new InventoryEntityMetaData
            {
                TargetSlot = tagetSlotNum,
                InventoryType = inventoryType,
            };
            Init_Tap(metaData);
        }

        /// <summary>
        /// Rebuilds the popup for the current slot, keeping the weapon view only when the slot has
        /// an actor, and then records the key that SetCenterAfter1Frame would record.
        /// </summary>
        public void OnitemListRefresh()
        {
            InventoryStorage inventoryStorage = ModelManager.Instance.InventoryStorage;
            string inventoryType = string.Empty;
            switch (tagetSlotNum)
            {
                case 0:
                    if (inventoryStorage.GetSlotWithIndex(tagetSlotNum).ActorModel == null)
                    {
                        if (invenType == InventoryItemType.WEAPON)
                            inventoryType = string.Empty;
                    }
                    else
                    {
                        if (invenType == InventoryItemType.WEAPON)
                            inventoryType = InventoryItemType.WEAPON.ToString();
                    }
                    break;
                case 1:
                    if (inventoryStorage.GetSlotWithIndex(tagetSlotNum).ActorModel == null)
                    {
                        if (invenType == InventoryItemType.WEAPON)
                            inventoryType = string.Empty;
                    }
                    else
                    {
                        if (invenType == InventoryItemType.WEAPON)
                            inventoryType = InventoryItemType.WEAPON.ToString();
                    }
                    break;
                case 2:
                    if (inventoryStorage.GetSlotWithIndex(tagetSlotNum).ActorModel == null)
                    {
                        if (invenType == InventoryItemType.WEAPON)
                            inventoryType = string.Empty;
                    }
                    else
                    {
                        if (invenType == InventoryItemType.WEAPON)
                            inventoryType = InventoryItemType.WEAPON.ToString();
                    }
                    break;
            }

            InventoryEntityMetaData metaData = new InventoryEntityMetaData
            {
                TargetSlot = tagetSlotNum,
                InventoryType = inventoryType,
            };
            Init_Tap(metaData);

            SlotModel slotModel = inventoryStorage.GetSlotWithIndex(tagetSlotNum);
            // By this point Init_Tap has already run InitBasedOnType, so invenType is the newly
            // chosen type. Unlike the coroutine, an empty slot part leaves the key unchanged
            // instead of storing "noItem".
            if (invenType == InventoryItemType.WEAPON)
            {
                if ( slotModel.ActorModel != null)
                    ModelManager.Instance.InventoryStorage.InventorySelectWeaponKey = slotModel.ActorModel.best;
            }
            else
            {
                if (slotModel.WeaponModel != null)
                    ModelManager.Instance.InventoryStorage.InventorySelectWeaponKey = slotModel.WeaponModel.Id;
            }
        }
        #endregion 

        #region Tutorial

        /// <summary>
        /// Waits one frame, then advances the tutorial: a MAIN_1 phase is skipped, and a NONE phase
        /// switches to INVEN if checkPhaseType allows it. The inventory tooltips start only when
        /// the phase ends up as INVEN.
        /// </summary>
        private IEnumerator InitTutorials()
        {
            yield return (object)1f;

            if (TutorialManager.Instance != null)
            {
                if (TutorialManager.Instance.currenPhaseType == TutorialManager.PhaseType.MAIN_1)
                {
                    TutorialManager.Instance.NewSkipPhase();
                }

                //Inven Start.
                if (TutorialManager.Instance.currenPhaseType == TutorialManager.PhaseType.NONE)
                {
                    if (TutorialManager.Instance.checkPhaseType(TutorialManager.PhaseType.INVEN))
                        TutorialManager.Instance.setPhaseType(TutorialManager.PhaseType.INVEN);
                }

                if (TutorialManager.Instance.currenPhaseType == TutorialManager.PhaseType.INVEN)
                    Tutorial_Inven();
            }
        }

        //Inventory Tutorial
        void Tutorial_Inven()
        {
            // Only phase 0 has steps here: the tooltip text is cached, the current scene ends and
            // the tooltips start with their button names. Other phases do nothing.
            int currentPhase = TutorialManager.Instance.currentPhase;
            switch (currentPhase)
            {
                case 0:
                    {
                        GUIController.Instance.TutorialTextCache.SetTextForCaching(invenTooltips);

                        TutorialManager.Instance.EndScene();
                        TutorialManager.Instance.StartTooltips(new List<TutorialManager.TutorialInfo>[] { invenTooltips }, invenTooltipsButtons.ToArray());
                        break;
                    }
            }
        }

        void ResumeTutorial()
        {
            // Only resumes tooltips while the inventory tutorial is active.
            if (TutorialManager.Instance != null && TutorialManager.Instance.currenPhaseType == TutorialManager.PhaseType.INVEN)
            {
                TutorialManager.Instance.ResumeTooltips();
            }
        }


        // 장착버튼 눌렀을때 튜토리얼 진행되게 하기
        void NextTutorialPhaseFrom1()
        {
            // Advances the inventory tutorial and ends its scene; called after the equip button
            // sends its request.
            if (TutorialManager.Instance != null && TutorialManager.Instance.currenPhaseType == TutorialManager.PhaseType.INVEN)
            {
                TutorialManager.Instance.NewNextPhase();
                TutorialManager.Instance.EndScene();
            }
        }

        // 훈련버튼 눌렀을때 튜토리얼 진행되게 하기
        void NextTutorialPhaseFrom2()
        {
            // Advances the inventory tutorial without ending the scene; called after the train
            // button.
            if (TutorialManager.Instance != null && TutorialManager.Instance.currenPhaseType == TutorialManager.PhaseType.INVEN)
            {
                TutorialManager.Instance.NewNextPhase();
            }
        }
        #endregion
    }
}
