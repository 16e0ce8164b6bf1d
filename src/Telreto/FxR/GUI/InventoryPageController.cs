/*
 * Runs an inventory page where the player browses owned actors and weapons, picks a team slot
 * (index 0 to 2 from the focus buttons), and equips, trains, sells or rerolls options on the
 * chosen item through server API calls. State lives in two SlotModel objects: virtualSlotModel
 * mirrors what the focused slot holds in storage, and virtualSelectModel holds the item picked in
 * the list, and the view is redrawn from both. Init reads the page metadata for tab and slot, then
 * setFocus, SetMakeList and the SetCoroutineCenterItem coroutine run in that order, the same
 * sequence used after tab switches, inventory change events and API replies. Equip, train, sell
 * and option-change requests show a loading overlay, and every success or failure callback closes
 * all overlay panels before doing anything else.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Telreto.FxR.Api;

namespace Telreto.FxR.GUI
{
	public class InventoryPageController : ControllerBase 
	{
		/// <summary>
		/// Set in Init by casting the base view with "as", so it is null if the view is of another
		/// type.
		/// </summary>
		private InventoryPageView InventoryView;
		/// <summary>
		/// Found among child components in Init; its selection events drive virtualSelectModel, and
		/// its InventoryTypeToUse decides which branch the button handlers take.
		/// </summary>
		private InventoryListController inventoryListController;
		/// <summary>
		/// Found among child components in Init; used to re-sort the list on inventory changes and
		/// to switch the dropdown when the slot focus changes.
		/// </summary>
		private ListOverlayPanelController listOverlayPanelController;
		/// <summary>
		/// Taken from ModelManager.Instance in Init only if present there; the change events are
		/// subscribed only in that case.
		/// </summary>
		private InventoryStorage inventoryStorage;
		[SerializeField]
		private SlotModel virtualSlotModel;
		[SerializeField]
		private SlotModel virtualSelectModel;
		/// <summary>
		/// Zero-based slot index, set from metadata "SlotNum" or by the focus buttons (0, 1, 2). It
		/// indexes the storage SlotList and OfflineManager slot data and is sent as a byte
		/// "SlotNum".
		/// </summary>
		private int selectSlotFocus;
		private string selectItemInvenKey;
		/// <summary>
		/// Kept in step with curInventoryType: ACTOR goes with EquipType.Actor and WEAPON with
		/// EquipType.Weapon, and both are changed together in checkMetaData and the tab handlers.
		/// </summary>
		private InventoryItemType selectInvenType;
		private InventoryStorage.EquipType curInventoryType;

		[SerializeField]
		private TapBase TapMenu;

		/// <summary>
		/// Key of the item last sent for training or option change. The success handlers look the
		/// item up again by this key, and OnRetrainButton reopens the training popup for it.
		/// </summary>
		private string tracedTrainInventorykey;

		/// <summary>
		/// Popup opened for item info and for the training and option-change results.
		/// </summary>
		[SerializeField]
		private string popupPath;
		[SerializeField]
		private string trainPopupPath;
		/// <summary>
		/// Popup that confirms an option change, opened from OpenChangeOptionPopup.
		/// </summary>
		[SerializeField]
		private string opChangePopupPath;
		/// <summary>
		/// Page opened when a max-level item still has ReinforceVal below 5.
		/// </summary>
		[SerializeField]
		private string reinforceComposePath;

		/// <summary>
		/// Tooltips shown when the tutorial reaches phase 0 of the inventory step.
		/// </summary>
		[SerializeField]
		private List<TutorialManager.TutorialInfo> invenTooltips_1;

		/// <summary>
		/// Position captured by SellButton before selling, used by OnSellSucceed to choose the item
		/// that takes the sold item's place; -1 until the first sell.
		/// </summary>
		private int previousModelIndex = -1;

		/// <summary>
		/// False until SetCoroutineCenterItem first completes; the list selection handlers ignore
		/// events while it is false.
		/// </summary>
		private bool firstPhaseCheck;

		/// <summary>
		/// Sound name played after an equip or actor sell reply: the actor's quoteSoundName before
		/// an actor equip, its dieSoundName before an actor sell, and empty for weapons.
		/// </summary>
		private string currentVoiceName = string.Empty;

		#region life-cycle
		/// <summary>
		/// Wires the page and builds the first list. checkMetaData reads inventoryStorage counts
		/// and triggers the list build, so it must run after the storage and list controller are
		/// found and subscribed.
		/// </summary>
		public override void Init(EntityMetaData metaData)
		{
			base.Init(metaData);
			this.InventoryView = this.view as InventoryPageView;
			this.inventoryListController = this.GetComponentInChildren<InventoryListController>();
			this.listOverlayPanelController = this.GetComponentInChildren<ListOverlayPanelController>();
			if(this.inventoryListController != null)
			{
				// Subscribed only when the list controller exists; OnDestroy removes the same
				// handlers under the same check.
				this.inventoryListController.SelectedActorChanged += OnListSelectedActorChanged;
				this.inventoryListController.SelectedWeaponChanged += OnListSelectedWeaponChanged;
			}
			if(ModelManager.Instance.InventoryStorage != null)
			{
				this.inventoryStorage = ModelManager.Instance.InventoryStorage;
				this.inventoryStorage.InventoryChangedForWeapon += OnInventoryChangedForWeapon;
				this.inventoryStorage.InventoryChangedForActor += OnInventoryChangedForActor;
			}
			this.selectInvenType = InventoryItemType.ACTOR;
			this.curInventoryType = InventoryStorage.EquipType.Actor;
			this.selectSlotFocus = 0;
			this.selectItemInvenKey = string.Empty;

			this.TapMenu = this.GetComponent<TapBase>();
			this.TapMenu.Init();
			// Reset before checkMetaData starts the centering coroutine, which sets it back to
			// true one frame later.
			this.firstPhaseCheck = false;

			checkMetaData(metaData);

			// Starts one frame later so the tutorial check runs after the first list build and
			// centering start.
			StartCoroutine(TutorialCheck());
		}

		/// <summary>
		/// Removes the handlers added in Init so the shared storage on ModelManager and the list
		/// controller stop calling into this destroyed page.
		/// </summary>
		protected override void OnDestroy()
		{
			base.OnDestroy();
			if(this.inventoryListController != null)
			{
				this.inventoryListController.SelectedActorChanged -= OnListSelectedActorChanged;
				this.inventoryListController.SelectedWeaponChanged -= OnListSelectedWeaponChanged;
			}
			if(inventoryStorage != null)
			{
				this.inventoryStorage.InventoryChangedForWeapon -= OnInventoryChangedForWeapon;
				this.inventoryStorage.InventoryChangedForActor -= OnInventoryChangedForActor;
			}
		}
		#endregion

		private void Start()
		{
		}

		/// <summary>
		/// Picks the tab and slot from page metadata and builds the first view. For example,
		/// {InvenType: "WEAPON", SlotNum: 2} gives selectInvenType WEAPON, curInventoryType Weapon,
		/// a counter of Weapons.Count against MaxWeapon, and slot 2 focused. A missing or
		/// unparsable InvenType falls back to ACTOR; Init ignores the returned value.
		/// </summary>
		private InventoryItemType checkMetaData(EntityMetaData metaData)
		{
			if(metaData["InvenType"] is string)
			{
				InventoryItemType invenType = EnumParser.Parse<InventoryItemType>(metaData["InvenType"] as string, InventoryItemType.ACTOR);
				selectInvenType = invenType;
			}
			else
			{
				selectInvenType = InventoryItemType.ACTOR;
			}

			if(metaData["SlotNum"] != null)
			{
				// This is an unboxing cast, so the metadata value must be a boxed int; a long or
				// string here throws InvalidCastException.
				selectSlotFocus = (int)metaData["SlotNum"];
			}
			else
			{
				selectSlotFocus = 0;
			}

			// Currently in inventory state
			OfflineManager.Instance.SetInventoryMetaData(selectSlotFocus, null, selectInvenType.ToString());

			// Any other item type leaves curInventoryType and the counter unchanged.
			switch(selectInvenType)
			{
				case InventoryItemType.ACTOR:
					this.curInventoryType = InventoryStorage.EquipType.Actor;
					this.InventoryView.SetCountMax(this.inventoryStorage.MaxActor, this.inventoryStorage.Actors.Count);
					break;
				case InventoryItemType.WEAPON:
					this.curInventoryType = InventoryStorage.EquipType.Weapon;
					this.InventoryView.SetCountMax(this.inventoryStorage.MaxWeapon, this.inventoryStorage.Weapons.Count);
					break;
			}
			// setFocus first resets the selection to the slot's items; the list is then built, and
			// the coroutine centers it one frame later.
			setFocus();
			SetMakeList();
			StartCoroutine(SetCoroutineCenterItem());

			return selectInvenType;
		}

		/// <summary>
		/// Hands both models to the view; callers then set the slot highlight and slot data.
		/// </summary>
		private void setSlotView()
		{
			this.InventoryView.SetModelview(virtualSlotModel, virtualSelectModel);
		}

		/// <summary>
		/// Makes a list pick the actor selection. Nulls, the already selected actor, and events
		/// before the first centering pass are ignored, so the slot's items chosen by setFocus stay
		/// selected during setup.
		/// </summary>
		public void OnListSelectedActorChanged(ActorModel actorModelToUse)
		{
			if(this.virtualSelectModel.ActorModel != actorModelToUse && actorModelToUse != null && firstPhaseCheck == true)
			{
				setActorItemFocus(actorModelToUse);
			}
		}
		/// <summary>
		/// Weapon counterpart of OnListSelectedActorChanged, with the same filters.
		/// </summary>
		public void OnListSelectedWeaponChanged(WeaponModel weaponModelToUse)
		{
			if(this.virtualSelectModel.WeaponModel != weaponModelToUse && weaponModelToUse != null && firstPhaseCheck == true)
			{
				setWeaponItemFocus(weaponModelToUse);
			}
		}

		/// <summary>
		/// Runs when storage reports an actor change, except while the list shows weapons. It
		/// re-sorts, resets the selection to the slot's items, rebuilds and recenters the list, and
		/// updates the actor counter.
		/// </summary>
		private void OnInventoryChangedForActor()
		{
			if(this.inventoryListController.InventoryTypeToUse == InventoryItemType.WEAPON)
			{
				return;
			}

			this.listOverlayPanelController.SortList();
			setFocus();
			SetMakeList();
			StartCoroutine(SetCoroutineCenterItem());
			this.InventoryView.SetCountMax(this.inventoryStorage.MaxActor, this.inventoryStorage.Actors.Count);
		}
		/// <summary>
		/// Weapon counterpart of OnInventoryChangedForActor; skipped while the list shows actors.
		/// </summary>
		private void OnInventoryChangedForWeapon()
		{
			if(this.inventoryListController.InventoryTypeToUse == InventoryItemType.ACTOR)
			{
				return;
			}

			this.listOverlayPanelController.SortList();
			setFocus();
			SetMakeList();
			StartCoroutine(SetCoroutineCenterItem());
			this.InventoryView.SetCountMax(this.inventoryStorage.MaxWeapon, this.inventoryStorage.Weapons.Count);
		}

		/// <summary>
		/// Centers the list on the selected item one frame after the list was built, then closes
		/// overlays and turns on selection checking. selectInvenType is read when it resumes, so a
		/// tab switch in between decides which branch runs.
		/// </summary>
		private IEnumerator SetCoroutineCenterItem()
		{
			// Unity resumes a coroutine that yields a plain float on the next frame, the same as
			// yielding null.
			yield return 1.0f;
			if(this.virtualSelectModel != null && this.inventoryListController != null && this.inventoryStorage != null)
			{
				switch(this.selectInvenType)
				{
					case InventoryItemType.ACTOR:
						{
							if(this.virtualSelectModel.ActorModel != null)
							{
								this.SetCenterActor(this.virtualSelectModel.ActorModel.InventoryKey);
							}
							break;
						}
					case InventoryItemType.WEAPON:
						if(this.virtualSelectModel.WeaponModel != null)
						{
							this.SetCenterWeapon(this.virtualSelectModel.WeaponModel.InventoryKey);
						}
						break;
				}
			}
			GUIController.Instance.CloseEntityAllOverlayPanels();
			if(this.inventoryListController != null)
			{
				// Set after centering, so selection checks in the list start once the list is
				// positioned.
				this.inventoryListController.ShouldCheckSelected = true;
			}
			// Set on every run; only the first run matters, because it opens the selection
			// handlers.
			firstPhaseCheck = true;
		}

		/// <summary>
		/// Like SetMakeList, but instead of rebuilding the list it centers it at once on the
		/// focused slot's own items (virtualSlotModel), not on the current selection.
		/// </summary>
		private void SetCenterItem()
		{
			if(this.virtualSelectModel != null)
			{
				// InventorySelectWeaponKey gets the selected actor's "best" value in the weapon
				// tab and the selected weapon's Id in the actor tab, or "noItem" when that side of
				// the selection is empty.
				if(this.selectInvenType == InventoryItemType.WEAPON)
				{
					if(this.virtualSelectModel.ActorModel != null)
					{
						ModelManager.Instance.InventoryStorage.InventorySelectWeaponKey = this.virtualSelectModel.ActorModel.best;
					}
					else
					{
						ModelManager.Instance.InventoryStorage.InventorySelectWeaponKey = "noItem";
					}
				}
				else
				{
					if(this.virtualSelectModel.WeaponModel != null)
					{
						ModelManager.Instance.InventoryStorage.InventorySelectWeaponKey = this.virtualSelectModel.WeaponModel.Id;
					}
					else
					{
					
						ModelManager.Instance.InventoryStorage.InventorySelectWeaponKey = "noItem";
					}
				}
				if(this.inventoryListController != null && this.inventoryStorage != null)
				{
					switch(this.selectInvenType)
					{
						case InventoryItemType.ACTOR:
							if(this.virtualSlotModel.ActorModel != null)
							{
								this.SetCenterActor(this.virtualSlotModel.ActorModel.InventoryKey);
							}
							break;
						case InventoryItemType.WEAPON:
							if(this.virtualSlotModel.WeaponModel != null)
							{
								this.SetCenterWeapon(this.virtualSlotModel.WeaponModel.InventoryKey);
							}
							break;
					}
				}
			}
			GUIController.Instance.CloseEntityAllOverlayPanels();
			if(this.inventoryListController != null)
			{
				this.inventoryListController.ShouldCheckSelected = true;
			}
		}

		/// <summary>
		/// Sets InventorySelectWeaponKey from the selection (as in SetCenterItem) and rebuilds the
		/// list for the current tab. Callers start SetCoroutineCenterItem after it, so centering
		/// targets the list built here.
		/// </summary>
		private void SetMakeList()
		{
			if(this.virtualSelectModel != null)
			{
				if(this.selectInvenType == InventoryItemType.WEAPON)
				{
					if(this.virtualSelectModel.ActorModel != null)
					{
						ModelManager.Instance.InventoryStorage.InventorySelectWeaponKey = this.virtualSelectModel.ActorModel.best;
					}
					else
					{
						ModelManager.Instance.InventoryStorage.InventorySelectWeaponKey = "noItem";
					}
				}
				else
				{
					if(this.virtualSelectModel.WeaponModel != null)
					{
						ModelManager.Instance.InventoryStorage.InventorySelectWeaponKey = this.virtualSelectModel.WeaponModel.Id;
					}
					else
					{
						ModelManager.Instance.InventoryStorage.InventorySelectWeaponKey = "noItem";
					}
				}
				if(this.inventoryListController != null && this.inventoryStorage != null)
				{
					// Item types other than ACTOR and WEAPON build no list.
					switch(this.selectInvenType)
					{
						case InventoryItemType.ACTOR:
							this.inventoryListController.MakeList(InventoryItemType.ACTOR, 0);
							break;
						case InventoryItemType.WEAPON:
							this.inventoryListController.MakeList(InventoryItemType.WEAPON, 0);
							break;
					}
				}
			}
			GUIController.Instance.CloseEntityAllOverlayPanels();
			if(this.inventoryListController != null)
			{
				this.inventoryListController.ShouldCheckSelected = true;
			}
		}

		/// <summary>
		/// Looks the weapon up by inventory key and centers the list on it; an unknown key leaves
		/// the list where it is.
		/// </summary>
		private void SetCenterWeapon(string invenId)
		{
			WeaponModel weaponModel = this.inventoryStorage.GetWeaponByKey(invenId);
			int modelCount = weaponModel != null ? this.inventoryStorage.GetModelCount(weaponModel) : 0;
			if(weaponModel != null)
			{
				this.inventoryListController.SetCenterForList(weaponModel);
			}
		}

		/// <summary>
		/// Actor counterpart of SetCenterWeapon; an unknown key leaves the list where it is.
		/// </summary>
		private void SetCenterActor(string invenId)
		{			
			ActorModel actorModel = this.inventoryStorage.GetActorByKey(invenId);
			int modelCount = actorModel != null ? this.inventoryStorage.GetModelCount(actorModel) : 0;
			if(actorModel != null)
			{
				this.inventoryListController.SetCenterForList(actorModel);
			}
		}
			
		/// <summary>
		/// Opens the INFO popup. The actor tab passes the whole selection slot even if its
		/// ActorModel is null, while the weapon tab needs a selected weapon and passes only that
		/// weapon.
		/// </summary>
		public void OnCharacterPressed(GameObject sender)
		{
			if(this.selectInvenType == InventoryItemType.ACTOR)
			{
				GotchaPopupEntityMetaData popupEntityMetaData = new GotchaPopupEntityMetaData{
					Popup = GotchaPopupType.INFO.ToString(), 
					Slot = this.virtualSelectModel,
					SoundType = SoundType.NORMAL_POPUP.ToString()
				};
				GUIController.Instance.OpenEntityPopup(popupPath, popupEntityMetaData);
			}
			else if(this.selectInvenType == InventoryItemType.WEAPON && this.virtualSelectModel.WeaponModel != null)
			{
				GotchaPopupEntityMetaData popupEntityMetaData = new GotchaPopupEntityMetaData{
					Popup = GotchaPopupType.INFO.ToString(), 
					Weapon = this.virtualSelectModel.WeaponModel,
					SoundType = SoundType.NORMAL_POPUP.ToString()
				};
				GUIController.Instance.OpenEntityPopup(popupPath, popupEntityMetaData);
			}
		}
		/// <summary>
		/// Asks TeamMatch for an assignment and, for each entry i, sends two equip requests for
		/// slot i: Type 0 with the actor key, then Type 1 with the weapon key. Three entries give
		/// six calls, sent without waiting for one another and with no loading overlay, and each
		/// reply refreshes the list and team view on its own.
		/// </summary>
		public void TeamMatchButton()
		{
			TeamMatch teamMatch = new TeamMatch();
			if (teamMatch.MatchStart())
			{
				List<TeamMatch.MatchInfo> list = teamMatch.setMatch();
				for (int i = 0; i < list.Count; i++)
				{
					long invenIndex = Convert.ToInt64(list[i].ActorInvenKey);
					Hashtable request = new Hashtable
					{
						{
							"UID",
							ModelManager.Instance.UserDataStorage.UID
						},
						{
							"Type",
							0
						},
						{
							"ItemIdx",
							invenIndex
						},
						{
							"SlotNum",
							(byte)i
						}
					};

					ApiManager.Instance.CallApi("ReqEquipProcessor", request, delegate(Hashtable data)
					{
						OnTeamMatchSucceed(data);
					}, OnTeamMatchFailed);
					// An empty key is the no-weapon pick, sent as -1 (unequip).
					invenIndex = list[i].WeaponInvenKey == string.Empty ? -1 : Convert.ToInt64(list[i].WeaponInvenKey);
					request = new Hashtable
					{
						{
							"UID",
							ModelManager.Instance.UserDataStorage.UID
						},
						{
							"Type",
							1
						},
						{
							"ItemIdx",
							invenIndex
						},
						{
							"SlotNum",
							(byte)i
						}
					};

					ApiManager.Instance.CallApi("ReqEquipProcessor", request, delegate(Hashtable data)
					{
						OnTeamMatchSucceed(data);
					}, OnTeamMatchFailed);
				}
			}
		}
		/// <summary>
		/// Runs once per equip reply from TeamMatchButton, so the list is rebuilt for every reply.
		/// </summary>
		private void OnTeamMatchSucceed(Hashtable response)
		{
			GUIController.Instance.CloseEntityAllOverlayPanels();
			ListRefresh();
			InventoryView.SetTeamView();
		}
		/// <summary>
		/// Same refresh as a success so the view matches storage, followed by the generic error
		/// handler.
		/// </summary>
		private void OnTeamMatchFailed(int errorCode, string errorMsg, Hashtable param)
		{
			GUIController.Instance.CloseEntityAllOverlayPanels();
			ListRefresh();
			InventoryView.SetTeamView();
			ErrorHandleUtil.ApiErrorHandler(errorCode, errorMsg, param);
		}
			
		/// <summary>
		/// Sets OptionChangePrice from the product table before the popup opens, because
		/// OpenChangeOptionPopup reads that price. The branch follows the list controller's type,
		/// not selectInvenType.
		/// </summary>
		public void SkillChangeButton()
		{
			ModelManager.Instance.InventoryStorage.OptionChangePrice = ModelManager.Instance.LocalDataStorage.GetPruductItemPrice(LocalDataStorage.ProductTable_change_option);
			if(this.inventoryListController.InventoryTypeToUse == InventoryItemType.ACTOR)
			{
				if(this.virtualSelectModel.ActorModel != null)
				{
					this.OpenChangeOptionPopup(this.virtualSelectModel.ActorModel.InventoryKey);
				}
			}
			else if(this.inventoryListController.InventoryTypeToUse == InventoryItemType.WEAPON)
			{
				if(this.virtualSelectModel.WeaponModel != null)
				{
					this.OpenChangeOptionPopup(this.virtualSelectModel.WeaponModel.InventoryKey);
				}
			}
		}

		/// <summary>
		/// Builds the option-change request with the item key parsed to long (a non-numeric key
		/// throws FormatException) and the Ruby value from OfflineManager. The call is sent only
		/// when storage exists.
		/// </summary>
		public void ChangeOption(InventoryStorage.EquipType equipType, string inventoryKey)
		{
			Hashtable request = new Hashtable
			{
				{
					"UID",
					ModelManager.Instance.UserDataStorage.UID
				},
				{
					"Type",
					(int)equipType
				},
				{
					"ItemIdx",
					Convert.ToInt64(inventoryKey)
				},
				{
					"Ruby",
					OfflineManager.Instance.Ruby
				}
			};
			if(this.inventoryStorage != null)
			{

				PopupUtil.ShowLoadingOverlayPopupTextKey("Inventory.OptionChanging");
				// Stored before the call so OnChangeOptionSucceed can find the item again after
				// storage has been updated.
				this.tracedTrainInventorykey = inventoryKey;
				int prevMoney = ModelManager.Instance.UserDataStorage.Money;
				string prevType = InventoryPageController.ToApiString(equipType);
				ApiManager.Instance.CallApi("ReqItemChangeOptionProcessor", request, delegate(Hashtable datas)
				{
					OnChangeOptionSucceed(datas, prevMoney, prevType);
				}, OnChangeOptionFailed);

			}
		}
			
		/// <summary>
		/// Looks the changed item up by tracedTrainInventorykey, makes it the selection, and opens
		/// the OPTIONCHANGE popup with it. In the weapon branch an unknown key opens nothing.
		/// </summary>
		private void OnChangeOptionSucceed(Hashtable response, int prevMoney, string type)
		{
			GUIController.Instance.CloseEntityAllOverlayPanels();
			if(this.inventoryStorage != null)
			{
				if(this.inventoryListController.InventoryTypeToUse == InventoryItemType.ACTOR)
				{
					ActorModel actorModelToWatch = this.inventoryStorage.GetActorByKey(this.tracedTrainInventorykey);
					this.setActorItemFocus(actorModelToWatch);
					GotchaPopupEntityMetaData popupEntityMetaData = new GotchaPopupEntityMetaData{
						Popup = GotchaPopupType.OPTIONCHANGE.ToString(), 
						Slot = this.virtualSelectModel,
						SoundType = SoundType.NORMAL_POPUP.ToString()
					};
					GUIController.Instance.OpenEntityPopup(popupPath, popupEntityMetaData);
				}
				else if(this.inventoryListController.InventoryTypeToUse == InventoryItemType.WEAPON)
				{
					WeaponModel weaponModelToWatch= this.inventoryStorage.GetWeaponByKey(this.tracedTrainInventorykey);
					if(weaponModelToWatch != null)
					{
						this.setWeaponItemFocus(weaponModelToWatch);
						GotchaPopupEntityMetaData popupEntityMetaData = new GotchaPopupEntityMetaData{
							Popup = GotchaPopupType.OPTIONCHANGE.ToString(), 
							Weapon = this.virtualSelectModel.WeaponModel,
							SoundType = SoundType.NORMAL_POPUP.ToString()
						};
						GUIController.Instance.OpenEntityPopup(popupPath, popupEntityMetaData);
					}
				}
			}
		}

		private void OnChangeOptionFailed(int errorCode, string errorMsg, Hashtable param)
		{
			GUIController.Instance.CloseEntityAllOverlayPanels();
			// Error code 206 goes to the not-enough-payment popup with "crystal"; every other code
			// goes to the generic handler.
			if(errorCode == 206)
			{
				ErrorHandleUtil.Call_NOT_ENOUGH_PAYMENT("crystal");
			}
			else
			{
				ErrorHandleUtil.ApiErrorHandler(errorCode, errorMsg, param);
			}
		}
			
		/// <summary>
		/// Opens the training popup for the selected item of the list's current type; nothing
		/// happens when that side of the selection is empty.
		/// </summary>
		public void TrainingButton()
		{
			if(this.inventoryListController.InventoryTypeToUse == InventoryItemType.ACTOR)
			{
				if(this.virtualSelectModel.ActorModel != null)
				{
					this.OpenTrainPopup(this.virtualSelectModel.ActorModel.InventoryKey);
				}
			}
			else if(this.inventoryListController.InventoryTypeToUse == InventoryItemType.WEAPON)
			{
				if(this.virtualSelectModel.WeaponModel != null)
				{
					this.OpenTrainPopup(this.virtualSelectModel.WeaponModel.InventoryKey);
				}
			}
		}

		/// <summary>
		/// Given to the upgrade popup as its Retrain action, so the player can train the same item
		/// again from the result.
		/// </summary>
		public void OnRetrainButton()
		{
			if(this.inventoryStorage != null)
			{
				this.OpenTrainPopup(this.tracedTrainInventorykey);
			}
		}

		/// <summary>
		/// Same request as ChangeOption plus the current tutorial phase, sent to the level-up API.
		/// </summary>
		public void Train(InventoryStorage.EquipType equipType, string inventoryKey) 
		{

			Hashtable request = new Hashtable
			{
				{
					"UID",
					ModelManager.Instance.UserDataStorage.UID
				},
				{
					"Type",
					(int)equipType
				},
				{
					"ItemIdx",
					Convert.ToInt64(inventoryKey)
				},
				{
					"Ruby",
					OfflineManager.Instance.Ruby
				},
				{
					"TutorialPhase",
					TutorialManager.Instance.Phase
				}
			};

				
			if(this.inventoryStorage != null)
			{
				PopupUtil.ShowLoadingOverlayPopupTextKey("Inventory.Training");
				this.tracedTrainInventorykey = inventoryKey;
				int prevMoney = ModelManager.Instance.UserDataStorage.Money;
				string prevType = InventoryPageController.ToApiString(equipType);
				ApiManager.Instance.CallApi("ReqItemLevelUpProcessor", request, delegate(Hashtable datas)
				{
					OnTrainSucceed(datas, prevMoney, prevType);
				}, OnTrainFailed);
			}
		}

		/// <summary>
		/// Selects the trained item by tracedTrainInventorykey and opens the UPGRADE popup with a
		/// retrain action. If the item reached max level, a quest objective named from its rank is
		/// stored: rank "B" gives "character_b_lv", and a name with no matching enum value parses
		/// to Unknown.
		/// </summary>
		private void OnTrainSucceed(Hashtable response, int prevMoney, string type)
		{
			GUIController.Instance.CloseEntityAllOverlayPanels();
			if(this.inventoryStorage != null)
			{
				if(this.inventoryListController.InventoryTypeToUse == InventoryItemType.ACTOR)
				{
					ActorModel actorWithKey = this.inventoryStorage.GetActorByKey(this.tracedTrainInventorykey);
					this.setActorItemFocus(actorWithKey);
					GotchaPopupEntityMetaData popupEntityMetaData = new GotchaPopupEntityMetaData{
						Popup = GotchaPopupType.UPGRADE.ToString(), 
						Slot = this.virtualSelectModel,
						SoundType = SoundType.LEVEL_UP_POPUP.ToString(), 
						Retrain = OnRetrainButton
					};

					GUIController.Instance.OpenEntityPopup(popupPath, popupEntityMetaData);
					// Cleared after the popup has been handed the selection.
					actorWithKey.PrevActorModel = null;

					if( ModelManager.Instance.QuestStorage != null)
					{
						if(actorWithKey.isMaxLevel)
						{
							string level = "character_" + actorWithKey.Rank.ToLower() + "_lv";
							QuestObjectiveType objType = EnumParser.Parse<QuestObjectiveType>(level, QuestObjectiveType.Unknown);

							ModelManager.Instance.QuestStorage.StoreQuestObject(objType, "1");
						}
					}
						
				}
				else
				{
					WeaponModel weaponWithKey = this.inventoryStorage.GetWeaponByKey(this.tracedTrainInventorykey);
					this.setWeaponItemFocus(weaponWithKey);
					GotchaPopupEntityMetaData popupEntityMetaData = new GotchaPopupEntityMetaData{
						Popup = GotchaPopupType.UPGRADE.ToString(), 
						Weapon = this.virtualSelectModel.WeaponModel,
						SoundType = SoundType.LEVEL_UP_POPUP.ToString(), 
						Retrain = OnRetrainButton
					};

					GUIController.Instance.OpenEntityPopup(popupPath, popupEntityMetaData);
					// Cleared after the popup has been handed the weapon.
					weaponWithKey.PrevWeaponModel = null;

					if((ModelManager.Instance.QuestStorage != null) && (weaponWithKey.isMaxLevel))
					{
						string level = "weapon_" + weaponWithKey.Rank.ToLower() + "_lv";
						QuestObjectiveType objType = EnumParser.Parse<QuestObjectiveType>(level, QuestObjectiveType.Unknown);

						ModelManager.Instance.QuestStorage.StoreQuestObject(objType, "1");
					}

				}
			}
		}


		private void OnTrainFailed(int errorCode, string errorMsg, Hashtable param)
		{
			GUIController.Instance.CloseEntityAllOverlayPanels();
			// Same split as OnChangeOptionFailed, but the payment popup is told "ruby".
			if(errorCode == 206)
			{
				ErrorHandleUtil.Call_NOT_ENOUGH_PAYMENT("ruby");
			}
			else
			{
				ErrorHandleUtil.ApiErrorHandler(errorCode, errorMsg, param);
			}
		}
			
		/// <summary>
		/// Records the selected item's position via GetModelCount before selling, then sells it as
		/// curInventoryType, so the reply handler can select its neighbour.
		/// </summary>
		public void SellButton()
		{
			string inventeryKey = null;
			if(this.inventoryListController.InventoryTypeToUse ==InventoryItemType.ACTOR)
			{
				if(this.virtualSelectModel.ActorModel != null)
				{
					inventeryKey = this.virtualSelectModel.ActorModel.InventoryKey;
					this.previousModelIndex = this.inventoryStorage.GetModelCount(this.virtualSelectModel.ActorModel);
					this.Sell(this.curInventoryType, inventeryKey);
				}
			}
			else
			{
				if(this.virtualSelectModel.WeaponModel != null)
				{
					inventeryKey = this.virtualSelectModel.WeaponModel.InventoryKey;
					this.previousModelIndex = this.inventoryStorage.GetModelCount(this.virtualSelectModel.WeaponModel);
					this.Sell(this.curInventoryType, inventeryKey);
				}
			}
		}

		/// <summary>
		/// Rejects an item that is not in storage or is equipped, each with an alert. Otherwise it
		/// asks for confirmation with the price and localized name, and only the OK action sends
		/// the sale.
		/// </summary>
		public void Sell(InventoryStorage.EquipType equipType, string inventoryKey)
		{	

			if(!this.inventoryStorage.HasItem(equipType, inventoryKey))
			{
				PopupUtil.ShowAlertPopupTextKey("Inventory.NoEquipPopup", delegate()
				{
				});
				return;
			}
			if(this.inventoryStorage.IsEquipped(equipType, inventoryKey))
			{
				PopupUtil.ShowAlertPopupTextKey("Inventory.CannotSellEquippedItemPopup", delegate()
				{
				});
				return;
			}
			if(equipType == InventoryStorage.EquipType.Actor)
			{

				ActorModel actorWithKey = this.inventoryStorage.GetActorByKey(inventoryKey);
				PopupUtil.ShowAlertPopupOKCancel("Gotcha.SellActor", new string[]{
					actorWithKey.Price.ToString(), 
					TextManager.Instance["Hero." + actorWithKey.Id+ ".Name"]
				}, delegate()
				{
					// The actor is looked up again when OK is pressed, to store its die sound for
					// OnSellSucceed.
					this.currentVoiceName = this.inventoryStorage.GetActorByKey(inventoryKey).dieSoundName;
					this.SendSell(InventoryStorage.EquipType.Actor, inventoryKey);
				}, delegate()
				{
				});
			}
			else if(equipType == InventoryStorage.EquipType.Weapon)
			{

				WeaponModel weaponWithKey = this.inventoryStorage.GetWeaponByKey(inventoryKey);
				PopupUtil.ShowAlertPopupOKCancel("Gotcha.SellWeapon", new string[]{
					weaponWithKey.Price.ToString(), 
					TextManager.Instance["Weapon." + weaponWithKey.Id + ".Name"]
				}, delegate()
				{
					this.SendSell(InventoryStorage.EquipType.Weapon, inventoryKey);
				}, delegate()
				{
				});
			}
			else
			{
				PopupUtil.ShowAlertPopupTextKey("Gotcha.SellItem", null, delegate()
				{
				});
			}
		}
			
		/// <summary>
		/// Sends the sell request with the same fields as ChangeOption and shows a loading overlay
		/// until the reply.
		/// </summary>
		private void SendSell(InventoryStorage.EquipType equipType, string inventoryKey)
		{
			Hashtable request = new Hashtable
			{
				{
					"UID",
					ModelManager.Instance.UserDataStorage.UID
				},
				{
					"Type",
					(int)equipType
				},
				{
					"ItemIdx",
					Convert.ToInt64(inventoryKey)
				},
				{
					"Ruby",
					OfflineManager.Instance.Ruby
				}
			};

			ActorModel actorWithKey = this.inventoryStorage.GetActorByKey(inventoryKey);
			int prevMoney = ModelManager.Instance.UserDataStorage.Money;
			string prevType = InventoryPageController.ToApiString(equipType);

			PopupUtil.ShowLoadingOverlayPopupTextKey("Inventory.SellLoading");
			ApiManager.Instance.CallApi("ReqItemSellProcessor", request, delegate(Hashtable datas)
			{
				OnSellSucceed(datas, prevMoney, prevType);
			}, OnSellFailed);
		}

		/// <summary>
		/// Selects the item now at the sold item's old position, which relies on previousModelIndex
		/// being its index in the list. With 5 actors, selling index 4 leaves 4, so the index
		/// equals the count and drops to 3; selling index 2 selects the actor that moved into index
		/// 2. When the list is empty, the selection is left as it was.
		/// </summary>
		private void OnSellSucceed(Hashtable response, int prevMoney, string type)
		{
			GUIController.Instance.CloseEntityAllOverlayPanels();

			if(this.inventoryListController.InventoryTypeToUse == InventoryItemType.ACTOR && inventoryStorage.Actors.Count != 0)
			{
				if(this.previousModelIndex == this.inventoryStorage.Actors.Count)
				{
					previousModelIndex--;
				}
				if(SoundController.Instance != null)
				{
					SoundController.Instance.PlayEffectIndependant(0.5f, this.currentVoiceName);
				}
			
				this.virtualSelectModel.ActorModel = this.inventoryStorage.Actors[previousModelIndex];
			
			}
			else if(this.inventoryListController.InventoryTypeToUse == InventoryItemType.WEAPON && inventoryStorage.Weapons.Count != 0)
			{
				if(this.previousModelIndex == this.inventoryStorage.Weapons.Count)
				{
					previousModelIndex--;
				}
				this.virtualSelectModel.WeaponModel = this.inventoryStorage.Weapons[previousModelIndex];
			}
			// ListRefreshKeepingSelection keeps the selection set above, because it skips setFocus, which would
			// reset the selection to the slot's items.
			ListRefreshKeepingSelection();
			// Searches the whole hierarchy under the root for a GotchaView and refreshes its
			// previews only if one exists.
			GotchaView gotchaView = transform.root.GetComponentInChildren<GotchaView> ();
			if (gotchaView != null)
				gotchaView.SetInvenPreviews ();
		}
		private void OnSellFailed(int errorCode, string errorMsg, Hashtable param)
		{
			GUIController.Instance.CloseEntityAllOverlayPanels();
			ErrorHandleUtil.ApiErrorHandler(errorCode, errorMsg, param);
		}
			
		/// <summary>
		/// Equips the selected item of the current type into the focused slot; nothing happens with
		/// no selection.
		/// </summary>
		public void EquipButton()
		{
			string inventeryKey = null;
			if(this.curInventoryType == InventoryStorage.EquipType.Actor)
			{
				inventeryKey = this.virtualSelectModel.ActorModel != null ? this.virtualSelectModel.ActorModel.InventoryKey : null;
			}
			else
			{
				inventeryKey = this.virtualSelectModel.WeaponModel != null ? this.virtualSelectModel.WeaponModel.InventoryKey : null;
			}
			if(inventeryKey == null)
			{
				return;
			}
			this.Equip(this.curInventoryType, inventeryKey, this.selectSlotFocus);
		}

		/// <summary>
		/// Skips the request if the slot already holds this item. Example: if OfflineManager slot
		/// data for this slot has CharactorIdx "1045" and the actor key is "1045", it returns
		/// silently. The slot entry must exist in "SlotList" at this index.
		/// </summary>
		public void Equip(InventoryStorage.EquipType equipType, string inventoryKey, int slot)
		{			
			if(inventoryKey != null && !this.inventoryStorage.HasItem(equipType, inventoryKey))
			{
				PopupUtil.ShowAlertPopupTextKey("Inventory.NoEquipPopup", delegate()
				{
				});
				return;
			}
			ArrayList slotData = OfflineManager.Instance.SlotData["SlotList"] as ArrayList;
			long invenIndex = Convert.ToInt64(inventoryKey);
			if(((equipType == InventoryStorage.EquipType.Actor) && (invenIndex == long.Parse((slotData[slot] as Hashtable)["CharactorIdx"].ToString()))) || ((equipType == InventoryStorage.EquipType.Weapon) && (invenIndex == long.Parse((slotData[slot] as Hashtable)["WeaponIdx"].ToString()))))
			{
				return;
			}
			Hashtable request = new Hashtable
			{
				{
					"UID",
					ModelManager.Instance.UserDataStorage.UID
				},
				{
					"Type",
					(int)equipType
				},
				{
					"ItemIdx",
					invenIndex
				},
				{
					"SlotNum",
					(byte)slot
				}
			};

			// The voice is chosen before the call and played by OnEquipSucceed; weapons and
			// unknown actors get an empty name.
			if(equipType == InventoryStorage.EquipType.Actor)
			{
				ActorModel actorWithKey = this.inventoryStorage.GetActorByKey(inventoryKey);
				if(actorWithKey != null)
				{
					this.currentVoiceName = actorWithKey.quoteSoundName;
				}
				else
				{
					this.currentVoiceName = string.Empty;
				}
			}
			else{
				this.currentVoiceName = string.Empty;
			}

			PopupUtil.ShowLoadingOverlayPopupTextKey("Inventory.EquipLoading");

			// Equip Quest
			ApiManager.Instance.CallApi("ReqEquipProcessor", request, delegate(Hashtable data)
			{
				// For Quest
				if(ModelManager.Instance.QuestStorage != null)
				{
					ModelManager.Instance.QuestStorage.StoreQuestObject(equipType == InventoryStorage.EquipType.Actor ? QuestObjectiveType.character_change : QuestObjectiveType.weapon_change, "1");
				}
				OnEquipSucceed(data);
			}, OnEquipFailed);

	}

	/// <summary>
	/// Plays the voice picked in Equip, then rebuilds the list, which resets the selection to the
	/// slot's new items, and redraws the team view.
	/// </summary>
	private void OnEquipSucceed(Hashtable response)
	{
		GUIController.Instance.CloseEntityAllOverlayPanels();
		if(SoundController.Instance != null)
		{
			SoundController.Instance.PlayEffectIndependant(0.5f, this.currentVoiceName);
		}
		ListRefresh();
		InventoryView.SetTeamView();
	}
	/// <summary>
	/// Rebuilds the list so the view matches storage, but does not redraw the team view.
	/// </summary>
	private void OnEquipFailed(int errorCode, string errorMsg, Hashtable param)
	{
		GUIController.Instance.CloseEntityAllOverlayPanels();
		ListRefresh();
		ErrorHandleUtil.ApiErrorHandler(errorCode, errorMsg, param);
	}
	
	/// <summary>
	/// Focuses slot 0: setFocus resets the selection to that slot's items, the dropdown switches to
	/// the current type, and SetCenterItem centers the list on the slot's items without rebuilding
	/// it.
	/// </summary>
	public void FocusButton_1()
	{
		this.selectSlotFocus = 0;
		this.setFocus();
		if(this.listOverlayPanelController != null)
		{
			this.listOverlayPanelController.SwitchDropdownList(this.curInventoryType);
		}
		SetCenterItem();
	}
	/// <summary>
	/// Same as FocusButton_1 for slot index 1.
	/// </summary>
	public void FocusButton_2()
	{
		this.selectSlotFocus = 1;
		this.setFocus();
		if(this.listOverlayPanelController != null)
		{
			this.listOverlayPanelController.SwitchDropdownList(this.curInventoryType);
		}
		SetCenterItem();
	}
	/// <summary>
	/// Same as FocusButton_1 for slot index 2.
	/// </summary>
	public void FocusButton_3()
	{
		this.selectSlotFocus = 2;
		this.setFocus();
		if(this.listOverlayPanelController != null)
		{
			this.listOverlayPanelController.SwitchDropdownList(this.curInventoryType);
		}
		SetCenterItem();
	}
	/// <summary>
	/// Switches to the actor tab; does nothing if it is already showing. Both type fields change
	/// before the list rebuild, because SetMakeList and the coroutine branch on them.
	/// </summary>
	public void OnTapButton_Character()
	{
		if(this.selectInvenType != InventoryItemType.ACTOR)
		{
			this.selectInvenType = InventoryItemType.ACTOR;
			this.curInventoryType = InventoryStorage.EquipType.Actor;
			setFocus();
			SetMakeList();
			StartCoroutine(SetCoroutineCenterItem());
			this.TapMenu.Init();
			this.TapMenu.TapChange(0);
			this.InventoryView.SetCountMax(this.inventoryStorage.MaxActor, this.inventoryStorage.Actors.Count);
		}
	}
	
	/// <summary>
	/// Full rebuild that resets the selection to the focused slot's items.
	/// </summary>
	public void ListRefresh()
	{
		setFocus();
		SetMakeList();
		StartCoroutine(SetCoroutineCenterItem());
	}

	/// <summary>
	/// Rebuilds and redraws using the current virtualSlotModel and virtualSelectModel as they are;
	/// the slot copy is not re-read from storage here.
	/// </summary>
	public void ListRefreshKeepingSelection()
	{
		SetMakeList();
		setSlotView();
		this.InventoryView.setSlotFocus(this.selectSlotFocus);
		this.InventoryView.setSlotData(this.virtualSlotModel, this.virtualSelectModel);
		StartCoroutine(SetCoroutineCenterItem());
	}


	/// <summary>
	/// Weapon counterpart of OnTapButton_Character, selecting tab 1.
	/// </summary>
	public void OnTapButton_Weapon()
	{
		if(this.selectInvenType != InventoryItemType.WEAPON)
		{
			this.selectInvenType = InventoryItemType.WEAPON;
			this.curInventoryType = InventoryStorage.EquipType.Weapon;
			setFocus();
			SetMakeList();
			StartCoroutine(SetCoroutineCenterItem());
			this.TapMenu.Init();
			this.TapMenu.TapChange(1);
			this.InventoryView.SetCountMax(this.inventoryStorage.MaxWeapon, this.inventoryStorage.Weapons.Count);
		}
	}

	/// <summary>
	/// Copies the focused slot's actor and weapon into both models, so the selection becomes the
	/// slot's own items, then redraws the slot view. If storage has no slot at this index, nothing
	/// changes.
	/// </summary>
	private void setFocus()
	{
		SlotModel tempSlot = ModelManager.Instance.InventoryStorage.GetSlotWithIndex(this.selectSlotFocus, ModelManager.Instance.InventoryStorage.SlotList);

		if(tempSlot != null)
		{
			this.virtualSlotModel.ActorModel = tempSlot.ActorModel;
			this.virtualSlotModel.WeaponModel = tempSlot.WeaponModel;

			this.virtualSelectModel.ActorModel = this.virtualSlotModel.ActorModel;
			this.virtualSelectModel.WeaponModel = this.virtualSlotModel.WeaponModel;

			this.setSlotView();
			this.InventoryView.setSlotFocus(this.selectSlotFocus);
			this.InventoryView.setSlotData(this.virtualSlotModel, this.virtualSelectModel);
		}
	}

	/// <summary>
	/// Refreshes the slot copy from storage but changes only the actor side of the selection; the
	/// selected weapon is kept.
	/// </summary>
	private void setActorItemFocus(ActorModel _selectActor)
	{
		SlotModel tempSlot = ModelManager.Instance.InventoryStorage.GetSlotWithIndex(this.selectSlotFocus, ModelManager.Instance.InventoryStorage.SlotList);
		if(tempSlot != null)
		{
			this.virtualSlotModel.ActorModel = tempSlot.ActorModel;
			this.virtualSlotModel.WeaponModel = tempSlot.WeaponModel;
			
			this.virtualSelectModel.ActorModel = _selectActor;

			this.setSlotView();
			this.InventoryView.setSlotFocus(this.selectSlotFocus);
			this.InventoryView.setSlotData(this.virtualSlotModel, this.virtualSelectModel);
		}
	}
	/// <summary>
	/// Refreshes the slot copy but changes only the weapon side of the selection; the selected
	/// actor is kept.
	/// </summary>
	private void setWeaponItemFocus(WeaponModel _selectWeapon)
	{
		SlotModel tempSlot = ModelManager.Instance.InventoryStorage.GetSlotWithIndex(this.selectSlotFocus, ModelManager.Instance.InventoryStorage.SlotList);
		if(tempSlot != null)
		{
			this.virtualSlotModel.ActorModel = tempSlot.ActorModel;
			this.virtualSlotModel.WeaponModel = tempSlot.WeaponModel;
			
			this.virtualSelectModel.WeaponModel = _selectWeapon;

			this.setSlotView();
			this.InventoryView.setSlotFocus(this.selectSlotFocus);
			this.InventoryView.setSlotData(this.virtualSlotModel, this.virtualSelectModel);
		}
	}
		

	/// <summary>
	/// Maps an equip type to "character" or "weapon"; any other value gives null.
	/// </summary>
	public static string ToApiString(InventoryStorage.EquipType equipType)
	{
		switch (equipType)
		{
			case InventoryStorage.EquipType.Actor: 
				return "character";
			case InventoryStorage.EquipType.Weapon: 
				return "weapon";
			default:
				return null;
		}
	}

	/// <summary>
	/// Opens the option-change confirmation for the item of the list's current type. An unknown key
	/// does nothing, an item whose AbleChangeOption is false gets an alert, and otherwise the popup
	/// shows the crystal price and option list and calls ChangeOption on OK.
	/// </summary>
	private void OpenChangeOptionPopup(string inventoryKey)
	{
			

		if(this.inventoryStorage != null)
		{
			if(this.inventoryListController.InventoryTypeToUse == InventoryItemType.ACTOR)
			{
				ActorModel actorWithKey = this.inventoryStorage.GetActorByKey(inventoryKey);
				if(actorWithKey != null)
				{
					if(actorWithKey.AbleChangeOption == false)
					{
						PopupUtil.ShowAlertPopupTextKey("Inventory.NotAbleOptionChange", delegate()
						{
						});
					}
					else
					{
						GUIController.Instance.OpenEntityPopup(opChangePopupPath, new OpChangePopupEntityMetaData
						                                       {
							PriceType = "crystal",
							PriceValue = inventoryStorage.OptionChangePrice,
							Option = this.inventoryStorage.GetActorByKey(inventoryKey).OptionList,
							OkayAction = delegate()
							{
								this.ChangeOption(InventoryStorage.EquipType.Actor, inventoryKey);
							},
							CancelAction = delegate()
							{
							},
							SoundType = SoundType.NORMAL_POPUP.ToString()	
						});
					}
				}
			}
			else if(this.inventoryListController.InventoryTypeToUse == InventoryItemType.WEAPON)
			{
				WeaponModel weaponWithKey = this.inventoryStorage.GetWeaponByKey(inventoryKey);
				if(weaponWithKey != null)
				{
					if(weaponWithKey.AbleChangeOption == false)
					{
						PopupUtil.ShowAlertPopupTextKey("Inventory.NotAbleOptionChange", delegate()
						{
						});
					}
					else
					{
						GUIController.Instance.OpenEntityPopup(opChangePopupPath, new OpChangePopupEntityMetaData
						                                       {
							PriceType = "crystal",
							PriceValue = inventoryStorage.OptionChangePrice,
							Option = this.inventoryStorage.GetWeaponByKey(inventoryKey).OptionList,
							OkayAction = delegate()
							{
								this.ChangeOption(InventoryStorage.EquipType.Weapon, inventoryKey);
							},
							CancelAction = delegate()
							{
							},
							SoundType = SoundType.NORMAL_POPUP.ToString()	
						});
					}
				}
			}
		}
	}

	/// <summary>
	/// Opens training for the item. A max-level item with ReinforceVal below 5 is offered the
	/// reinforce page; one at 5 or above gets an alert. Otherwise the first TrainingPriceInfo entry
	/// gives the price: {Price: "300", PriceType: "1"} shows 300 crystal, and PriceType values
	/// other than 0 and 1 keep "ruby".
	/// </summary>
	private void OpenTrainPopup(string inventoryKey)
	{
		if(this.inventoryStorage != null)
		{
			if(this.inventoryListController.InventoryTypeToUse == InventoryItemType.ACTOR)
			{
				ActorModel actorWithKey2 = this.inventoryStorage.GetActorByKey(inventoryKey);
				if(actorWithKey2 != null)
				{
					if(actorWithKey2.isMaxLevel)
					{
						if(actorWithKey2.ReinforceVal < 5)
						{
							PopupUtil.ShowAlertPopupOKCancel("Inventory.NotAbleTrainMaxLevelReinforce", delegate()
							{
								// On OK the tutorial phase is skipped and the reinforce page
								// opened, then storage records the item type and key under target
								// index 1.
								TutorialManager.Instance.NewSkipPhase();
								GUIController.Instance.OpenEntityPage(reinforceComposePath, null);
								inventoryStorage.Set_selectStateType(InventoryStorage.EquipType.Actor);
								inventoryStorage.Set_selectStateTargetId(1, inventoryKey);
							});
						}
						else
						{
							PopupUtil.ShowAlertPopupTextKey("Inventory.NotAbleTrainMaxLevel", delegate()
							{
							});
						}
					}
					else
					{
						string priceType = "ruby";
						int priceValue = int.Parse((this.inventoryStorage.GetActorByKey(inventoryKey).TrainingPriceInfo[0] as Hashtable)["Price"].ToString());
						int currencyType = int.Parse((this.inventoryStorage.GetActorByKey(inventoryKey).TrainingPriceInfo[0] as Hashtable)["PriceType"].ToString());
						string name = TextManager.Instance["Hero." + this.inventoryStorage.GetActorByKey(inventoryKey).Id + ".Name"];
						if(currencyType == 0)
						{
							priceType = "ruby";
						}
						else if(currencyType == 1)
						{
							priceType = "crystal";
						}

						GUIController.Instance.OpenEntityPopup(trainPopupPath, new TrainPopupEntityMetaData
						                                       {
							PriceType = priceType,
							PriceValue = priceValue,
							Name = name,
							OkayAction = delegate()
							{
								this.Train(InventoryStorage.EquipType.Actor, inventoryKey);
							},
							CancelAction = delegate()
							{
							},
							SoundType = SoundType.NORMAL_POPUP.ToString()
						});
					}
				}
			}
			else if(this.inventoryListController.InventoryTypeToUse == InventoryItemType.WEAPON)
			{
				WeaponModel weaponWithKey2 = this.inventoryStorage.GetWeaponByKey(inventoryKey);
				if(weaponWithKey2 != null)
				{
					if(weaponWithKey2.isMaxLevel)
					{
						if(weaponWithKey2.ReinforceVal < 5)
						{
							PopupUtil.ShowAlertPopupOKCancel("Inventory.NotAbleTrainMaxLevelReinforce", delegate()
							{
								TutorialManager.Instance.NewSkipPhase();
								GUIController.Instance.OpenEntityPage(reinforceComposePath, null);
								inventoryStorage.Set_selectStateType(InventoryStorage.EquipType.Weapon);
								inventoryStorage.Set_selectStateTargetId(1, inventoryKey);
							});
						}
						else
						{
							PopupUtil.ShowAlertPopupTextKey("Inventory.NotAbleTrainMaxLevel", delegate()
							{
							});
						}
					}
					else
					{
						string priceType2 = "ruby";
						int priceValue2 = int.Parse((this.inventoryStorage.GetWeaponByKey(inventoryKey).TrainingPriceInfo[0] as Hashtable)["Price"].ToString());
						int currencyType2 = int.Parse((this.inventoryStorage.GetWeaponByKey(inventoryKey).TrainingPriceInfo[0] as Hashtable)["PriceType"].ToString());
						string name2 = TextManager.Instance["Weapon." + this.inventoryStorage.GetWeaponByKey(inventoryKey).Id + ".Name"];
						if(currencyType2 == 0)
						{
							priceType2 = "ruby";
						}
						else if(currencyType2 == 1)
						{
							priceType2 = "crystal";
						}
						GUIController.Instance.OpenEntityPopup(trainPopupPath, new TrainPopupEntityMetaData
						                                       {
							PriceType = priceType2,
							PriceValue = priceValue2,
							Name = name2,
							OkayAction = delegate()
							{
								this.Train(InventoryStorage.EquipType.Weapon, inventoryKey);
							},
							CancelAction = delegate()
							{
							},
							SoundType = SoundType.NORMAL_POPUP.ToString()
						});
					}
				}
			}
		}
	}
	/// <summary>
	/// One frame after Init, enters the INVEN tutorial phase if no phase is active and
	/// checkPhaseType allows it, then runs its first step when INVEN is current.
	/// </summary>
	private IEnumerator TutorialCheck()
	{
		yield return 1.0f;

		if(TutorialManager.Instance != null)
		{
		if(TutorialManager.Instance.currenPhaseType == TutorialManager.PhaseType.NONE && TutorialManager.Instance.checkPhaseType(TutorialManager.PhaseType.INVEN))
		{
			TutorialManager.Instance.setPhaseType(TutorialManager.PhaseType.INVEN);
		}

		if(TutorialManager.Instance.currenPhaseType == TutorialManager.PhaseType.INVEN)
		{
			InvenTutorial_1();
		}
		}
	}

	/// <summary>
	/// Only phase 0 acts: it caches the tooltip texts, ends the current scene, and starts
	/// invenTooltips_1 as a single tooltip group.
	/// </summary>
	private void InvenTutorial_1()
	{
		int phase = TutorialManager.Instance.currentPhase;
		switch(phase)
		{
			case 0:
			{
				GUIController.Instance.TutorialTextCache.SetTextForCaching(invenTooltips_1);
				TutorialManager.Instance.EndScene();
					TutorialManager.Instance.StartTooltips(new List<TutorialManager.TutorialInfo>[]{invenTooltips_1});
			}
			break;
		}
	}

	public void Tutorial_EndEvent()
	{
			TutorialManager.Instance.NewNextPhase();
	}
}
}
