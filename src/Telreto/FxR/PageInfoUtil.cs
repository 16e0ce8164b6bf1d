/*
 * Server-backed loaders for game screens: each builds a Hashtable of request parameters (always
 * including the user's UID) and hands it to a private Load. Load shows a loading overlay, calls an
 * ApiManager processor, closes all overlay panels in both outcomes, then runs the caller's
 * callback or routes the error to ErrorHandleUtil. LoadShopInfo maps a shop type string to a
 * numeric product type. InventoryAdd chains a capacity check, a shop load, a confirm popup, a
 * purchase call and a success alert before running its optional callback.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Telreto.FxR;
using Telreto.FxR.Api;
using Telreto.FxR.GUI;
using Telreto.FxR.Common;

namespace Telreto.FxR
{
	internal static class PageInfoUtil
	{
		/// <summary>
		/// Wraps onSucceed so the product list request runs first; the wrapper runs only after Load
		/// has already closed the overlays.
		/// </summary>
		public static void LoadShopInfo(string type, Action onSucceed)
		{
			Debug.Log ("is loadshopinfo type : " + type);
			Action onSucceedPriceUpdateAction = delegate() {
				ShopStorage shopStorage = ModelManager.Instance.ShopStorage;
				if(ModelManager.Instance.SettingStorage.IsDebug){
					// Logs only when the debug setting is on.
					Debug.Log("need marketdata: " + shopStorage.NeedMarketData());
				}
				// Both branches call onSucceed. The cash branch, when market data is needed, also
				// closes every overlay panel first.
				if(shopStorage.NeedMarketData() && type == "cash") {
					GUIController.Instance.CloseEntityAllOverlayPanels ();
					onSucceed();
				}
				else {
					onSucceed();
				}
				return;
			};
			
			string textKey = "shop_" + type;
            
			int ProductType;
			
			// Maps the type to a product type; for example "ap" gives 3, and any unlisted string,
			// including a misspelling, falls back to 0, the same as "money".
			if(type == "money")
			{
				ProductType=0;
			}
			else if(type == "cash")
			{
				ProductType=1;
			}
			else if(type == "item")
			{
				ProductType=2;
			}
			else if(type == "ap")
			{
				ProductType=3;
			}
			else if(type == "gotcha")
			{
				ProductType=4;
			}
			else if(type == "coolrefresh")
			{
				ProductType=5;
			}
			else if(type == "invenAddWeapon")
			{
				ProductType=6;
			}
			else if(type == "invenAddCharacter")
			{
				ProductType=7;
			}
			else
			{
				ProductType=0; 
			}	
			string procKey;
			Hashtable hashtable;
			string textKey1;
			string textKey2;
			hashtable = new Hashtable ();
			hashtable.Add ("UID", ModelManager.Instance.UserDataStorage.UID);
			hashtable.Add ("ProductType", ProductType);
			procKey = "ReqProductListProcessor";
			textKey1 = "Shop.ShopInfoLoading";
			textKey2 = "Shop.ShopInfoLoadFailedPopup";
			// Argument order follows Load's parameters: processor, failure text key, loading text
			// key, then the request data.
			Load (onSucceedPriceUpdateAction, procKey, textKey2, textKey1, hashtable);	
		}


        // 인벤토리 추가를 진행한다.(캐릭터or무기)
        //무기인벤추가,캐릭터인벤추가,
		public static void InventoryAdd (InventoryType type ,Action successAction = null)
		{
			//캐릭터
			if(type == InventoryType.character)
			{
				// When the character inventory is already full, only the max popup is shown, with
				// an empty callback, and no shop or purchase request is made.
				if(OfflineManager.Instance.IsCharacterInventoryCountMax == true){
					string Title = TextManager.Instance["Inventory.InvenMaxPopup.Title"];
					// The localized inventory type name fills the {0} placeholder of the contents
					// text.
					string Message = string.Format(TextManager.Instance["Inventory.InvenMaxPopup.Contents"],(TextManager.Instance["Inventory.InvenTypeChar"]));	
	
					PopupUtil.ShowAlertPopup(Title, Message, delegate(){});
					return;
				}
				// Loads product type 7 first, so the product read below comes from data that this
				// load has just fetched.
				LoadShopInfo ("invenAddCharacter", delegate() {
					
					string PopTitle = string.Format(TextManager.Instance["Inventory.InvenAddPopup.Title"],(TextManager.Instance["Inventory.InvenTypeChar"]));
					string PopMessage = string.Format(TextManager.Instance["Inventory.InvenAddPopup.Contents"],(TextManager.Instance["Inventory.InvenTypeChar"]));
					
					// Looks up the extension product by its fixed key in the character-inventory
					// product table.
					ShopStorage.ProductInfo Product = ModelManager.Instance.ShopStorage.CharacterInvenAddProducts["character_inven_extend"];
					
					// The confirm callback shows the purchase overlay before calling the API, and
					// both outcome handlers close it again.
					PopupUtil.ShowCustomPopup(PopTitle, PopMessage," x "+ Product.Price.ToString(), delegate(){
						PopupUtil.ShowLoadingOverlayPopupTextKey("Shop.ShopPurchaseProcessing");
						
						// Sends the user id, the current Ruby value held by OfflineManager, and
						// the product index.
						ApiManager.Instance.CallApi("ReqProductPurchaseProcessor", new Hashtable(){
							{"UID", ModelManager.Instance.UserDataStorage.UID},
							{"Ruby", OfflineManager.Instance.Ruby},
							{"ProductIdx", Product.ProductIdx}
						}, delegate (Hashtable datas) {
							GUIController.Instance.CloseEntityAllOverlayPanels();
							
							string SucceedTitle = string.Format(TextManager.Instance["Inventory.InvenAddSucceedPopup.Title"],(TextManager.Instance["Inventory.InvenTypeChar"]));
							string SucceedMessage = string.Format(TextManager.Instance["Inventory.InvenAddSucceedPopup.Contents"],(TextManager.Instance["Inventory.InvenTypeChar"]));
							
							// successAction runs only from the success alert's okay action, so
							// only after the user dismisses that alert, and only if it is
							// non-null.
							PopupUtil.ShowAlertPopup(SucceedTitle, SucceedMessage, delegate(){
								if(successAction != null){
									successAction();
								}
							});
						}, delegate (int code, string message, Hashtable param) {
							GUIController.Instance.CloseEntityAllOverlayPanels();
			
							// A payment shortfall gets its own handler with "crystal"; every other
							// code goes to the general API error handler.
							if(code == ApiManager.NOT_ENOUGH_PAYMENT)
							{
								ErrorHandleUtil.Call_NOT_ENOUGH_PAYMENT("crystal");
							}
							else
							{
								ErrorHandleUtil.ApiErrorHandler(code, message, param);
							}
							return;
						});
					});
				});
			}
			//무기
			else
			{
				// Any type other than character lands here, so this branch repeats the character
				// flow with the weapon count limit, text and product table.
				if(OfflineManager.Instance.IsWeaponInventoryCountMax== true){
					string Title = TextManager.Instance["Inventory.InvenMaxPopup.Title"];
					string Message = string.Format(TextManager.Instance["Inventory.InvenMaxPopup.Contents"],(TextManager.Instance["Inventory.InvenTypeWep"]));	
				
					PopupUtil.ShowAlertPopup(Title, Message, delegate(){});
					return;
				}
				LoadShopInfo ("invenAddWeapon", delegate() {
					
					string PopTitle = string.Format(TextManager.Instance["Inventory.InvenAddPopup.Title"],(TextManager.Instance["Inventory.InvenTypeWep"]));
					string PopMessage = string.Format(TextManager.Instance["Inventory.InvenAddPopup.Contents"],(TextManager.Instance["Inventory.InvenTypeWep"]));
					
					// Same lookup as the character branch, but the key is "weapon_inven_extend" in
					// the weapon-inventory table.
					ShopStorage.ProductInfo Product = ModelManager.Instance.ShopStorage.WeaponInvenAddProducts["weapon_inven_extend"];
					
					PopupUtil.ShowCustomPopup(PopTitle, PopMessage," x "+ Product.Price.ToString(), delegate(){
						PopupUtil.ShowLoadingOverlayPopupTextKey("Shop.ShopPurchaseProcessing");
						
						ApiManager.Instance.CallApi("ReqProductPurchaseProcessor", new Hashtable(){
							{"UID", ModelManager.Instance.UserDataStorage.UID},
							{"Ruby", OfflineManager.Instance.Ruby},
							{"ProductIdx", Product.ProductIdx}
						}, delegate (Hashtable datas) {
							GUIController.Instance.CloseEntityAllOverlayPanels();
							
							string SucceedTitle = string.Format(TextManager.Instance["Inventory.InvenAddSucceedPopup.Title"],(TextManager.Instance["Inventory.InvenTypeWep"]));
							string SucceedMessage = string.Format(TextManager.Instance["Inventory.InvenAddSucceedPopup.Contents"],(TextManager.Instance["Inventory.InvenTypeWep"]));
							
							PopupUtil.ShowAlertPopup(SucceedTitle, SucceedMessage, delegate(){
								if(successAction != null){
									successAction();
								}
							});
						}, delegate (int code, string message, Hashtable param) {
							GUIController.Instance.CloseEntityAllOverlayPanels();
							
							if(code == ApiManager.NOT_ENOUGH_PAYMENT)
							{
								ErrorHandleUtil.Call_NOT_ENOUGH_PAYMENT("crystal");
							}
							else
							{
								ErrorHandleUtil.ApiErrorHandler(code, message, param);
							}
							return;
						});
					});
				});	
			}

		}
		
		
		
		
		/// <summary>
		/// Requests invited friends with Min and Max both 0.
		/// </summary>
		public static void LoadInviteInfo (Action onSucceed)
		{
			Hashtable sendHashtable = new Hashtable ();
			sendHashtable.Add ("UID", ModelManager.Instance.UserDataStorage.UID);
			sendHashtable.Add ("FriendType", (int)FriendsStorage.FriendsType.INVITED_FRIEND);
			sendHashtable.Add ("Min", 0);
			sendHashtable.Add ("Max", 0);
			Load (onSucceed, "ReqFriendInfoProcessor", "Invite.InviteInfoLoadingFailedPopup", "Invite.InviteInfoLoading", sendHashtable);
		}
		
		public static void LoadQuestInfo(Action onSucceed)
		{
			Hashtable sendHashtable = new Hashtable ();
			sendHashtable.Add ("UID", ModelManager.Instance.UserDataStorage.UID);
			// The request always sends quest Type 0.
			sendHashtable.Add ("Type", 0);
			Load (onSucceed, "ReqQuestPrecessor", "Quest.QuestInfoLoadFailedPopup", "Quest.QuestInfoLoading", sendHashtable);
		}
		
		public static void LoadRecommendInfo (Action onSucceed, int count)
		{
			Hashtable sendHashtable = new Hashtable ();
			sendHashtable.Add ("UID", ModelManager.Instance.UserDataStorage.UID);
			sendHashtable.Add ("FriendType", (int)FriendsStorage.FriendsType.RECOMMEND_FRIEND);
			sendHashtable.Add ("Min", 0);
			// count is sent as Max with Min 0, so it sets the upper bound of the
			// recommended-friend list.
			sendHashtable.Add ("Max", count);
			Load (onSucceed, "ReqFriendInfoProcessor", "Invite.InviteInfoLoadingFailedPopup", "Invite.InviteInfoLoading", sendHashtable);
		}

		public static void LoadApSendCooltime(Action onSucceed)
		{
			Hashtable sendHashtable = new Hashtable ();
			sendHashtable.Add("UID",ModelManager.Instance.UserDataStorage.UID);
			// Requests the cooldown for all booked friends but reuses the invite loading and
			// failure text keys.
			sendHashtable.Add("FriendType", (int)FriendsStorage.FriendsType.BOOKED_FRIEND_ALL);
			
			Load (onSucceed, "ReqApSendCooltimeProcessor", "Invite.InviteInfoLoadingFailedPopup", "Invite.InviteInfoLoading", sendHashtable);
		}
		
		public static void LoadGotchaInfo (Action onSucceed)
		{
			Hashtable sendHashtable = new Hashtable ();
			sendHashtable.Add ("UID", ModelManager.Instance.UserDataStorage.UID);
			Load (onSucceed, "ReqLoadGotchaTableProcessor", "Gotcha.GotchaInfoLoadFailedPopup", "Gotcha.GotchaInfoLoading", sendHashtable);
		}
		
		public static void LoadGuidebookInfo (Action onSucceed)
		{
			return;

		}
		
		
		public static void ForceLoadGotchaInfo (Action onSucceed)
		{
			// Removes seven gotcha cache keys from ApiManager's cache and then runs the normal
			// gotcha load.
			MemoryKeyValueCache cache = ApiManager.Instance.Cache;
			cache.Remove ("GotchaTable");
			cache.Remove ("GotchaTicketPrice");
			cache.Remove ("GotchaCrystalPrice");
			cache.Remove ("GotchaRefreshPrice");
			cache.Remove ("GotchaMileageMax");
			cache.Remove ("GotchaMileage");
			cache.Remove ("GotchaLimitTime");
			LoadGotchaInfo (onSucceed);
		}
		
		public static void ForceLoadQuestInfo (Action onSucceed)
		{
			return;
		}
		
		public static void LoadMessageInfo (Action onSucceed)
		{
			MemoryKeyValueCache cache = ApiManager.Instance.Cache;
			// The post list cache entry is removed before every request.
			cache.Remove ("PostList");

			// Starts from CHAPacketInfo's base packet; Hashtable.Add throws ArgumentException if
			// that base packet already contains "UID".
			Hashtable sendHashtable = CHAPacketInfo.SendPacketInfo();		
			sendHashtable.Add("UID", ModelManager.Instance.UserDataStorage.UID);
			Load (onSucceed, "ReqPostListProcessor", "Message.MessageInfoLoadingFailedPopup", "Message.MessageInfoLoading", sendHashtable);
		}		
		
		public static void LoadOtherSlotInfo (Action onSucceed, string otherUID)
		{
			Hashtable sendHashtable = CHAPacketInfo.SendPacketInfo();		
			sendHashtable.Add("UID", ModelManager.Instance.UserDataStorage.UID);
			// Sends the other user's id as FriendUID next to the caller's own UID.
			sendHashtable.Add("FriendUID", otherUID);
			Load (onSucceed, "ReqFriendSlotInfoProcessor", "UserinformationMessage.UserInfoLoadingFailedPopup", "UserinformationMessage.UserInfoLoading", sendHashtable);
		}	
		
		public static void LoadDailyRewrad(Action onSucceed)
		{
			Hashtable sendHashtable = CHAPacketInfo.SendPacketInfo();		
			sendHashtable.Add("UID", ModelManager.Instance.UserDataStorage.UID);
			// The only loader here that passes a timeout, 5 seconds; it uses the network-failure
			// text key.
			Load (onSucceed, "ReqCheckLoginRewardProcessor", "Error.NetworkFailed", "DailyReward.DailyLogIn", sendHashtable, 5f);
		}	

		private static void Load (Action onSucceed, string prockey, string failtextkey, string loadingkey)
		{
			// Forwards with no request data.
			Load (onSucceed, prockey, failtextkey, loadingkey, null);
		}
		
		
		private static void Load (Action onSucceed, string prockey, string failtextkey, string loadingkey, Hashtable hash)
		{
			// Order matters: the overlay opens before the call, and each callback closes all
			// overlay panels before running onSucceed or the error handler, so they run with no
			// overlay up.
			PopupUtil.ShowLoadingOverlayPopupTextKey (loadingkey);
			ApiManager.Instance.CallApi (prockey, hash, delegate(Hashtable datas) {
				GUIController.Instance.CloseEntityAllOverlayPanels();
				onSucceed();
			}, delegate(int code, string message, Hashtable param) {
				GUIController.Instance.CloseEntityAllOverlayPanels();
				ErrorHandleUtil.ApiErrorHandler(code, message, param);
			});
		}
		
		/// <summary>
		/// Same flow as the overload above, with timeout also passed to CallApi.
		/// </summary>
		private static void Load (Action onSucceed, string prockey, string failtextkey, string loadingkey, Hashtable hash, float timeout)
		{
			PopupUtil.ShowLoadingOverlayPopupTextKey (loadingkey);
			ApiManager.Instance.CallApi (prockey, hash, delegate(Hashtable datas) {
				GUIController.Instance.CloseEntityAllOverlayPanels ();
				onSucceed ();
			}, delegate(int code, string message, Hashtable param) {
				GUIController.Instance.CloseEntityAllOverlayPanels ();
				ErrorHandleUtil.ApiErrorHandler (code, message, param);
			}, timeout);
		}
	}
}
