/*
 * Drives a popup that lists the player's characters or weapons, previews one, sends a level-up
 * request to the server and picks items as the first or second target of a reinforce selection.
 * Init wires the list's selection events and the storage's change events, disables every UIPanel
 * under the parent behind a loading overlay, and starts a coroutine that builds the list one frame
 * later and re-enables the panels. virtualSlotModel is the shared state: list events, SlotPressed
 * and a successful level-up write it, the view preview is redrawn from it, and the select and
 * train buttons read it. A level-up runs OpenTrainPopup, then the confirm popup, then Train, the
 * API call, and finally OnTrainSucceed or OnTrainFailed, with tracedTrainInventorykey carrying the
 * item key across the asynchronous call.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Telreto.FxR.Api;

namespace Telreto.FxR.GUI
{
	/// <summary>
	/// 인벤토리
	/// </summary>
	public class SelectInvenPopupController : PopupController
	{
		/// <summary>
		/// Assigned in the Inspector, but Init overwrites it with the popup's view cast to
		/// SelectInvenPopupView; the cast yields null if the view is of another type.
		/// </summary>
		[SerializeField]
		private SelectInvenPopupView inventoryPopupView = null;		//setPreView 메소드 때문에 사용
		
		/// <summary>
		/// Found among this popup's children in Init; OnDestroy unsubscribes from it only if it was
		/// found.
		/// </summary>
		private InventoryListController inventoryListController = null;
		private ListOverlayPanelController listOverlayPanelController = null;
		
		/// <summary>
		/// Set by InitBasedOnType and SlotPressed; SlotPressed passes it to the view's focused slot
		/// and to the overlay dropdown.
		/// </summary>
		private InventoryStorage.EquipType curInventoryType;	// 캐릭터 탭과 무기 탭에 대한 열거형
		
		/// <summary>
		/// The item being previewed, holding one actor and one weapon; every preview redraw and the
		/// select, info and train buttons work from this object.
		/// </summary>
		[SerializeField]
		private SlotModel virtualSlotModel = null;
		
		/// <summary>
		/// Seeded in the coroutine with the first actor and first weapon in storage, then used as
		/// the starting slot for SlotPressed; when a list is empty the matching field keeps its
		/// earlier value.
		/// </summary>
		[SerializeField]
		private SlotModel tempSlotModel = null;
		
		/// <summary>
		/// Path of the popup used both for the info view and for the level-up result.
		/// </summary>
		[SerializeField]
		private string popupPath = null;						// modal 팝업 리스트
		/// <summary>
		/// Path of the confirm popup that shows the level-up price.
		/// </summary>
		[SerializeField]
		private string trainPopupPath = null;					// 강화 팝업 리스트
		
		private int previousModelIndex = -1;
		private string currentVoiceName = string.Empty;
		
		/// <summary>
		/// Key of the item last sent to level up; OnTrainSucceed reads it after the call returns,
		/// and it stays set so OnRetrainButton can reopen the confirm popup for the same item.
		/// </summary>
		private string tracedTrainInventorykey = null;			// 강화 할 강모
		public bool isUnequipMode = false;
		/// <summary>
		/// Every UIPanel under the parent, this popup's own panels included; they are disabled in
		/// Init and enabled again at the end of the coroutine.
		/// </summary>
		private UIPanel[] panels;
		/// <summary>
		/// Cached from ModelManager in Init; it stays null if the storage did not exist then, and
		/// most handlers then skip their work.
		/// </summary>
		private InventoryStorage inventoryStorage = null;
		/// <summary>
		/// The type last parsed by InitBasedOnType; OnSelectButtonPressed branches on this rather
		/// than on the list's current type.
		/// </summary>
		private InventoryItemType invenType;
		
		
		/// <summary>
		/// May be set in the Inspector, but Init replaces it with the TapBase on this GameObject.
		/// </summary>
		[SerializeField] TapBase TapMenu = null;
		/// <summary>
		/// Hidden by InitBasedOnType while the second target is being chosen.
		/// </summary>
		[SerializeField] GameObject TapObj = null;
		
		private void Start() {
		}
		
		/// <summary>
		/// Order matters here: subscriptions and the storage cache come first, then the loading
		/// overlay and panel disabling, then the coroutine. The argument InitBasedOnType(metaData)
		/// is evaluated right away, before StartCoroutine runs, so the tab and focused slot are set
		/// in this frame; only the list build waits a frame.
		/// </summary>
		public override void Init(EntityMetaData metaData)		// 초기화
		{
			base.Init(metaData);
			
			// 캐릭터 리스트나 무기 리스트 가져옴
			inventoryListController = base.GetComponentInChildren<InventoryListController>();
			listOverlayPanelController = base.GetComponentInChildren<ListOverlayPanelController>();		// 리스트 위에 덮여서 가림막 해줌
			
			if(inventoryListController != null) {
				inventoryListController.SelectedActorChanged += OnListSelectedActorChanged;			// 리스트 캐릭터 이미지 바꾸기 위해 연결
				inventoryListController.SelectedWeaponChanged += OnListSelectedWeaponChanged;			// 리스트 무기 이미지 바꾸기 위해 연결
			}
			
			// Storage events are hooked only when the storage exists; OnDestroy mirrors this with
			// its own null check.
			if(ModelManager.Instance.InventoryStorage != null) {
				inventoryStorage = ModelManager.Instance.InventoryStorage;
				inventoryStorage.InventoryChangedForSlot += OnInventoryChangedForSlot;
				inventoryStorage.InventoryChangedForWeapon += OnInventoryChangedForWeapon;			// weapon에 변화가 있을경우 리스트를 갱신해줌
				inventoryStorage.InventoryChangedForActor += OnInventoryChangedForActor;			// actor에 변화가 있을경우 리스트를 갱신해줌
				inventoryStorage.InventoryChangedForMaxSize += OnInventoryChangedForInvenMaxSize;
			}
			inventoryPopupView = this.view as SelectInvenPopupView;												// 뷰에 preview가 필요하여 캐스팅
			panels = transform.parent.GetComponentsInChildren<UIPanel>();
			
			// Panels are disabled while the list loads; SetCenterAfter1Frame enables all of them
			// again and closes the overlay panels.
			PopupUtil.ShowLoadingOverlayPopupTextKey("Inventory.InventoryLoading");								// 리스트 불러오는 동안은 일단 로딩 상태로 나타냄
			foreach(UIPanel p in panels) {
				p.enabled = false;
			}
			
			StartCoroutine(SetCenterAfter1Frame(InitBasedOnType(metaData)));					// 코루틴을 이용해 1프레임 기다린후 수행
			
			// TapMenu is fetched and initialised after InitBasedOnType has already run for this
			// call.
			TapMenu = GetComponent<TapBase>();
			TapMenu.Init();
		}
		
		/// <summary>
		/// Parses metaData["target_type"], with ACTOR passed to EnumParser as the fallback, and
		/// records the type in OfflineManager. It then selects the tab: index 0 for ACTOR, 1 for
		/// WEAPON. Init and Init_Tap both call it, and its return value feeds the coroutine. Types
		/// other than ACTOR and WEAPON leave curInventoryType and the tab unchanged.
		/// </summary>
		private InventoryItemType InitBasedOnType(EntityMetaData metaData) {					// 초기화 메소드
			InventoryItemType t = EnumParser.Parse<InventoryItemType>(metaData["target_type"] as string, InventoryItemType.ACTOR);
			OfflineManager.Instance.SetInventoryMetaData(-1, null, t.ToString());
			
			invenType = t;
			switch(t) {
				case InventoryItemType.ACTOR:
					curInventoryType = InventoryStorage.EquipType.Actor;
					
					TapMenu.Init();
					TapMenu.TapChange(0);
					inventoryPopupView.SetFocusedSlot(InventoryStorage.EquipType.Actor);
				break;
				
				case InventoryItemType.WEAPON:
					curInventoryType = InventoryStorage.EquipType.Weapon;
					
					TapMenu.Init();
					TapMenu.TapChange(1);
					inventoryPopupView.SetFocusedSlot(InventoryStorage.EquipType.Weapon);
				break;
			}	
			
			// While the second target is being chosen, the tab object is hidden, so the tabs are
			// not shown.
			if(inventoryStorage.selectState.selectTargetNum == 2) {
				TapObj.SetActive(false);
			}
			
			return t;
		}
		
		/// <summary>
		/// Removes each handler Init added, so neither the list nor the shared storage keeps
		/// calling into a destroyed popup.
		/// </summary>
		protected override void OnDestroy()
		{
			base.OnDestroy();
			
			if(inventoryListController != null) {
				inventoryListController.SelectedActorChanged -= OnListSelectedActorChanged;			// inventoryListController 연결 해제
				inventoryListController.SelectedWeaponChanged -= OnListSelectedWeaponChanged;			// inventoryListController 연결 해제
			}
			
			if(inventoryStorage != null) {
				inventoryStorage.InventoryChangedForSlot -= OnInventoryChangedForSlot;
				inventoryStorage.InventoryChangedForWeapon -= OnInventoryChangedForWeapon;
				inventoryStorage.InventoryChangedForActor -= OnInventoryChangedForActor;
				inventoryStorage.InventoryChangedForMaxSize -= OnInventoryChangedForInvenMaxSize;
			}
		}
		
		/// <summary>
		/// Tab switch path: it repeats the type setup and the delayed list build. It does not
		/// subscribe to events again or show the loading overlay.
		/// </summary>
		public void Init_Tap(EntityMetaData metaData)
		{
			StartCoroutine(SetCenterAfter1Frame(InitBasedOnType(metaData)));
		}
		
		/// <summary>
		/// Builds the list for the given type, selects a starting slot, and then restores the UI.
		/// Unity treats a yielded value that is not a YieldInstruction, such as 1f, as a wait of
		/// one frame, not one second. The list build and SlotPressed run only when both the list
		/// controller and the storage exist, but panels are re-enabled in every case.
		/// </summary>
		private IEnumerator SetCenterAfter1Frame(InventoryItemType type) {							// 코루틴 1프레임 기다림
			yield return 1f;
			
			if(inventoryListController != null && inventoryStorage != null) {							
				// Seeds tempSlotModel from the head of each list, guarded by the count checks so
				// an empty list is never indexed.
				if(inventoryStorage.Actors.Count != 0) {
					//마을곳곳에 팝업이 열려있는 상태에서 리스트가 모두 삭제될경우 nullpointExcetopn발생
					//그에 대한 안전장치
					tempSlotModel.ActorModel = inventoryStorage.Actors[0];
				}
				if(inventoryStorage.Weapons.Count != 0) {
					tempSlotModel.WeaponModel = inventoryStorage.Weapons[0];
				}
				
				if (type == InventoryItemType.WEAPON)
				{
					// For weapons, the virtual actor is copied from tempSlotModel as well, so the
					// preview keeps an actor beside the weapon.
					virtualSlotModel.ActorModel = tempSlotModel.ActorModel;
					// GetModelCount yields the list position passed to MakeList, or 0 when there
					// is no model; SlotPressed then calls MakeList again with the same position.
					int weaponIndex = (tempSlotModel.WeaponModel != null) ? inventoryStorage.GetModelCount(tempSlotModel.WeaponModel) : 0; 	// 무기 모델의 카운트 얻어옴
					inventoryListController.MakeList(InventoryItemType.WEAPON, weaponIndex);				// 무기 리스트를 만들어줌
					SlotPressed(InventoryItemType.WEAPON, tempSlotModel);									// 무기 타입과 임시 슬롯을 프레스해줌
				}
				else if (type == InventoryItemType.ACTOR)
				{
					int actorIndex = (tempSlotModel.ActorModel != null) ? inventoryStorage.GetModelCount(tempSlotModel.ActorModel) : 0;	// 캐릭터 모델의 카운트 얻어옴
					inventoryListController.MakeList(InventoryItemType.ACTOR, actorIndex);					// 캐릭터 리스트를 만들어줌
					SlotPressed(InventoryItemType.ACTOR, tempSlotModel);									// 캐릭터 타입과 임시 슬롯을 프레스해줌
				}
				// Reset after every list build, including when the list is left unchanged.
				ModelManager.Instance.InventoryStorage.InventorySelectWeaponKey = "noItem";					
			}
			foreach(UIPanel p in panels) {					// 이 판넬들을 돌며 활성화 시켜줌
				p.enabled = true;
			}																												
			GUIController.Instance.CloseEntityAllOverlayPanels();							// GUIController의 엔티 올 오버레이 패널을 닫아줌						
			
			if(inventoryListController != null) {
				// Enabled only after the list has been built and a slot pressed.
				inventoryListController.ShouldCheckSelected = true;
			}
		}
		
		/// <summary>
		/// Builds the level-up request: the user id, the equip type as its int value, the item key
		/// as a long, the current ruby count and the tutorial phase. Convert.ToInt64 throws
		/// FormatException when the key is not numeric text. Nothing is sent when the storage is
		/// missing.
		/// </summary>
		public void Train(InventoryStorage.EquipType equipType, string inventoryKey) { 		// 강화 하는 메소드
			Hashtable param = new Hashtable();
			{
				param.Add("UID", ModelManager.Instance.UserDataStorage.UID);
				param.Add("Type", (int)equipType);
				param.Add("ItemIdx", Convert.ToInt64(inventoryKey));
				param.Add("Ruby", OfflineManager.Instance.Ruby);
				param.Add("TutorialPhase", TutorialManager.Instance.Phase);
			}
			
			if (inventoryStorage != null)
			{	// 강화 가능
		        PopupUtil.ShowLoadingOverlayPopupTextKey("Inventory.Training");		// 강화중이라는 로딩 메세지를 띄움
	
				// Stored before the call, because the success callback finds the upgraded item
				// through this field.
				this.tracedTrainInventorykey = inventoryKey;
				int prevMoney = ModelManager.Instance.UserDataStorage.Money;
				// prevMoney and prevType are captured by the lambda and forwarded to
				// OnTrainSucceed.
				string prevType = ToApiString(equipType);
				ApiManager.Instance.CallApi(
					"ReqItemLevelUpProcessor", 
					param, 
					(Hashtable datas) =>
					{
						OnTrainSucceed(datas, prevMoney, prevType);
					}, 
					OnTrainFailed
					);				
				
			}
		}
		
		/// <summary>
		/// Closes overlays, including the loading overlay shown by Train, then branches on the
		/// list's current type rather than on the type that was sent. It reloads the item by the
		/// traced key, puts it in virtualSlotModel, redraws the preview, centres the list, and
		/// opens the upgrade result popup; that popup's Retrain action calls OnRetrainButton.
		/// </summary>
		private void OnTrainSucceed(Hashtable response, int prevMoney, string type)
		{
			GUIController.Instance.CloseEntityAllOverlayPanels();						// UI 전부 닫기
			if(inventoryStorage != null)
			{
				// 캐릭터 강화
				if (inventoryListController.InventoryTypeToUse == InventoryItemType.ACTOR)
				{	// 영웅일경우
					ActorModel actorModel = inventoryStorage.GetActorByKey(this.tracedTrainInventorykey);
					virtualSlotModel.ActorModel = actorModel;
					inventoryPopupView.SetPreview(virtualSlotModel, false);
					inventoryListController.SetCenterForList(virtualSlotModel.ActorModel);
					
					{	// 강화 팝업 띄우기
						var metaData = new GotchaPopupEntityMetaData()
						{
							Popup = GotchaPopupType.UPGRADE.ToString(),
							Slot = virtualSlotModel,
							SoundType = SoundType.LEVEL_UP_POPUP.ToString(),
							Retrain = OnRetrainButton,
						};
						GUIController.Instance.OpenEntityPopup(this.popupPath, metaData);
					
					}
					// Cleared after the result popup has been opened with this slot.
					actorModel.PrevActorModel = null;
					
					// On reaching max level, a quest objective name is built from the rank. For
					// example, Rank "A" gives "character_a_lv". It is parsed to
					// QuestObjectiveType, with Unknown as the fallback, and stored with the value
					// "1".
					if((ModelManager.Instance.QuestStorage != null) && (actorModel.isMaxLevel))
					{
						string objectiveName = "character_" + actorModel.Rank.ToLower() + "_lv";
						var questObjective = EnumParser.Parse<QuestObjectiveType>(objectiveName, QuestObjectiveType.Unknown);
						
						ModelManager.Instance.QuestStorage.StoreQuestObject(questObjective, "1");
					}
				}
				else
				{	// 무기일경우
					// Same flow as the actor branch, except the weapon is put in the slot and the
					// preview is drawn with the weapon flag true.
					WeaponModel weaponModel = inventoryStorage.GetWeaponByKey(this.tracedTrainInventorykey);
					virtualSlotModel.WeaponModel = weaponModel;
					
					inventoryPopupView.SetPreview(virtualSlotModel, true);
					inventoryListController.SetCenterForList(virtualSlotModel.WeaponModel);
					
					{	// 강화 팝업 띄우기
						var metaData = new GotchaPopupEntityMetaData()
						{
							Popup = GotchaPopupType.UPGRADE.ToString(),
							Weapon = virtualSlotModel.WeaponModel,
							SoundType = SoundType.LEVEL_UP_POPUP.ToString(),
							Retrain = OnRetrainButton,
						};
						GUIController.Instance.OpenEntityPopup(this.popupPath, metaData);	
					}
					weaponModel.PrevWeaponModel = null;

					if((ModelManager.Instance.QuestStorage != null) && (weaponModel.isMaxLevel))
					{
						// For example, weapon Rank "B" gives "weapon_b_lv".
						string objectiveName = "weapon_" + weaponModel.Rank.ToLower() + "_lv" ;
						var questObjective = EnumParser.Parse<QuestObjectiveType>(objectiveName, QuestObjectiveType.Unknown);
						
						ModelManager.Instance.QuestStorage.StoreQuestObject(questObjective, "1");
					}
					
				}
			}
		}
		
		/// <summary>
		/// A payment shortage is reported through the ruby handler; every other error code goes to
		/// the shared API error handler along with the request parameters.
		/// </summary>
		private void OnTrainFailed(int errorCode, string errorMsg, Hashtable param)
		{
			GUIController.Instance.CloseEntityAllOverlayPanels();
			if(errorCode == ApiManager.NOT_ENOUGH_PAYMENT)
			{	// 루비가 부족할경우
				ErrorHandleUtil.Call_NOT_ENOUGH_PAYMENT("ruby");		// 루비가 없을때 처리
			}
			else
			{
				ErrorHandleUtil.ApiErrorHandler(errorCode, errorMsg, param);	// 그 외 API 오류 처리
			}
		}
		
		private void OnInventoryChangedForSlot()
		{
		}
		
		/// <summary>
		/// Runs only while the list shows weapons. It re-sorts, rebuilds the list at the selected
		/// weapon's position, and recentres the list. When GetModelCount gives -1, the slot takes
		/// the weapon whose key SetCenterForList returned. In online mode, with weapons as the
		/// stored target type, that key is also written to OfflineManager.
		/// </summary>
		private void OnInventoryChangedForWeapon()
		{
			// 무기 타입이거나
			// 무기 타입으로 테이블로 사용중일때
			// 슬롯에 착용한 인벤토리 아이템이 제거됐을 때 
			if (inventoryListController.InventoryTypeToUse == InventoryItemType.ACTOR)
			{
				
			}
			else
			{
				listOverlayPanelController.SortList();
				int slotActorIndex = (virtualSlotModel.WeaponModel != null) ? inventoryStorage.GetModelCount(virtualSlotModel.WeaponModel) : 0;
				inventoryListController.MakeList(InventoryItemType.WEAPON, slotActorIndex);
				string key = inventoryListController.SetCenterForList(virtualSlotModel.WeaponModel, slotActorIndex);
				if(slotActorIndex == -1) {
					virtualSlotModel.WeaponModel = inventoryStorage.GetWeaponByKey(key);
				}
				
				inventoryPopupView.SetPreview(virtualSlotModel, true);
				
				if (OfflineManager.Instance.InventoryMetaData["target_type"] == InventoryItemType.WEAPON.ToString() &&
					OfflineManager.Instance.ConnectionState == OfflineManager.ConnectionStates.connectingOnline)
				{
					OfflineManager.Instance.SetInventoryMetaData(-1, key);
				}
				
			}
		}
		
		/// <summary>
		/// Mirror of the weapon handler for actors: it runs only while the list does not show
		/// weapons, and it reloads the actor by the returned key when the position is -1.
		/// </summary>
		private void OnInventoryChangedForActor()
		{
			// 캐릭터 타입이거나
			// 캐릭터 타입으로 테이블로 사용중일때
			// 슬롯에 착용한 인벤토리 아이템이 제거됐을 때 
			if (inventoryListController.InventoryTypeToUse == InventoryItemType.WEAPON)
			{
				
			}
			else
			{
				listOverlayPanelController.SortList();
				int slotActorIndex = (virtualSlotModel.ActorModel != null) ? inventoryStorage.GetModelCount(virtualSlotModel.ActorModel) : 0;
				inventoryListController.MakeList(InventoryItemType.ACTOR, slotActorIndex);
				string key = inventoryListController.SetCenterForList(virtualSlotModel.ActorModel, slotActorIndex);
				if(slotActorIndex == -1) {
					virtualSlotModel.ActorModel = inventoryStorage.GetActorByKey(key);
				}
				
				inventoryPopupView.SetPreview(virtualSlotModel, false);
				
				if (OfflineManager.Instance.InventoryMetaData["target_type"] == InventoryItemType.ACTOR.ToString() &&
					OfflineManager.Instance.ConnectionState == OfflineManager.ConnectionStates.connectingOnline)
				{
					OfflineManager.Instance.SetInventoryMetaData(-1, key);
				}
			}
		}
		
		private void OnInventoryChangedForInvenMaxSize() {
			SetMaxSize();
		}
		
		/// <summary>
		/// Shows capacity against current count for the list's type. For example, MaxWeapon 40 with
		/// 12 weapons calls SetCountMax(40, 12). It does nothing when the storage is null.
		/// </summary>
		private void SetMaxSize() {
			switch(inventoryListController.InventoryTypeToUse) {
				case InventoryItemType.ACTOR:
					if(inventoryStorage != null) {
						inventoryPopupView.SetCountMax(inventoryStorage.MaxActor, inventoryStorage.Actors.Count);
					}
					break;
				case InventoryItemType.WEAPON :
					if(inventoryStorage != null) {
						inventoryPopupView.SetCountMax(inventoryStorage.MaxWeapon, inventoryStorage.Weapons.Count);
					}
					break;
			}
		}
		/// <summary>
		/// Maps Actor to "character" and Weapon to "weapon"; any other value gives null. Train
		/// passes the result on to OnTrainSucceed as prevType.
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
		/// 강화 팝업 창 메소드
		/// </summary>
		private void OpenTrainPopup(string inventoryKey)

		{
			// Called with the key of the previewed or traced item, it branches on the list's type.
			// An item at max level only gets an alert. Otherwise the price is read from the first
			// TrainingPriceInfo entry: PriceType 0 means ruby, 1 means crystal, and any other
			// value stays ruby. For example, Price "300" with PriceType "1" shows 300 crystal.
			// Confirming calls Train with the same key, and cancelling does nothing. An unknown
			// key opens no popup.
			if (inventoryStorage != null)
			{
				if (inventoryListController.InventoryTypeToUse == InventoryItemType.ACTOR)
				{

					ActorModel targetActor = inventoryStorage.GetActorByKey(inventoryKey);

					if(targetActor != null)
					{
                        if (targetActor.isMaxLevel)
                        {
                            PopupUtil.ShowAlertPopupTextKey("Inventory.NotAbleTrainMaxLevel", () => { });   // 최고레벨 이라 경고창
                            return;
                        }

                        string priceType = "ruby";                                                                       // 기본 강화소요 재료 루비
						// Both entries must be present and hold integer text; int.Parse throws on
						// anything else.
						int priceVal = int.Parse((inventoryStorage.GetActorByKey(inventoryKey).TrainingPriceInfo[0] as Hashtable)["Price"].ToString());		// 강화소요 가격
						int priceTypeNum = int.Parse((inventoryStorage.GetActorByKey(inventoryKey).TrainingPriceInfo[0] as Hashtable)["PriceType"].ToString());	// 강화소요 재료	
						// The display name comes from the text key "Hero.<Id>.Name".
						string heroName = TextManager.Instance["Hero." + inventoryStorage.GetActorByKey(inventoryKey).Id + ".Name"];				// 영웅 이름
						if(priceTypeNum ==0)
						{
							priceType = "ruby";																															// 강화소요 재료 루비
						} else if (priceTypeNum ==1) 
						{
							priceType = "crystal";																														// 강화소요 재료 크리스탈
						}

						GUIController.Instance.OpenEntityPopup(this.trainPopupPath, new TrainPopupEntityMetaData()
                            {
                                PriceType = priceType,
                                PriceValue = priceVal,
                                Name = heroName,
                                OkayAction = () =>
                                {
                                    Train(InventoryStorage.EquipType.Actor, inventoryKey);
                                },
                                CancelAction = () =>
                                {
                                },
                                SoundType = SoundType.NORMAL_POPUP.ToString(),
                            }
						);
					}
				}
				else if (inventoryListController.InventoryTypeToUse == InventoryItemType.WEAPON)
				{
					
					WeaponModel targetWeapon = inventoryStorage.GetWeaponByKey(inventoryKey);
					if (targetWeapon != null)
					{
                        if (targetWeapon.isMaxLevel)
                        {
                            PopupUtil.ShowAlertPopupTextKey("Inventory.NotAbleTrainMaxLevel", () => { });   // 최고레벨 이라 경고창
                            return;
                        }

                        string priceType = "ruby";																													// 기본 강화소요 재료 루비
						int priceVal = int.Parse((inventoryStorage.GetWeaponByKey(inventoryKey).TrainingPriceInfo[0] as Hashtable)["Price"].ToString());		// 강화소요 가격
						int priceTypeNum = int.Parse((inventoryStorage.GetWeaponByKey(inventoryKey).TrainingPriceInfo[0] as Hashtable)["PriceType"].ToString());	// 강화소요 재료
						// The variable is named heroName, but here it holds the weapon's name,
						// looked up by "Weapon.<Id>.Name".
						string heroName = TextManager.Instance["Weapon." + inventoryStorage.GetWeaponByKey(inventoryKey).Id + ".Name"];					// 무기 이름
						if(priceTypeNum == 0)			
						{
							priceType = "ruby";																															// 강화소요 재료 루비
						} else if (priceTypeNum == 1) 
						{
							priceType = "crystal";																														// 강화소요 재료 크리스탈
						}
						
						GUIController.Instance.OpenEntityPopup(this.trainPopupPath, new TrainPopupEntityMetaData()
                            {
                                PriceType = priceType,
                                PriceValue = priceVal,
                                Name = heroName,
                                OkayAction = () =>
                                {
                                    Train(InventoryStorage.EquipType.Weapon, inventoryKey);
                                },
                                CancelAction = () =>
                                {
                                },
                                SoundType = SoundType.NORMAL_POPUP.ToString(),
                            }
						);	// 강화 시도시 팝업창 를 엽니다
					}
				}
			}

		}
		
		/// <summary>
		/// Validates the previewed item and stores it in inventoryStorage.selectState.
		/// selectTargetNum 1 picks the first target and 2 picks the second; selectTargetState 0 and
		/// any other state each have their own rules. Any rejection shows an alert and returns
		/// before anything is stored. The popup closes (tooltips excepted) only on success, or when
		/// neither number matches.
		/// </summary>
		public void OnSelectButtonPressed()
		{
			if(virtualSlotModel != null) {
		
			if(invenType == InventoryItemType.ACTOR) {
				// First target, state 0: an item with ReinforceVal of 5 or more is rejected.
				if(inventoryStorage.selectState.selectTargetNum ==1) {
					if(inventoryStorage.selectState.selectTargetState == 0) {
						
						if(virtualSlotModel.ActorModel.ReinforceVal >= 5) {
							string title = TextManager.Instance["ReinforceCompose.pop_selectTarget"];
							string message = TextManager.Instance["ReinforceCompose.selectLimit_Maxreinforce"];
							PopupUtil.ShowAlertPopup(title, message);
							return;
						} 
					} else {
						// First target, other state: the item must not be equipped in any slot
						// (compared by reference), must not be rank S, must be at max level, and
						// must have ReinforceVal of at least 5.
						for(int i = 0; i < inventoryStorage.SlotList.Count;i++) {
							if(virtualSlotModel.ActorModel == inventoryStorage.SlotList[i].ActorModel) {
								string title = TextManager.Instance["ReinforceCompose.pop_selectTarget"];
								string message = TextManager.Instance["ReinforceCompose.selectLimit_slot"];
								PopupUtil.ShowAlertPopup(title, message);
								return;
							}
						}
						
						if(virtualSlotModel.ActorModel.Rank.Equals("S")) {
							string title = TextManager.Instance["ReinforceCompose.pop_selectTarget"];
							string message = TextManager.Instance["ReinforceCompose.selectLimit_NotS"];
							PopupUtil.ShowAlertPopup(title, message);
							return;
						}
						if(!virtualSlotModel.ActorModel.MaxLevel) {
							string title = TextManager.Instance["ReinforceCompose.pop_selectTarget"];
							string message = TextManager.Instance["ReinforceCompose.selectLimit_NotLvMax"];
							PopupUtil.ShowAlertPopup(title, message);
							return;
						}
						if(virtualSlotModel.ActorModel.ReinforceVal < 5) {
							string title = TextManager.Instance["ReinforceCompose.pop_selectTarget"];
							string message = TextManager.Instance["ReinforceCompose.selectLimit_NoteReinforceMax"];
							PopupUtil.ShowAlertPopup(title, message);
							return;
						}
					}
					// Any earlier second target is cleared, because its checks were made against
					// the previous first target.
					if(inventoryStorage.selectState.selectTarget2_Id !=null) {
						
						inventoryStorage.Set_selectStateTargetId(2, null);
					}
					
					inventoryStorage.Set_selectStateType(InventoryStorage.EquipType.Actor);
					inventoryStorage.Set_selectStateTargetId(1, virtualSlotModel.ActorModel.InventoryKey);
					

				} else if (inventoryStorage.selectState.selectTargetNum == 2) {
					for(int i = 0; i < inventoryStorage.SlotList.Count;i++) {
						if(virtualSlotModel.ActorModel == inventoryStorage.SlotList[i].ActorModel) {
							string title = TextManager.Instance["ReinforceCompose.pop_selectTarget"];
							string message = TextManager.Instance["ReinforceCompose.selectLimit_slot"];
							PopupUtil.ShowAlertPopup(title, message);
							return;
						}
					}
					if(virtualSlotModel.ActorModel.InventoryKey.Equals(inventoryStorage.selectState.selectTarget1_Id)) {
						string title = TextManager.Instance["ReinforceCompose.pop_selectTarget"];
						string message = TextManager.Instance["ReinforceCompose.selectLimit_selected"];
						PopupUtil.ShowAlertPopup(title, message);
						return;
					}
					// State 0 requires the material's rank to be equal to or above the target's. S
					// accepts only S, A accepts S or A, B accepts S, A or B, and C accepts any
					// rank; a target of any other rank accepts nothing. For example, target "B"
					// with material "C" is rejected.
					if(inventoryStorage.selectState.selectTargetState == 0) {
						string targetRank = inventoryStorage.GetActorByKey(inventoryStorage.selectState.selectTarget1_Id).Rank;
						string materialRank = virtualSlotModel.ActorModel.Rank;
						bool rankAllowed = false;
						if(targetRank.Equals("S")) {
							if(materialRank.Equals("S")) {
								rankAllowed = true;
							}
						} else if (targetRank.Equals("A")) {
							if(materialRank.Equals("S") || materialRank.Equals("A")) {
								rankAllowed = true;
							}
						} else if (targetRank.Equals("B")) {
							if(materialRank.Equals("S") || materialRank.Equals("A") || materialRank.Equals("B")) {
								rankAllowed = true;
							}
						} else if (targetRank.Equals("C")) {
							rankAllowed = true;
						}
						if(!rankAllowed) {
							string title = TextManager.Instance["ReinforceCompose.pop_selectTarget"];
							string message = TextManager.Instance["ReinforceCompose.selectLimit_NotR"];
							PopupUtil.ShowAlertPopup(title, message);
							return;
						}
						
					} else {
						// Other state: the material must be at max level, have ReinforceVal of at
						// least 5, and have exactly the first target's rank.
						if(!virtualSlotModel.ActorModel.MaxLevel) {
							string title = TextManager.Instance["ReinforceCompose.pop_selectTarget"];
							string message = TextManager.Instance["ReinforceCompose.selectLimit_NotLvMax"];
							PopupUtil.ShowAlertPopup(title, message);
							return;
						}
						if(virtualSlotModel.ActorModel.ReinforceVal < 5) {
							string title = TextManager.Instance["ReinforceCompose.pop_selectTarget"];
							string message = TextManager.Instance["ReinforceCompose.selectLimit_NoteReinforceMax"];
							PopupUtil.ShowAlertPopup(title, message);
							return;
						}
						if(!virtualSlotModel.ActorModel.Rank.Equals(inventoryStorage.GetActorByKey(inventoryStorage.selectState.selectTarget1_Id).Rank)) {
							string title = TextManager.Instance["ReinforceCompose.pop_selectTarget"];
							string message = TextManager.Instance["ReinforceCompose.selectLimit_NotSame"];
							PopupUtil.ShowAlertPopup(title, message);
							return;
						}
					}
					inventoryStorage.Set_selectStateType(InventoryStorage.EquipType.Actor);
					inventoryStorage.Set_selectStateTargetId(2, virtualSlotModel.ActorModel.InventoryKey);
				}
				
				
			} else if (invenType == InventoryItemType.WEAPON) {
				// The weapon branch applies the same rules as the actor branch, using WeaponModel
				// and the weapon slots.
				if(inventoryStorage.selectState.selectTargetNum ==1) {
					if(inventoryStorage.selectState.selectTargetState == 0) {
						if(virtualSlotModel.WeaponModel.ReinforceVal >= 5) {
							string title = TextManager.Instance["ReinforceCompose.pop_selectTarget"];
							string message = TextManager.Instance["ReinforceCompose.selectLimit_Maxreinforce"];
							PopupUtil.ShowAlertPopup(title, message);
							return;
						} 
					} else {
						
						for(int i = 0; i < inventoryStorage.SlotList.Count;i++) {
							if(virtualSlotModel.WeaponModel == inventoryStorage.SlotList[i].WeaponModel) {
								string title = TextManager.Instance["ReinforceCompose.pop_selectTarget"];
								string message = TextManager.Instance["ReinforceCompose.selectLimit_slot"];
								PopupUtil.ShowAlertPopup(title, message);
								return;
							}
						}
						
						if(virtualSlotModel.WeaponModel.Rank.Equals("S")) {
							string title = TextManager.Instance["ReinforceCompose.pop_selectTarget"];
							string message = TextManager.Instance["ReinforceCompose.selectLimit_NotS"];
							PopupUtil.ShowAlertPopup(title, message);
							return;
						}
						if(!virtualSlotModel.WeaponModel.MaxLevel) {
							string title = TextManager.Instance["ReinforceCompose.pop_selectTarget"];
							string message = TextManager.Instance["ReinforceCompose.selectLimit_NotLvMax"];
							PopupUtil.ShowAlertPopup(title, message);
							return;
						}
						if(virtualSlotModel.WeaponModel.ReinforceVal < 5) {
							string title = TextManager.Instance["ReinforceCompose.pop_selectTarget"];
							string message = TextManager.Instance["ReinforceCompose.selectLimit_NoteReinforceMax"];
							PopupUtil.ShowAlertPopup(title, message);
							return;
						}
						
					
					}
					
					if(inventoryStorage.selectState.selectTarget2_Id !=null) {
						inventoryStorage.Set_selectStateTargetId(2, null);
					}
					
				
					inventoryStorage.Set_selectStateType(InventoryStorage.EquipType.Weapon);
					inventoryStorage.Set_selectStateTargetId(1, virtualSlotModel.WeaponModel.InventoryKey);
				} else if (inventoryStorage.selectState.selectTargetNum == 2) {
					for(int i = 0; i < inventoryStorage.SlotList.Count;i++) {
						if(virtualSlotModel.WeaponModel == inventoryStorage.SlotList[i].WeaponModel) {
							string title = TextManager.Instance["ReinforceCompose.pop_selectTarget"];
							string message = TextManager.Instance["ReinforceCompose.selectLimit_slot"];
							PopupUtil.ShowAlertPopup(title, message);
							return;
						}
					}
					
					if(virtualSlotModel.WeaponModel.InventoryKey.Equals(inventoryStorage.selectState.selectTarget1_Id)) {
						string title = TextManager.Instance["ReinforceCompose.pop_selectTarget"];
						string message = TextManager.Instance["ReinforceCompose.selectLimit_selected"];
						PopupUtil.ShowAlertPopup(title, message);
						return;
					}
					
					// Same rank table as the actor case. For example, target "A" with material "S"
					// is allowed.
					if(inventoryStorage.selectState.selectTargetState == 0) {
						string targetRank = inventoryStorage.GetWeaponByKey(inventoryStorage.selectState.selectTarget1_Id).Rank;
						string materialRank = virtualSlotModel.WeaponModel.Rank;
						bool rankAllowed = false;
						if(targetRank.Equals("S")) {
							if(materialRank.Equals("S")) {
								rankAllowed = true;
							}
						} else if (targetRank.Equals("A")) {
							if(materialRank.Equals("S") || materialRank.Equals("A")) {
								rankAllowed = true;
							}
						} else if (targetRank.Equals("B")) {
							if(materialRank.Equals("S") || materialRank.Equals("A") || materialRank.Equals("B")) {
								rankAllowed = true;
							}
						} else if (targetRank.Equals("C")) {
							rankAllowed = true;
						}
						if(!rankAllowed) {
							string title = TextManager.Instance["ReinforceCompose.pop_selectTarget"];
							string message = TextManager.Instance["ReinforceCompose.selectLimit_NotR"];
							PopupUtil.ShowAlertPopup(title, message);
							return;
						}
						
					} else {
						if(!virtualSlotModel.WeaponModel.MaxLevel) {
							string title = TextManager.Instance["ReinforceCompose.pop_selectTarget"];
							string message = TextManager.Instance["ReinforceCompose.selectLimit_NotLvMax"];
							PopupUtil.ShowAlertPopup(title, message);
							return;
						}
						if(virtualSlotModel.WeaponModel.ReinforceVal < 5) {
							string title = TextManager.Instance["ReinforceCompose.pop_selectTarget"];
							string message = TextManager.Instance["ReinforceCompose.selectLimit_NoteReinforceMax"];
							PopupUtil.ShowAlertPopup(title, message);
							return;
						}
						if(!virtualSlotModel.WeaponModel.Rank.Equals(inventoryStorage.GetWeaponByKey(inventoryStorage.selectState.selectTarget1_Id).Rank)) {
							string title = TextManager.Instance["ReinforceCompose.pop_selectTarget"];
							string message = TextManager.Instance["ReinforceCompose.selectLimit_NotSame"];
							PopupUtil.ShowAlertPopup(title, message);
							return;
						}
						
					}
					inventoryStorage.Set_selectStateType(InventoryStorage.EquipType.Weapon);
					inventoryStorage.Set_selectStateTargetId(2, virtualSlotModel.WeaponModel.InventoryKey);
				}
			}
			GUIController.Instance.CloseEntityPopupExceptTooltip();
		}
	}
	
		/// <summary>
		/// Opens the info popup for the previewed item of the list's type. The actor branch does
		/// not check for null, while the weapon branch opens only when a weapon is set. sender is
		/// not used.
		/// </summary>
		public void OnCharacterPressed(GameObject sender) {		// 인보 팝업창에서 이미지를 눌렀을 때
			if (inventoryListController.InventoryTypeToUse == InventoryItemType.ACTOR)	
			{	// virtualSlotModel.ActorModel에 대한 정보를 담은 정보 팝업창을 엽니다
				var metaData = new GotchaPopupEntityMetaData()
				{
					Popup = GotchaPopupType.INFO.ToString(),
					Slot = virtualSlotModel,
					SoundType = SoundType.NORMAL_POPUP.ToString(),
				};
				GUIController.Instance.OpenEntityPopup(this.popupPath, metaData);
										
			}
			else if (inventoryListController.InventoryTypeToUse == InventoryItemType.WEAPON &&
				virtualSlotModel.WeaponModel != null)
			{	// virtualSlotModel.WeaponModel에 대한 정보를 담은 정보 팝업창을 엽니다
				var metaData = new GotchaPopupEntityMetaData()
				{
					Popup = GotchaPopupType.INFO.ToString(),
					Weapon = virtualSlotModel.WeaponModel,
					SoundType = SoundType.NORMAL_POPUP.ToString(),
				};
				GUIController.Instance.OpenEntityPopup(this.popupPath, metaData);
			}
		}
		
		/// <summary>
		/// Rebuilds the list for the given type at the slot model's position, focuses the view,
		/// updates the count and switches the overlay dropdown. It then resets virtualSlotModel:
		/// the actor comes from the slot, or from the first actor when the slot has none. A weapon
		/// is filled only for the WEAPON type, so ACTOR mode previews with a null weapon.
		/// TeleportSetCenterForList moves the list to each chosen model.
		/// </summary>
		private void SlotPressed(InventoryItemType type, SlotModel targetSlotModel)
		{
			if (type == InventoryItemType.ACTOR)
			{
				curInventoryType = InventoryStorage.EquipType.Actor;
				int slotActorIndex = (targetSlotModel.ActorModel != null) ? inventoryStorage.GetModelCount(targetSlotModel.ActorModel) : 0;
				inventoryListController.MakeList(InventoryItemType.ACTOR, slotActorIndex);
			}
			else if (type == InventoryItemType.WEAPON)
			{
				curInventoryType = InventoryStorage.EquipType.Weapon;
				int slotWeaponIndex = (targetSlotModel.WeaponModel != null) ? inventoryStorage.GetModelCount(targetSlotModel.WeaponModel) : 0;
				inventoryListController.MakeList(InventoryItemType.WEAPON, slotWeaponIndex);
			}

			inventoryPopupView.SetFocusedSlot(curInventoryType);
			SetMaxSize();

			if(listOverlayPanelController != null) {
				listOverlayPanelController.SwitchDropdownList(curInventoryType);
			}
			
			if (inventoryStorage != null)
			{
				virtualSlotModel.ActorModel = null;
				virtualSlotModel.WeaponModel = null;
				
				if (targetSlotModel.ActorModel == null)
				{
					if(inventoryStorage.Actors.Count !=0) {
						inventoryListController.TeleportSetCenterForList(inventoryStorage.Actors[0]);
						virtualSlotModel.ActorModel = inventoryStorage.Actors[0];
					}
				}
				else
				{
					inventoryListController.TeleportSetCenterForList(targetSlotModel.ActorModel);
					virtualSlotModel.ActorModel = targetSlotModel.ActorModel;
				}
				
				if (type == InventoryItemType.WEAPON)
				{
					if (targetSlotModel.WeaponModel == null)
					{
						if(inventoryStorage.Weapons.Count !=0) {
							inventoryListController.TeleportSetCenterForList(inventoryStorage.Weapons[0]);
							virtualSlotModel.WeaponModel = inventoryStorage.Weapons[0];
						}
		
					}
					else
					{
						inventoryListController.TeleportSetCenterForList(targetSlotModel.WeaponModel);
						virtualSlotModel.WeaponModel = targetSlotModel.WeaponModel;
					}
				}
				
				inventoryPopupView.SetPreview(virtualSlotModel, type == InventoryItemType.WEAPON);
			}
		}
		
		/// <summary>
		/// Inventory List(Scroll) 에서 무기가 바뀌었을 때
		/// </summary>
		public void OnListSelectedWeaponChanged(WeaponModel weaponModelToUse)
		{
			// The preview is redrawn only when the reference actually changes, so a repeated event
			// for the same weapon costs nothing.
			if (this.virtualSlotModel.WeaponModel != weaponModelToUse)
			{
				this.virtualSlotModel.WeaponModel = weaponModelToUse;
			
				// SetPreview
				this.inventoryPopupView.SetPreview(this.virtualSlotModel, true);
			}
		}
		
		/// <summary>
		/// Inventory List(Scroll) 에서 영웅이 바뀌었을 때
		/// </summary>
		public void OnListSelectedActorChanged(ActorModel actorModelToUse)
		{
			// Same change check for actors; the preview is drawn with the weapon flag false.
			if (this.virtualSlotModel.ActorModel != actorModelToUse)
			{
				this.virtualSlotModel.ActorModel = actorModelToUse;
			
				// SetPreview
				this.inventoryPopupView.SetPreview(this.virtualSlotModel, false);
			}
		}
		
		public void OnTrainButtonPressed()
		{
            // Opens the confirm popup for whichever model matches the list's type; nothing opens
            // when that model is null.
            if (inventoryListController.InventoryTypeToUse == InventoryItemType.ACTOR) {						// 강화 버튼을 무기나 강모 중 눌렸는가 판단 강모일때
                if (virtualSlotModel.ActorModel != null) {
					OpenTrainPopup(virtualSlotModel.ActorModel.InventoryKey);		// 강화하는 모델을 열었다 강화 팝업을
                }
            } else if (inventoryListController.InventoryTypeToUse == InventoryItemType.WEAPON) {						// 강화 버튼을 무기나 강모 중 눌렸는가 판단 무기일때
                if (virtualSlotModel.WeaponModel != null) {
					OpenTrainPopup(virtualSlotModel.WeaponModel.InventoryKey);		// 강화하는 모델을 열었다 강화 팝업을
                }
            }
		}
		
		public void OnRetrainButton()
		{
			// Passed as the Retrain action of the upgrade result popup; it reopens the confirm
			// popup for the item that was just upgraded.
			if (inventoryStorage != null)
			{				
                OpenTrainPopup(this.tracedTrainInventorykey);
			}
		}
		
		public void OnTapButton_Character()
		{
			// Init_Tap parses this metadata the same way Init does.
			var inventoryMetaData = new InventoryEntityMetaData()
			{
				InventoryType = InventoryItemType.ACTOR.ToString(),
			};
			Init_Tap(inventoryMetaData);
		}	
		
		public void OnTapButton_Wepon()
		{
			var inventoryMetaData = new InventoryEntityMetaData()
			{
				InventoryType = InventoryItemType.WEAPON.ToString(),
			};
			Init_Tap(inventoryMetaData);
		}
	}
}
