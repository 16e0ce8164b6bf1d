/*
 * Drives the pre-game ready popup: it picks which friend joins the run, shows the matching party
 * bonus, sells single-use items and stat upgrades, and starts either a normal or a hell-mode game.
 * Init connects it to the child inventory list and to the shared friend and setting storages, and
 * most methods read or write the selected-friend id held there; OnDestroy removes the same
 * handlers. The start buttons may first ask the server to clear a friend's cooldown, then run a
 * coroutine that recenters the list and calls the game-start API. Purchases and upgrades use
 * offline API calls that toggle the view's screen before the request and toggle it back on success
 * or failure, and a short delay blocks repeated buy presses. Tutorial phases are chosen one frame
 * after Init and advance when the player changes friends or starts a game.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Telreto.FxR.Api;
using Telreto.HttpUtil;

namespace Telreto.FxR.GUI
{
	/// <summary>
	/// Extends PopupController, whose Init supplies the view field and whose isDestroyed flag is
	/// checked when the game-start call returns.
	/// </summary>
	public class ReadyPopupController : PopupController
	{
		private InventoryListController inventoryListController;
		private ReadyPopupView readyPopupView;
	
		/// <summary>
		/// Best stage needed to open hell mode. The code tests BestStage &gt; hellModeOpenCondition
		/// - 1, so with the default of 5 a best stage of 5 or more qualifies.
		/// </summary>
		[SerializeField]
		private int hellModeOpenCondition = 5;
	
        /// <summary>
        /// Holds the friend the list reported last. OnListSelectedFriendChanged ignores a report
        /// equal to it, so the same friend is not applied twice in a row.
        /// </summary>
        [SerializeField]
        private FriendModel virtualFriendModel;
        [SerializeField]
        private List<TutorialManager.TutorialInfo> readyTooltips;
        [SerializeField]
        private List<TutorialManager.TutorialInfo> HellModeTooltips;
        /// <summary>
        /// Stays false until the first friend change has been handled. Only changes after that one
        /// resume the tutorial tooltips.
        /// </summary>
        private bool useForTutorialBlockFriend;
	
		/// <summary>
		/// Position of the selected friend in FriendsStorage. It is passed to MakeList whenever the
		/// list is rebuilt.
		/// </summary>
		private int selectedFriendIndex;
		/// <summary>
		/// Party key found by CheckPartyInfo, or an empty string when no party qualifies. It is
		/// sent as PartyID to the guidebook.
		/// </summary>
		private string SelectPartyType;

        private ShopItemMatch shopItemMatch = new ShopItemMatch();
        /// <summary>
        /// Keeps the last shop item chosen, together with the key string used both for ItemProducts
        /// and for the purchase request. Setting ItemType updates both at once.
        /// </summary>
        private class ShopItemMatch
        {
            private string selectedItem;
            private ReadyPopupView.ShopItemType itemType;

            public string SelectedItem
            {
                get
                {
                    return selectedItem;
                }
            }

            public ReadyPopupView.ShopItemType ItemType
            {
                get
                {
                    return itemType;
                }

                set
                {
                    itemType = value;
                    // Values outside the five listed cases leave selectedItem at its previous key.
                    // The key stays null until the first assignment.
                    switch (value)
                    {
                        case ReadyPopupView.ShopItemType.BERSERK:
                            selectedItem = "berserk";
                            break;
                        case ReadyPopupView.ShopItemType.REVIVAL:
                            selectedItem = "revival";
                            break;
                        case ReadyPopupView.ShopItemType.SHIELD:
                            selectedItem = "shield";
                            break;
                        case ReadyPopupView.ShopItemType.RUBYPLUS:
                            selectedItem = "rubyplus";
                            break;
                        case ReadyPopupView.ShopItemType.MAGNET:
                            selectedItem = "magnet";
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Decides what the buy button does: Shop buys the item held in shopItemMatch, and Upgrade
        /// raises the level of SelectItemType.
        /// </summary>
        public enum itemBuyMode
        {
            Shop,
            Upgrade
        }
        private itemBuyMode currentItemMode;
        private ReadyPopupView.UpgradeItemType SelectItemType;

        /// <summary>
        /// Set while a buy press is being debounced. SetBuyButtonDelay clears it 0.8 seconds later.
        /// </summary>
        private bool BuyButtonDelay;

		private void Start()
		{

		}

		public override void Init(EntityMetaData metadata)
		{
			base.Init(metadata);
            // Reset for a fresh open. OnUpgradeTimeItemPressed further down switches the mode to
            // Upgrade, so the popup opens showing the Time upgrade.
            currentItemMode = itemBuyMode.Shop;
            BuyButtonDelay = false;

            // Most methods below call into readyPopupView, so the view must be a ReadyPopupView.
            readyPopupView = view as ReadyPopupView;
			inventoryListController = GetComponentInChildren<InventoryListController>();

			if (inventoryListController != null)
			{
				inventoryListController.SelectedFriendChanged += OnListSelectedFriendChanged;
			}

			// Friend setup runs only when both storages exist. Otherwise selectedFriendIndex stays
			// 0 and no storage events are hooked.
			if (ModelManager.Instance.SettingStorage != null && ModelManager.Instance.FriendsStorage != null)
			{
				FriendsStorage friendStorage = ModelManager.Instance.FriendsStorage;
				SettingStorage settingStorage = ModelManager.Instance.SettingStorage;
		
				// The sorter is taken from the children without a null check, so the prefab must
				// contain one.
				FriendListSorter sorter = GetComponentInChildren<FriendListSorter>();
				sorter.SortList();

				// Points SelectedFriend at a usable friend before its index is read a few lines
				// below.
				SetLatestFriend();

				settingStorage.OnSelectedFriendChanged += OnFriendsChanged;
				selectedFriendIndex = friendStorage.GetIndexByFriendId(settingStorage.SelectedFriend);
		
				// A storage change and a re-sort both rebuild the list around the stored index.
				friendStorage.FriendsStorageChanged += RemakeFriendList;
				friendStorage.FriendsSort += RemakeFriendList;
			}

            // The party bonus is worked out from the current inventory slots before the first item
            // panel is drawn.
            CheckPartyInfo();
            OnUpgradeTimeItemPressed();

			// Both coroutines wait one frame before they act.
			StartCoroutine(SetCenterAfter1Frame());
            StartCoroutine(OpenTutorial());

            readyPopupView.SetUpgradeLevel();
            // Passes the threshold in the same minus-one form that OpenTutorial uses, so the
            // default of 5 passes 4.
            readyPopupView.HellModeButtonChecker(hellModeOpenCondition - 1);

		}

		/// <summary>
		/// Removes exactly the handlers that Init added. The storage handlers are removed only if
		/// both storages still exist.
		/// </summary>
		protected override void OnDestroy()
		{
			base.OnDestroy();

			if (inventoryListController != null)
			{
				inventoryListController.SelectedFriendChanged -= OnListSelectedFriendChanged;
			}

			if (ModelManager.Instance.SettingStorage != null && ModelManager.Instance.FriendsStorage != null)
			{
				ModelManager.Instance.SettingStorage.OnSelectedFriendChanged -= OnFriendsChanged;
				ModelManager.Instance.FriendsStorage.FriendsStorageChanged -= RemakeFriendList;
				ModelManager.Instance.FriendsStorage.FriendsSort -= RemakeFriendList;
			}
		}

		public override void OnCancelPressed()
		{
			base.OnCancelPressed();
		}
	
		/// <summary>
		/// Finds a party whose members appear in the inventory slots and shows its bonus.
		/// PartyCheck returns a list of flags for each party key, and the true flags are counted.
		/// Three trues with a bonus ActiveCount of 4 or 3 replace SubPartyList with that key. Two
		/// trues with ActiveCount 3 append the key, but only if no three-match has been found yet.
		/// The last key assigned is the one displayed. Example: A has two trues and ActiveCount 3,
		/// then B has three trues and ActiveCount 4. A is appended, then B clears the list, giving
		/// SetPartyInfo(B, 4).
		/// </summary>
		public void CheckPartyInfo()
		{
			// Loads the party table before its bonus dictionary is read.
			ModelManager.Instance.PartyStorage.GetPartyList();

			List<SlotModel> headInfo = ModelManager.Instance.InventoryStorage.SlotList;
			Dictionary<string, PartyStorage.PartyModel> bonusInfo = ModelManager.Instance.PartyStorage.PartyBonusDictionary;
 
			Dictionary<string, List<bool>> partyInfo = ModelManager.Instance.PartyStorage.PartyCheck(headInfo);
			
			int count = 0;
			int activeCount = 0;
			// This flag is never reset inside the loop, so after any three-match all later
			// two-match parties are skipped.
			bool set = false;
			string insert = null;
			
			foreach (var pair in partyInfo)
			{

        	    foreach(bool check in pair.Value)
        	    {
					if(check)
					{
					    count++;
					}
				}

				// A three-match whose ActiveCount is neither 4 nor 3 changes nothing.
				if(count == 3)
				{
					foreach (var bonusPair in bonusInfo)
					{
				
						if(pair.Key == bonusPair.Key && bonusPair.Value.ActiveCount == 4)
						{
							insert = pair.Key;
							readyPopupView.SubPartyList.Clear();
							readyPopupView.SubPartyList.Add(insert);
							activeCount = 4;
							set = true;
							break;
						}
						else if(pair.Key == bonusPair.Key && bonusPair.Value.ActiveCount == 3)
						{
							insert = pair.Key;

							readyPopupView.SubPartyList.Clear();
							readyPopupView.SubPartyList.Add(insert);
							
							activeCount = 3;
							set = true;
							break;
						}
						
					}
				}
				
				// Appends instead of clearing, so several two-match keys can collect in
				// SubPartyList while the label shows only the last one.
				if (count == 2 && !set)
				{
					foreach (var bonusPair in bonusInfo)
					{
				
						if (pair.Key == bonusPair.Key && bonusPair.Value.ActiveCount == 3)
						{
							insert = pair.Key;
							readyPopupView.SubPartyList.Add(insert);
							activeCount = 3;
							break;
						}
						
					}
				}
				// Reset for each party so flags from one key do not add to the next.
				count = 0;

			}

			// insert is null only when no party matched. In that case activeCount carries no
			// meaning and the guide book is shown instead.
			if (insert != null)
			{
				SelectPartyType = insert;
				readyPopupView.SetPartyInfo(insert, activeCount);
			}
			else
			{
				SelectPartyType = string.Empty;
				readyPopupView.SetGuideBook();
			}
				
			
			
		}

		/// <summary>
		/// In Unity, yielding a value that is not a yield instruction waits one frame. After that
		/// wait the list is rebuilt once with ReLoadNpc set to true. Rebuilds triggered later by
		/// storage events run with it false.
		/// </summary>
		private IEnumerator SetCenterAfter1Frame()
		{
			yield return 1f;

			if (inventoryListController != null)
			{
				ModelManager.Instance.FriendsStorage.ReLoadNpc = true;
				RemakeFriendList();
				ModelManager.Instance.FriendsStorage.ReLoadNpc = false;
			}

			if (inventoryListController != null)
			{
				// Set only after the first rebuild has run.
				inventoryListController.ShouldCheckSelected = true;
			}
		}
	
		/// <summary>
		/// Rebuilds the party list around selectedFriendIndex, then snaps it to the friend whose id
		/// is stored in SettingStorage. SettingStorage is read without a check, so it must exist
		/// when this runs.
		/// </summary>
		private void RemakeFriendList()
		{
			inventoryListController.MakeList(InventoryItemType.PARTY, selectedFriendIndex);
			if(ModelManager.Instance.FriendsStorage != null && ModelManager.Instance.SettingStorage.SelectedFriend != null) {
				inventoryListController.TeleportSetCenterForList(ModelManager.Instance.FriendsStorage[ModelManager.Instance.SettingStorage.SelectedFriend]);
			}
		}

		/// <summary>
		/// Handles a new centered friend reported by the list. The preview and the party check
		/// always show the centered friend. That friend becomes SelectedFriend only when ApSendable
		/// is true; otherwise SetLatestFriend picks a fallback. In both cases the index is taken
		/// from the centered friend.
		/// </summary>
		public void OnListSelectedFriendChanged(FriendModel friendModelToUse)
		{
			if (virtualFriendModel != friendModelToUse)
			{

                // The first change skips ResumeTutorial. Every later change resumes the tooltips
                // if the normal-ready tutorial is running.
                if (!useForTutorialBlockFriend)
                {
                    useForTutorialBlockFriend = true;
                }
                else
                {
                    ResumeTutorial();
                }

				virtualFriendModel = friendModelToUse;
				readyPopupView.SetPreview(friendModelToUse);
                // Checks party membership using the actor id in the friend's slot.
                readyPopupView.CheckFriendParty(friendModelToUse.Slot.ActorModel.Id);
                
				if (friendModelToUse.ApSendable) 
				{
					ModelManager.Instance.SettingStorage.SelectedFriend = friendModelToUse.UserId;
				}
				else
				{
					SetLatestFriend();
				}
				selectedFriendIndex = ModelManager.Instance.FriendsStorage[friendModelToUse];
			}
		}
	
		public void OnFriendsChanged()
		{
		}
	
		public void OnBlockHellGetSetButtonPressed()
		{
		}
	
		/// <summary>
		/// Starts a hell-mode run. It matches OnGetSetButtonPressed, except that it first advances
		/// the hell tutorial and sets hellModeActive to true.
		/// </summary>
		public void OnHellGetSetButtonPressed()
		{
			// When GetTalkingDataInitState returns true, the first activated entry of type Quest
			// is passed by its Description to TDGAMission.OnBegin. The break limits this to one
			// entry.
			if (CPIManager.Instance.GetTalkingDataInitState())
			{
				foreach (KeyValuePair<string, QuestContainer> kvp in ModelManager.Instance.QuestStorage.QuestDictionary)
				{
					if (kvp.Value.Type == QuestType.Quest && kvp.Value.QuestActivated)
					{
				      	TDGAMission.OnBegin(kvp.Value.Description);
				      	if (Debug.isDebugBuild)
				      	{
							Debug.Log("TalkingDataIs OnBegin missionID : " + kvp.Value.Description);
				      	}
				      	break;
					}
				}
			}

            // Runs before hellModeActive is set and before any cooldown popup, so the tutorial
            // advances even if the player cancels that popup.
            NextTutorialPhaseFromHellReady();

			ModelManager.Instance.SettingStorage.hellModeActive = true;
			string selectedFriend = ModelManager.Instance.SettingStorage.SelectedFriend;
			FriendModel friendModel = ModelManager.Instance.FriendsStorage[selectedFriend];
			// A cooldown unlock is needed only when the centered friend differs from the selected
			// one and is not a recommended friend. In every other case the game starts with the
			// stored selected friend, even when a recommended friend is centered.
			if(inventoryListController.CenteredFriend != friendModel && inventoryListController.CenteredFriend.FriendType != (int)FriendsStorage.FriendsType.RECOMMEND_FRIEND)
			{
				// Rank S friends are priced from the local product table and compared against
				// crystals. Other ranks use the init_friend_cooltime refresh product.
				if(inventoryListController.CenteredFriend.ActorRank.Equals("S"))  // 초월사 전용
				{

					float npcUnlockCost = ModelManager.Instance.LocalDataStorage.GetPruductItemPrice(LocalDataStorage.ProductTable_init_Sfriend_cooltime);
					// With too few crystals, two store names get a not-enough popup that leads to
					// the cash shop. Every other store gets a cash purchase offer priced from
					// product 68.
					if(OfflineManager.Instance.Crystal < npcUnlockCost)
					{
					    if(ModelManager.Instance.ShopStorage.currentStoreName.Equals("chinatelecom") || ModelManager.Instance.ShopStorage.currentStoreName.Equals("chinatelecomofficial")) 
						{
						     PopupUtil.ShowAlertPopupOKCancel("Error.NotEnoughErrorPopupCrystal", delegate {
					             EntityMetaData param = new PopupEntityMetaData 
					             {
					                 PressedPlus = "crystal",
					                 SoundType = SoundType.NORMAL_POPUP.ToString()
					             };
					    
					             PageInfoUtil.LoadShopInfo("cash", delegate {
					                    GUIController.Instance.OpenEntityShopPopup(param);
					             });
					        });
					    }
					    else
					    {
    						string Title = TextManager.Instance["GamePlay.EnableFriendCash.Title"];
    						string Body = string.Format(
    								TextManager.Instance["GamePlay.EnableFriendCash.Contents"],
    								ModelManager.Instance.LocalDataStorage.GetPruductItemPriceToStirng(68));
    						PopupUtil.ShowAlertPopupOKCancel(Title, Body, delegate {
    							// The id and type are read from the list when OK is pressed, not
    							// when the start button was pressed.
    							string targetUserId = inventoryListController.CenteredFriend.UserId;
    							long friendType = inventoryListController.CenteredFriend.FriendType;
    							PopupUtil.ShowLoadingOverlayPopupTextKey("GamePlay.EnablingFriend");

    							// FriendUID is the second '_'-separated segment of UserId, so the
    							// id needs at least one underscore. For an id like a_b_c, the
    							// value sent is b.
    							ApiManager.Instance.CallApi("ReqInitJoinRaceCoolTimeProcessor", new Hashtable {
    								{ "FriendType", friendType },
    								{ "FriendUID", targetUserId.Split('_')[1] },
    								{ "ProductIdx", 68 },
    								{ "Ruby", OfflineManager.Instance.Ruby },
    								{ "UID", ModelManager.Instance.UserDataStorage.UID },
    							},
    							(datas) => {    // onResponse
    								// On success the unlocked friend becomes the selected one, and
    								// the run starts with that friend.
    								ModelManager.Instance.SettingStorage.SelectedFriend = targetUserId;
    								FriendModel newSelectedFriend = ModelManager.Instance.FriendsStorage[targetUserId];
    								StartCoroutine(OnGetSetButtonPressedCoroutine(targetUserId, newSelectedFriend));
    							},
    							(code, message, param) => {     // onFailed
    								GUIController.Instance.CloseEntityAllOverlayPanels();
    								// A payment shortfall opens the crystal top-up flow. Any other
    								// code goes to the generic handler.
    								if(code == ApiManager.NOT_ENOUGH_PAYMENT) {
    									ErrorHandleUtil.Call_NOT_ENOUGH_PAYMENT("crystal");
    								} else {
    									ErrorHandleUtil.ApiErrorHandler(code, message, param);
    								}
    							});
    						});
					    }
					    
					}
					else
					{
						// With enough crystals, the confirm popup shows the cash price type and
						// the crystal cost.
						PopupUtil.ShowAlertPopupOKCancel("GamePlay.EnableFriend", new string[] { 
								EnumToText.PriceTypeToString(ShopStorage.PriceType.Cash) , npcUnlockCost.ToString() }, delegate {

							// 사용 버튼 누르면
							string targetUserId = inventoryListController.CenteredFriend.UserId;
							long friendType = inventoryListController.CenteredFriend.FriendType;
							PopupUtil.ShowLoadingOverlayPopupTextKey("GamePlay.EnablingFriend");

							ApiManager.Instance.CallApi("ReqInitJoinRaceCoolTimeProcessor", new Hashtable {
								{ "FriendType", friendType },
								{ "FriendUID", targetUserId.Split('_')[1] },
								{ "ProductIdx", LocalDataStorage.ProductTable_init_Sfriend_cooltime },
								{ "Ruby", OfflineManager.Instance.Ruby },
								{ "UID", ModelManager.Instance.UserDataStorage.UID },
							},
							(datas) => {    // onResponse
								ModelManager.Instance.SettingStorage.SelectedFriend = targetUserId;
								FriendModel newSelectedFriend = ModelManager.Instance.FriendsStorage[targetUserId];
								StartCoroutine(OnGetSetButtonPressedCoroutine(targetUserId, newSelectedFriend));
							},
							(code, message, param) => {     // onFailed
								GUIController.Instance.CloseEntityAllOverlayPanels();
								if(code == ApiManager.NOT_ENOUGH_PAYMENT) {
									ErrorHandleUtil.Call_NOT_ENOUGH_PAYMENT("crystal");
								} else {
									ErrorHandleUtil.ApiErrorHandler(code, message, param);
								}
							});
						});
					}
					
				}
				else
				{
					// The refresh product supplies the price type and price for the popup and the
					// ProductIdx for the request.
					ShopStorage.ProductInfo unlockProduct = ModelManager.Instance.ShopStorage.RefreshProducts["init_friend_cooltime"];
					PopupUtil.ShowAlertPopupOKCancel("GamePlay.EnableFriend", new string[] { 
							EnumToText.PriceTypeToString(unlockProduct.PriceType) , unlockProduct.Price.ToString() }, delegate {
						string targetUserId = inventoryListController.CenteredFriend.UserId;
						long friendType = inventoryListController.CenteredFriend.FriendType;
						PopupUtil.ShowLoadingOverlayPopupTextKey("GamePlay.EnablingFriend");

						ApiManager.Instance.CallApi("ReqInitJoinRaceCoolTimeProcessor", new Hashtable {
							{ "FriendType", friendType },
							{ "FriendUID", targetUserId.Split('_')[1] },
							{ "ProductIdx", unlockProduct.ProductIdx },
							{ "Ruby", OfflineManager.Instance.Ruby },
							{ "UID", ModelManager.Instance.UserDataStorage.UID },
						},
						(datas) => {    // onResponse
							ModelManager.Instance.SettingStorage.SelectedFriend = targetUserId;
							FriendModel newSelectedFriend = ModelManager.Instance.FriendsStorage[targetUserId];
							StartCoroutine(OnGetSetButtonPressedCoroutine(targetUserId, newSelectedFriend));
						},
						(code, message, param) => {     // onFailed
							GUIController.Instance.CloseEntityAllOverlayPanels();
							if(code == ApiManager.NOT_ENOUGH_PAYMENT) {
								// This path reports a ruby shortfall, while the rank S paths
								// report a crystal shortfall.
								ErrorHandleUtil.Call_NOT_ENOUGH_PAYMENT("ruby");
							} else {
								ErrorHandleUtil.ApiErrorHandler(code, message, param);
							}
						});
					});
				}
			}
			else
			{
				// No unlock is needed here, so the loading overlay is shown and the run starts
				// with the stored selection.
				PopupUtil.ShowLoadingOverlayPopupTextKey("GamePlay.GameStarting");
				StartCoroutine(OnGetSetButtonPressedCoroutine(selectedFriend, friendModel));
			}
		}
	
		/// <summary>
		/// Starts a normal run. It follows the same flow as OnHellGetSetButtonPressed, but sets
		/// hellModeActive to false and does not change the tutorial here. For both buttons, the
		/// normal-ready tutorial advances in OnGameStartApiSucceed.
		/// </summary>
		public void OnGetSetButtonPressed()
		{
			if (CPIManager.Instance.GetTalkingDataInitState())
			{
				foreach (KeyValuePair<string, QuestContainer> kvp in ModelManager.Instance.QuestStorage.QuestDictionary)
				{
					if (kvp.Value.Type == QuestType.Quest && kvp.Value.QuestActivated)
					{
				      	TDGAMission.OnBegin(kvp.Value.Description);
				      	if (Debug.isDebugBuild)
				      	{
				        	Debug.Log("TalkingDataIs OnBegin missionID : " + kvp.Value.Description);
				      	}
				      	break;
					}
				}
			}

			ModelManager.Instance.SettingStorage.hellModeActive = false;
			string selectedFriend = ModelManager.Instance.SettingStorage.SelectedFriend;
			FriendModel friendModel = ModelManager.Instance.FriendsStorage[selectedFriend];
			// Same unlock test as the hell path: centered differs from selected and is not a
			// recommended friend.
			if(inventoryListController.CenteredFriend != friendModel && inventoryListController.CenteredFriend.FriendType != (int)FriendsStorage.FriendsType.RECOMMEND_FRIEND)
			{
				if(inventoryListController.CenteredFriend.ActorRank.Equals("S"))  // 초월사 전용
				{
					// Rank S cost comes from the local product table and is compared against the
					// crystal balance.
					float npcUnlockCost = ModelManager.Instance.LocalDataStorage.GetPruductItemPrice(LocalDataStorage.ProductTable_init_Sfriend_cooltime);
					if(OfflineManager.Instance.Crystal < npcUnlockCost)
					{
					    if(ModelManager.Instance.ShopStorage.currentStoreName.Equals("chinatelecom") || ModelManager.Instance.ShopStorage.currentStoreName.Equals("chinatelecomofficial")) 
						{
						     PopupUtil.ShowAlertPopupOKCancel("Error.NotEnoughErrorPopupCrystal", delegate {
					             EntityMetaData param = new PopupEntityMetaData 
					             {
					                 PressedPlus = "crystal",
					                 SoundType = SoundType.NORMAL_POPUP.ToString()
					             };
					    
					             PageInfoUtil.LoadShopInfo("cash", delegate {
					                    GUIController.Instance.OpenEntityShopPopup(param);
					             });
					        });
					    }
					    else
					    {
    						string Title = TextManager.Instance["GamePlay.EnableFriendCash.Title"];
    						string Body = string.Format(
    								TextManager.Instance["GamePlay.EnableFriendCash.Contents"],
    								ModelManager.Instance.LocalDataStorage.GetPruductItemPriceToStirng(68));
    						PopupUtil.ShowAlertPopupOKCancel(Title, Body, delegate {
    							string targetUserId = inventoryListController.CenteredFriend.UserId;
    							long friendType = inventoryListController.CenteredFriend.FriendType;
    							PopupUtil.ShowLoadingOverlayPopupTextKey("GamePlay.EnablingFriend");

    							// Sends the second underscore segment of the centered friend's
    							// UserId, with product 68 and the current ruby balance.
    							ApiManager.Instance.CallApi("ReqInitJoinRaceCoolTimeProcessor", new Hashtable {
    								{ "FriendType", friendType },
    								{ "FriendUID", targetUserId.Split('_')[1] },
    								{ "ProductIdx", 68 },
    								{ "Ruby", OfflineManager.Instance.Ruby },
    								{ "UID", ModelManager.Instance.UserDataStorage.UID },
    							},
    							(datas) => {    // onResponse
    								ModelManager.Instance.SettingStorage.SelectedFriend = targetUserId;
    								FriendModel newSelectedFriend = ModelManager.Instance.FriendsStorage[targetUserId];
    								StartCoroutine(OnGetSetButtonPressedCoroutine(targetUserId, newSelectedFriend));
    							},
    							(code, message, param) => {     // onFailed
    								GUIController.Instance.CloseEntityAllOverlayPanels();
    								if(code == ApiManager.NOT_ENOUGH_PAYMENT) {
    									ErrorHandleUtil.Call_NOT_ENOUGH_PAYMENT("crystal");
    								} else {
    									ErrorHandleUtil.ApiErrorHandler(code, message, param);
    								}
    							});
    						});
					    }
					    
					}
					else
					{
						PopupUtil.ShowAlertPopupOKCancel("GamePlay.EnableFriend", new string[] { 
								EnumToText.PriceTypeToString(ShopStorage.PriceType.Cash) , npcUnlockCost.ToString() }, delegate {

							// 사용 버튼 누르면
							string targetUserId = inventoryListController.CenteredFriend.UserId;
							long friendType = inventoryListController.CenteredFriend.FriendType;
							PopupUtil.ShowLoadingOverlayPopupTextKey("GamePlay.EnablingFriend");

							ApiManager.Instance.CallApi("ReqInitJoinRaceCoolTimeProcessor", new Hashtable {
								{ "FriendType", friendType },
								{ "FriendUID", targetUserId.Split('_')[1] },
								{ "ProductIdx", LocalDataStorage.ProductTable_init_Sfriend_cooltime },
								{ "Ruby", OfflineManager.Instance.Ruby },
								{ "UID", ModelManager.Instance.UserDataStorage.UID },
							},
							(datas) => {    // onResponse
								ModelManager.Instance.SettingStorage.SelectedFriend = targetUserId;
								FriendModel newSelectedFriend = ModelManager.Instance.FriendsStorage[targetUserId];
								StartCoroutine(OnGetSetButtonPressedCoroutine(targetUserId, newSelectedFriend));
							},
							(code, message, param) => {     // onFailed
								GUIController.Instance.CloseEntityAllOverlayPanels();
								if(code == ApiManager.NOT_ENOUGH_PAYMENT) {
									ErrorHandleUtil.Call_NOT_ENOUGH_PAYMENT("crystal");
								} else {
									ErrorHandleUtil.ApiErrorHandler(code, message, param);
								}
							});
						});
					}
					
				}
				else
				{
					// Non-S friends use the init_friend_cooltime refresh product for both the
					// displayed price and the ProductIdx.
					ShopStorage.ProductInfo unlockProduct = ModelManager.Instance.ShopStorage.RefreshProducts["init_friend_cooltime"];
					PopupUtil.ShowAlertPopupOKCancel("GamePlay.EnableFriend", new string[] { 
							EnumToText.PriceTypeToString(unlockProduct.PriceType) , unlockProduct.Price.ToString() }, delegate {
						string targetUserId = inventoryListController.CenteredFriend.UserId;
						long friendType = inventoryListController.CenteredFriend.FriendType;
						PopupUtil.ShowLoadingOverlayPopupTextKey("GamePlay.EnablingFriend");

						ApiManager.Instance.CallApi("ReqInitJoinRaceCoolTimeProcessor", new Hashtable {
							{ "FriendType", friendType },
							{ "FriendUID", targetUserId.Split('_')[1] },
							{ "ProductIdx", unlockProduct.ProductIdx },
							{ "Ruby", OfflineManager.Instance.Ruby },
							{ "UID", ModelManager.Instance.UserDataStorage.UID },
						},
						(datas) => {    // onResponse
							ModelManager.Instance.SettingStorage.SelectedFriend = targetUserId;
							FriendModel newSelectedFriend = ModelManager.Instance.FriendsStorage[targetUserId];
							StartCoroutine(OnGetSetButtonPressedCoroutine(targetUserId, newSelectedFriend));
						},
						(code, message, param) => {     // onFailed
							GUIController.Instance.CloseEntityAllOverlayPanels();
							if(code == ApiManager.NOT_ENOUGH_PAYMENT) {
								// This path reports a ruby shortfall, like the matching branch of
								// the hell start.
								ErrorHandleUtil.Call_NOT_ENOUGH_PAYMENT("ruby");
							} else {
								ErrorHandleUtil.ApiErrorHandler(code, message, param);
							}
						});
					});
				}
			}
			else
			{
				PopupUtil.ShowLoadingOverlayPopupTextKey("GamePlay.GameStarting");
				StartCoroutine(OnGetSetButtonPressedCoroutine(selectedFriend, friendModel));
			}
		}

		/// <summary>
		/// Shared finish for both start buttons and for the unlock responses. It closes overlays,
		/// snaps the list to the chosen friend, waits one frame, then requests the game start with
		/// the friend's type.
		/// </summary>
		private IEnumerator OnGetSetButtonPressedCoroutine(string selectedFriend, FriendModel friendModel)
		{
			GUIController.Instance.CloseEntityAllOverlayPanels();
			// The snap is skipped when the id is null, but friendModel.FriendType is still read
			// below, so friendModel must be non-null.
			if(ModelManager.Instance.FriendsStorage != null && selectedFriend != null) 
			{
				inventoryListController.TeleportSetCenterForList(friendModel);
				// Wait for snap list items to update.
				yield return 1f;
			}

			GamePlayController gamePlayController = GamePlayController.Instance;
			gamePlayController.CallGameStartApi(selectedFriend, friendModel.FriendType,
					OnGameStartApiSucceed, OnGameStartApiFailed);
		}

		/// <summary>
		/// Each item button sets the type first, then looks up its product by the same key that
		/// ShopItemMatch derives from that type.
		/// </summary>
		public void OnBerserkItemPressed()
		{
            shopItemMatch.ItemType = ReadyPopupView.ShopItemType.BERSERK;
            ShopStorage.ProductInfo itemProduct = ModelManager.Instance.ShopStorage.ItemProducts["berserk"];
            ShopViewSetting(itemProduct);
        }

		public void OnRevivalItemPressed()
		{
            shopItemMatch.ItemType = ReadyPopupView.ShopItemType.REVIVAL;
            ShopStorage.ProductInfo itemProduct = ModelManager.Instance.ShopStorage.ItemProducts["revival"];
            ShopViewSetting(itemProduct);
        }

		public void OnShieldItemPressed()
		{
            shopItemMatch.ItemType = ReadyPopupView.ShopItemType.SHIELD;
            ShopStorage.ProductInfo itemProduct = ModelManager.Instance.ShopStorage.ItemProducts["shield"];
            ShopViewSetting(itemProduct);
        }

		public void OnRubyplusItemPressed()
		{
            shopItemMatch.ItemType = ReadyPopupView.ShopItemType.RUBYPLUS;
            ShopStorage.ProductInfo itemProduct = ModelManager.Instance.ShopStorage.ItemProducts["rubyplus"];
            ShopViewSetting(itemProduct);
        }

		public void OnMagnetItemPressed()
		{
            shopItemMatch.ItemType = ReadyPopupView.ShopItemType.MAGNET;
            ShopStorage.ProductInfo itemProduct = ModelManager.Instance.ShopStorage.ItemProducts["magnet"];
            ShopViewSetting(itemProduct);
        }

        public void OnUpgradeTimeItemPressed()
        {
            ShopViewSettingUpgrade(ReadyPopupView.UpgradeItemType.Time);
        }

        public void OnUpgradeRubyItemPressed()
        {
            ShopViewSettingUpgrade(ReadyPopupView.UpgradeItemType.Ruby);
        }

        public void OnUpgradeScoreItemPressed()
        {
            ShopViewSettingUpgrade(ReadyPopupView.UpgradeItemType.Score);
        }

        /// <summary>
        /// Switches the buy button to purchase mode and fills the rings, the price text, and the
        /// localized name and description keyed by ProductId.
        /// </summary>
        private void ShopViewSetting(ShopStorage.ProductInfo itemProduct)
        {
            currentItemMode = itemBuyMode.Shop;
            readyPopupView.SetRings(shopItemMatch.ItemType);
            readyPopupView.SetPrice(itemProduct.PriceText);
            readyPopupView.SetItemName(TextManager.Instance["Items." + itemProduct.ProductId + ".Name"]);
            readyPopupView.SetItemDescription(TextManager.Instance["Items." + itemProduct.ProductId + ".Description"]);
            readyPopupView.SetItemBuyLabel(TextManager.Instance["GamePlay.StableLabels.Buy"]);
        }

        /// <summary>
        /// Shows the chosen upgrade and the price of its next level. The price is 0 once the level
        /// reaches MAX_UPGRADE_LEVEL. The description's two numbers are the per-level increase and
        /// the current total (base plus level increase). Ruby and Score values are multiplied by
        /// 100; Time values are not. Example: with an increase of 0.05, a level increase of 0.05
        /// and a base of 0.1, Ruby shows 5 and 15.
        /// </summary>
        private void ShopViewSettingUpgrade(ReadyPopupView.UpgradeItemType type)
        {
            currentItemMode = itemBuyMode.Upgrade;
            SelectItemType = type;
            readyPopupView.SetUpgradeRings(type);

            int upgradeCost = 0;
            switch (type)
            {
                case ReadyPopupView.UpgradeItemType.Time:
                    if(ModelManager.Instance.SettingStorage.UserRecord.UpgradeLevelTime < ModelManager.Instance.SettingStorage.UserRecord.MAX_UPGRADE_LEVEL)
                    {
                        upgradeCost = ModelManager.Instance.LocalDataStorage.GetUpgradePrice("Time", ModelManager.Instance.SettingStorage.UserRecord.UpgradeLevelTime);
                    }
                    else
                    {
                        upgradeCost = 0;
                    }
                    readyPopupView.SetItemName(TextManager.Instance["Items.upgrade1.Name"]);
                    readyPopupView.SetItemDescription(string.Format(TextManager.Instance["Items.upgrade1.Description"],
                        ModelManager.Instance.LocalDataStorage.GetUpgradeIncrease("Time"),
                        (ModelManager.Instance.LocalDataStorage.GetUpgradeIncreaseByLevel("Time", ModelManager.Instance.SettingStorage.UserRecord.UpgradeLevelTime) + ModelManager.Instance.LocalDataStorage.GetUpgradeBase("Time"))
                        ));
                    break;
            case ReadyPopupView.UpgradeItemType.Ruby:
                    if (ModelManager.Instance.SettingStorage.UserRecord.UpgradeLevelRuby < ModelManager.Instance.SettingStorage.UserRecord.MAX_UPGRADE_LEVEL)
                    {
                        upgradeCost = ModelManager.Instance.LocalDataStorage.GetUpgradePrice("Ruby", ModelManager.Instance.SettingStorage.UserRecord.UpgradeLevelRuby);
                    }
                    else
                    {
                        upgradeCost = 0;
                    }
                    readyPopupView.SetItemName(TextManager.Instance["Items.upgrade2.Name"]);
                    readyPopupView.SetItemDescription(string.Format(TextManager.Instance["Items.upgrade2.Description"],
                        ModelManager.Instance.LocalDataStorage.GetUpgradeIncrease("Ruby")*100,
                        (ModelManager.Instance.LocalDataStorage.GetUpgradeIncreaseByLevel("Ruby", ModelManager.Instance.SettingStorage.UserRecord.UpgradeLevelRuby) + ModelManager.Instance.LocalDataStorage.GetUpgradeBase("Ruby"))*100
                        ));
                    break;
			    case ReadyPopupView.UpgradeItemType.Score:
                    if (ModelManager.Instance.SettingStorage.UserRecord.UpgradeLevelScore < ModelManager.Instance.SettingStorage.UserRecord.MAX_UPGRADE_LEVEL)
                    {
                        upgradeCost = ModelManager.Instance.LocalDataStorage.GetUpgradePrice("Score", ModelManager.Instance.SettingStorage.UserRecord.UpgradeLevelScore);
                    }
                    else
                    {
                        upgradeCost = 0;
                    }
                    readyPopupView.SetItemName(TextManager.Instance["Items.upgrade3.Name"]);
                    readyPopupView.SetItemDescription(string.Format(TextManager.Instance["Items.upgrade3.Description"],
                        ModelManager.Instance.LocalDataStorage.GetUpgradeIncrease("Score") * 100,
                        (ModelManager.Instance.LocalDataStorage.GetUpgradeIncreaseByLevel("Score", ModelManager.Instance.SettingStorage.UserRecord.UpgradeLevelScore) + ModelManager.Instance.LocalDataStorage.GetUpgradeBase("Score")) * 100
                        ));
                    break;
            }
            // Label and price are set after the switch, so the 0 cost appears once the level is
            // maxed.
            readyPopupView.SetItemBuyLabel(TextManager.Instance["GamePlay.StableLabels.UpGrade2"]);
            readyPopupView.SetPrice(upgradeCost.ToString());
        }

        /// <summary>
        /// Buys one unit of item id at the price listed in ItemProducts. The screen is toggled here
        /// and toggled back either by HandlePurchaseSucceed or by the failure branch. On success
        /// the response is applied to the cache, and a quest objective named buy_ plus the id is
        /// stored with the value 1. An id with no matching enum value maps to Unknown.
        /// </summary>
        public void BuySomething(string type, string id)
        {
            Dictionary<string, ShopStorage.ProductInfo> itemDic = ModelManager.Instance.ShopStorage.ItemProducts;

            PopupUtil.ShowLoadingOverlayPopupTextKey("Shop.ShopPurchaseProcessing");
            readyPopupView.ToggleScreen();

            Hashtable requestDic = new Hashtable();
                        requestDic.Add("UID", ModelManager.Instance.UserDataStorage.UID);
                        requestDic.Add("ID", id);
                        // The Dictionary indexer throws if id is not a key. The ids set by
                        // ShopItemMatch are the same keys the item buttons look up.
                        requestDic.Add("Price", itemDic[id].Price);

            ApiManager.Instance.ServerConnector.CallApiOffline("ReqProductPurchaseForUseableItemProcessor", requestDic, (datas) => {
                ApiManager.Instance.Cache.Apply(datas);

                QuestObjectiveType questObject = EnumParser.Parse<QuestObjectiveType>("buy_" + id, QuestObjectiveType.Unknown);
                ModelManager.Instance.QuestStorage.StoreQuestObject(questObject, "1");
                HandlePurchaseSucceed(shopItemMatch.SelectedItem);
            },
            (code, message, param) => {
                readyPopupView.ToggleScreen();
                GUIController.Instance.CloseEntityAllOverlayPanels();
                if (code == ApiManager.NOT_ENOUGH_PAYMENT)
                {
                    ErrorHandleUtil.Call_NOT_ENOUGH_PAYMENT("ruby");
                }
                else if (code == ApiManager.USEABLE_ITEM_MAX)
                {
                    PopupUtil.ShowAlertPopupTextKey("MaxError", delegate {
                        /*매치가 진행중인 아이템 구매 예외처리*/
                    });
                }
                else
                {
                    ErrorHandleUtil.ApiErrorHandler(code, message, param);
                }
            });
        }

        /// <summary>
        /// Buys the next level of SelectItemType. The target level is the current level + 1, and
        /// the price is taken for the current level. For example, a Time level of 3 pays
        /// GetUpgradePrice("Time", 3) to reach 4. With a MAX_UPGRADE_LEVEL of 10, level 10 gives a
        /// target of 11, which is refused with MaxError before any overlay or screen toggle.
        /// </summary>
        public void ItemUpgrade()
        {
            int upgradePrice = 0;
            int upLv = 0;
            switch (SelectItemType)
            {
                case ReadyPopupView.UpgradeItemType.Time:
                    upLv = ModelManager.Instance.SettingStorage.UserRecord.UpgradeLevelTime + 1;
                    upgradePrice = ModelManager.Instance.LocalDataStorage.GetUpgradePrice("Time", ModelManager.Instance.SettingStorage.UserRecord.UpgradeLevelTime);
                    break;
                case ReadyPopupView.UpgradeItemType.Ruby:
                    upLv = ModelManager.Instance.SettingStorage.UserRecord.UpgradeLevelRuby + 1;
                    upgradePrice = ModelManager.Instance.LocalDataStorage.GetUpgradePrice("Ruby", ModelManager.Instance.SettingStorage.UserRecord.UpgradeLevelRuby);
                    break;
			        case ReadyPopupView.UpgradeItemType.Score:
                    upLv = ModelManager.Instance.SettingStorage.UserRecord.UpgradeLevelScore + 1;
                    upgradePrice = ModelManager.Instance.LocalDataStorage.GetUpgradePrice("Score", ModelManager.Instance.SettingStorage.UserRecord.UpgradeLevelScore);
                    break;
            }

            if(upLv > ModelManager.Instance.SettingStorage.UserRecord.MAX_UPGRADE_LEVEL)
            {
                PopupUtil.ShowAlertPopupTextKey("MaxError", delegate {
                    return;
                });
                return;
            }

            PopupUtil.ShowLoadingOverlayPopupTextKey("Shop.ShopPurchaseProcessing");
            readyPopupView.ToggleScreen();
            
            Hashtable requestDic = new Hashtable();
                        // The request carries only the price and the local ruby balance.
                        requestDic.Add("Price", upgradePrice);
                        requestDic.Add("Ruby", OfflineManager.Instance.Ruby);

            ApiManager.Instance.ServerConnector.CallApiOffline("ReqProductPurchaseForUpgradeItemProcessor", requestDic, (datas) => {
                // The cache is applied first, then the new level is written locally and a
                // particle, with an optional sound, plays at that upgrade's anchor.
                ApiManager.Instance.Cache.Apply(datas);

                switch (SelectItemType)
                {
                    case ReadyPopupView.UpgradeItemType.Time:
                        ModelManager.Instance.SettingStorage.UserRecord.UpgradeLevelTime = upLv;
                        Transform itemEffect1 = Instantiate(ResourceManager.Instance.LoadEffectResource(
                                "Particle Outgame/SkillEffectParticle")) as Transform;

                        itemEffect1.position = readyPopupView.upgradeEffect1.position;
                        // Positioning before parenting places the effect at the anchor and then
                        // lets it move with the anchor.
                        itemEffect1.parent = readyPopupView.upgradeEffect1;

			                  if (readyPopupView.EffectSound != null && ModelManager.Instance.SettingStorage.EffectSound)
                        {
                            AudioSource.PlayClipAtPoint(readyPopupView.EffectSound, readyPopupView.upgradeEffect1.position);
                        }
                        break;
                    case ReadyPopupView.UpgradeItemType.Ruby:
                        ModelManager.Instance.SettingStorage.UserRecord.UpgradeLevelRuby = upLv;
                        Transform itemEffect2 = Instantiate(ResourceManager.Instance.LoadEffectResource(
                                "Particle Outgame/SkillEffectParticle")) as Transform;

                        itemEffect2.position = readyPopupView.upgradeEffect2.position;
                        itemEffect2.parent = readyPopupView.upgradeEffect2;

			            if (readyPopupView.EffectSound != null && ModelManager.Instance.SettingStorage.EffectSound)
                        {
                            AudioSource.PlayClipAtPoint(readyPopupView.EffectSound, readyPopupView.upgradeEffect2.position);
                        }
                            break;
                    case ReadyPopupView.UpgradeItemType.Score:
                        ModelManager.Instance.SettingStorage.UserRecord.UpgradeLevelScore = upLv;
                        Transform itemEffect3 = Instantiate(ResourceManager.Instance.LoadEffectResource(
                                "Particle Outgame/SkillEffectParticle")) as Transform;

                        itemEffect3.position = readyPopupView.upgradeEffect3.position;
                        itemEffect3.parent = readyPopupView.upgradeEffect3;

			            if (readyPopupView.EffectSound != null && ModelManager.Instance.SettingStorage.EffectSound)
                        {
                            AudioSource.PlayClipAtPoint(readyPopupView.EffectSound, readyPopupView.upgradeEffect3.position);
                        }
                        break;
                }
                // Refreshes the level display and redraws the panel, so the next price and totals
                // reflect the new level.
                readyPopupView.SetUpgradeLevel();
                ShopViewSettingUpgrade(SelectItemType);

                // Closes the overlay and toggles the screen back. The argument passed is the shop
                // item key, not the upgrade type.
                HandlePurchaseSucceed(shopItemMatch.SelectedItem);
            },
            (code, message, param) => {
                readyPopupView.ToggleScreen();
                GUIController.Instance.CloseEntityAllOverlayPanels();
                if (code == ApiManager.NOT_ENOUGH_PAYMENT)
                {
                    ErrorHandleUtil.Call_NOT_ENOUGH_PAYMENT("ruby");
                }
                else
                {
                    ErrorHandleUtil.ApiErrorHandler(code, message, param);
                }
            });
        }

        public void OnRubyButtonPressed()
        {
             // Opens the shop on the money page with ruby2 as the pressed-plus key, once the page
             // info has loaded.
             EntityMetaData param = new PopupEntityMetaData 
             {
                 PressedPlus = "ruby2",
                 SoundType = SoundType.NORMAL_POPUP.ToString()
             };
    
             PageInfoUtil.LoadShopInfo("money", delegate {
                    GUIController.Instance.OpenEntityShopPopup(param);
             });
		}





        /// <summary>
        /// Ignores presses within 0.8 seconds of the last accepted one. The delay starts at press
        /// time, not when the server answers.
        /// </summary>
        public void OnBuyButtonPressed(GameObject Sender)
        {
            if(BuyButtonDelay)
            {
                return;
            }
            BuyButtonDelay = true;
            if (currentItemMode == itemBuyMode.Shop)
            {
                BuySomething("item", shopItemMatch.SelectedItem);
            }
            else
            {
                ItemUpgrade();
            }

            StartCoroutine(SetBuyButtonDelay());
		}

        private IEnumerator SetBuyButtonDelay()
        {
            yield return new WaitForSeconds(0.8f);
            BuyButtonDelay = false;
        }

        /// <summary>
        /// Undoes the ToggleScreen and the loading overlay shown at the start of a purchase.
        /// </summary>
        private void HandlePurchaseSucceed(string itemtype)
        {
			readyPopupView.ToggleScreen();

			GUIController.Instance.CloseEntityAllOverlayPanels();
		}

		/// <summary>
		/// The isDestroyed check covers the popup being destroyed while the request was in flight.
		/// Otherwise the normal tutorial advances, popups close, the screen fades out and the hero
		/// is hidden.
		/// </summary>
		private void OnGameStartApiSucceed()
		{
			if (!isDestroyed)
			{
                NextTutorialPhaseFromReady();

		        GUIController.Instance.CloseEntityAllPopups();
	
		        GUIController.Instance.ShowFadeOutImmediate();
		        GUIController.Instance.ActorWeaponPanel.HideHero();
			}
		}

		/// <summary>
		/// On failure only the popups are closed, and the tutorial is left as it is.
		/// </summary>
		private void OnGameStartApiFailed()
		{
			GUIController.Instance.CloseEntityAllPopups();
		}

		public void OnGuideBookButtonPressed()
		{
		    // TapPos 2 selects the guidebook tab to open.
		    PopupEntityMetaData param = 
                new PopupEntityMetaData {
                    { "TapPos", 2 }
                };
            GUIController.Instance.OpenEntityPopup("Popup/GuidebookPopup/GuidebookPopupPanel", param);
		}

        public void OnGuideBook_PartyButtonPressed()
		{
		    // PartyID is empty when CheckPartyInfo found no party.
		    PopupEntityMetaData param = 
                new PopupEntityMetaData {
                    { "TapPos", 2 },
                    { "PartyID", SelectPartyType }
                };

				GUIController.Instance.OpenEntityPopup("Popup/GuidebookPopup/GuidebookPopupPanel", param);
		}

#region Tutorial
        /// <summary>
        /// Waits one frame, then picks the tutorial. A MAIN_1 phase is skipped before the checks
        /// below. With no phase set, NORMAL_READY is chosen if checkPhaseType allows it.
        /// HELLMODE_READY is chosen only when BestStage is at least hellModeOpenCondition. The
        /// tooltips of whichever ready phase is active are then started.
        /// </summary>
        private IEnumerator OpenTutorial()
        {
           yield return 1f;

           if (TutorialManager.Instance != null)
           {
               if (TutorialManager.Instance.currenPhaseType == TutorialManager.PhaseType.MAIN_1)
               {
                   TutorialManager.Instance.NewSkipPhase();
               }

               if (TutorialManager.Instance.currenPhaseType == TutorialManager.PhaseType.NONE)
               {
                   if (TutorialManager.Instance.checkPhaseType(TutorialManager.PhaseType.NORMAL_READY))
                   {
                       TutorialManager.Instance.setPhaseType(TutorialManager.PhaseType.NORMAL_READY);                
                   }
                   else if (ModelManager.Instance.SettingStorage.UserRecord.BestStage > hellModeOpenCondition - 1 &&  TutorialManager.Instance.checkPhaseType(TutorialManager.PhaseType.HELLMODE_READY))
                   {
                       TutorialManager.Instance.setPhaseType(TutorialManager.PhaseType.HELLMODE_READY);                
                   }
               }

               if (TutorialManager.Instance.currenPhaseType == TutorialManager.PhaseType.NORMAL_READY)
               {
                   Tutorial_Ready();
               }
               else if (TutorialManager.Instance.currenPhaseType == TutorialManager.PhaseType.HELLMODE_READY)
               {
                   Tutorial_HellReady();
               }
           }
        }
        #region Tutorial Contents

        /// <summary>
        /// Starts tooltips only at phase index 0. Texts are cached before the scene ends and the
        /// tooltips begin.
        /// </summary>
        private void Tutorial_Ready()
        {
            if (TutorialManager.Instance.currentPhase == 0)
            {
                GUIController.Instance.TutorialTextCache.SetTextForCaching(readyTooltips);
                TutorialManager.Instance.EndScene(); 
                TutorialManager.Instance.StartTooltips(new List<TutorialManager.TutorialInfo>[] { readyTooltips });
            }
            else
            {
                return;
            }
        }

        /// <summary>
        /// Same sequence as Tutorial_Ready, but with the hell-mode tooltip list.
        /// </summary>
        private void Tutorial_HellReady()
        {
            if (TutorialManager.Instance.currentPhase == 0)
            {
                GUIController.Instance.TutorialTextCache.SetTextForCaching(HellModeTooltips);
                TutorialManager.Instance.EndScene();
                TutorialManager.Instance.StartTooltips(new List<TutorialManager.TutorialInfo>[] { HellModeTooltips });
            }
            else
            {
                return;
            }
        }

        /// <summary>
        /// Public entry that moves the tutorial to its next phase.
        /// </summary>
        public void Tutorial_EndEvent()
        {
            TutorialManager.Instance.NewNextPhase();
        }

        /// <summary>
        /// Called by OnListSelectedFriendChanged. It acts only during NORMAL_READY.
        /// </summary>
        private void ResumeTutorial()
        {
            // 튜토리얼 실행중이면
            if (TutorialManager.Instance != null && TutorialManager.Instance.currenPhaseType == TutorialManager.PhaseType.NORMAL_READY)
            {
                TutorialManager.Instance.ResumeTooltips();
            }
        }

        /// <summary>
        /// Called after a successful game start from either button. It advances only the
        /// normal-ready tutorial.
        /// </summary>
        private void NextTutorialPhaseFromReady()
        {
            // 튜토리얼 실행중이면
            if (TutorialManager.Instance != null && TutorialManager.Instance.currenPhaseType == TutorialManager.PhaseType.NORMAL_READY)
            {
                TutorialManager.Instance.NewNextPhase();
            }
        }

        /// <summary>
        /// While the hell-ready tutorial runs and BestStage qualifies, this advances, skips and
        /// moves to IN_GAME_HELL. While any other phase is active, that phase is skipped and
        /// IN_GAME_HELL is set if checkPhaseType allows it. Without a TutorialManager nothing
        /// happens.
        /// </summary>
        private void NextTutorialPhaseFromHellReady()
        {
            if (TutorialManager.Instance != null && TutorialManager.Instance.currenPhaseType == TutorialManager.PhaseType.HELLMODE_READY)
            {
                // 일반 모드 튜토리얼 클리어했으면
                if (ModelManager.Instance.SettingStorage.UserRecord.BestStage > hellModeOpenCondition - 1)
                {
                    TutorialManager.Instance.NewNextPhase();
                    TutorialManager.Instance.NewSkipPhase();
                    TutorialManager.Instance.setPhaseType(TutorialManager.PhaseType.IN_GAME_HELL);                
                }                
            }
            else if (TutorialManager.Instance != null)
            {
                TutorialManager.Instance.NewSkipPhase();
                if (TutorialManager.Instance.checkPhaseType(TutorialManager.PhaseType.IN_GAME_HELL))
                {
                    TutorialManager.Instance.setPhaseType(TutorialManager.PhaseType.IN_GAME_HELL);                
                }
            }

        }

        #endregion
#endregion

        /// <summary>
        /// Selects the first friend, in list order, that is ApSendable or whose UserId starts with
        /// T3. In offline mode it searches getNpcFriend(false) instead of Friends. If no friend
        /// qualifies, SelectedFriend is left unchanged.
        /// </summary>
        private void SetLatestFriend()
        {
	
			List<FriendModel> friends = null;

            if (OfflineManager.Instance.IsOfflineMode)
			{
            	friends = ModelManager.Instance.FriendsStorage.getNpcFriend(false);
			}
            else
			{
            	friends = ModelManager.Instance.FriendsStorage.Friends;
			}

            foreach(FriendModel friend in friends) 
			{
                // Substring(0, 2) throws for ids shorter than two characters unless ApSendable is
                // already true, because || short-circuits.
                if (friend.ApSendable || friend.UserId.Substring(0, 2).Equals("T3")) 
				{
                    ModelManager.Instance.SettingStorage.SelectedFriend = friend.UserId;
                    break;
                }
            }
        }
    }
}
