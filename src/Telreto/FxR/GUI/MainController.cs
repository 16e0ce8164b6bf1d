/*
 * Drives the main screen. On Init it fills each inventory slot's hero and weapon labels, shows a
 * hero model at each view position, picks and starts a main-screen tutorial phase, and then runs a
 * chain of startup popups. The chain is a queue of popup methods: MainNotifyActions starts the
 * first one, and each popup method takes the next entry before opening and runs it when its popup
 * closes, or at once while a tutorial phase is active. Storage change events call InitMainview and
 * InitActors again, and OnDestroy removes those handlers. Button handlers open the inventory, shop
 * and help screens, swap adjacent slots through a server call, and quit the app.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using Telreto.FxR.Api;
using Telreto.FxR.Common;
using UnityEngine;
using Telreto.FxR.Util;

namespace Telreto.FxR.GUI {
	public class MainController : ControllerBase {

		/// <summary>
		/// Set in Init from the base view; most methods use it without a null check, so Init must
		/// run first.
		/// </summary>
		private MainView mainView;

		/// <summary>
		/// Startup popup chain built by MainNotifyActions. Each popup method takes the next entry
		/// from the head and runs it when its own popup closes, so the popups appear one at a time.
		/// </summary>
		private Queue<Action> actionItems = new Queue<Action>();
		/// <summary>
		/// Hero models returned by ShowHero, kept so that InitActors can hide them before it shows
		/// the current slots again.
		/// </summary>
		private List<SlotToActor> heroList = new List<SlotToActor>();

		[SerializeField]
		private string trainResultPath;
		
		[SerializeField]
		private string trainResultIconPath;

		[SerializeField]
		private string inventoryPopupPath;

		/// <summary>
		/// Tooltip lists run by the tutorial coroutines. The nickname and main lists start without
		/// button names; the Gotcha, Buildup and Quest lists pass their matching button-name lists
		/// as arrays.
		/// </summary>
		[SerializeField]
		private List<TutorialManager.TutorialInfo> nicknameTooltips;

		[SerializeField]
		private List<TutorialManager.TutorialInfo> mainTooltips;

		[SerializeField]
		private List<TutorialManager.TutorialInfo> GotchaTooltips;

		[SerializeField]
		private List<string> GotchaTooltipsButtons;

		[SerializeField]
		private List<TutorialManager.TutorialInfo> BuildupTooltips;

		[SerializeField]
		private List<string> BuildupTooltipsButtons;

		[SerializeField]
		private List<TutorialManager.TutorialInfo> QuestTooltips;

		[SerializeField]
		private List<string> QuestTooltipsButtons;

		// 카페 URL 
		private string cafeUrl;

		/// <summary>
		/// Set while a slot swap is in flight; OnSwapPressed ignores presses until
		/// StartCoroutineSwapEnd clears it after the server reply.
		/// </summary>
		private bool isSwapping;
		/// <summary>
		/// Set once by Exit, so repeated exit confirmations start only one quit coroutine.
		/// </summary>
		private bool isExiting;

		/// <summary>
		/// Wires up the main screen, and the order matters. Labels and hero models are built before
		/// the tutorial check, and StartTutorial runs before MainNotifyActions, so each queued
		/// popup method sees any tutorial phase already chosen and passes straight through.
		/// </summary>
		public override void Init(EntityMetaData metadata)
		{
			base.Init(metadata);
			
			this.mainView = this.view as MainView;
			
			UserDataStorage usd = ModelManager.Instance.UserDataStorage;
			if (usd != null)
			{
				// Both handlers stay subscribed until OnDestroy, so any user data change rebuilds
				// the slot labels and the hero models.
				usd.UserDataChangedEvent += InitMainview;
				usd.UserDataChangedEvent += InitActors;
			}
			
			PopupEntityMetaData ped = metadata as PopupEntityMetaData;

			// ConfigData "restart" or "result" marks a return to this screen. Only then may
			// MainNotifyActions queue the package shop or summon info popup.
			bool _bIsRestart = false;
			bool _bIsResult = false;

			if(ped != null) {
				_bIsRestart = ped.ConfigData.Equals("restart");
				_bIsResult = ped.ConfigData.Equals("result");
			}
			
			this.InitMainview();
			this.InitActors();
			this.StartTutorial();
			this.MainNotifyActions(_bIsRestart, _bIsResult);

			if(ModelManager.Instance.DailyRewardStorage.IsPossibleReceivedReward) {
				this.mainView.DailyRewardNotification.SetActive(true);
			} else {
				this.mainView.DailyRewardNotification.SetActive(false);
			}

			// The same handlers run for slot changes. OnSwapPressed detaches InitActors for the
			// length of a swap, and AfterSwap adds it back.
			if (ModelManager.Instance.InventoryStorage != null)
			{
				ModelManager.Instance.InventoryStorage.InventoryChangedForSlot += InitActors;
				ModelManager.Instance.InventoryStorage.InventoryChangedForSlot += InitMainview;
			}

			if(GUIController.Instance != null) {
				GUIController.Instance.IsFocusing = GUIController.FocusTo.Main;
				// CheckForProceed receives every entity close and itself filters for the nickname
				// popup.
				GUIController.Instance.EntityClosedEvent += CheckForProceed;
			}
			// Without a config_ui table the coupon button stays off, and cafeUrl keeps its
			// previous value, which is null on the first Init, so the cafe button is off too.
			bool _isCouponUI = false;
			MemoryKeyValueCache cache = ApiManager.Instance.Cache;
			if(cache["config_ui"] is Hashtable) {
				Hashtable _configUI = cache["config_ui"] as Hashtable;
				cafeUrl = _configUI["cafe_url"] as string;
				// Only the exact string "Y" turns the coupon button on; a missing key or any other
				// value turns it off.
				if(_configUI.ContainsKey("coupon") && _configUI["coupon"] as string == "Y") {
					_isCouponUI = true;
				}
				else {
					_isCouponUI = false;
				}
			}
			this.mainView.SetCouponButtonEnabled(_isCouponUI); // 001.공백
			this.mainView.SetCafeButtonEnabled(cafeUrl != null); // 002. 카페URL
			
			// Special gotcha starts hidden and is shown only when the cached config holds the
			// exact button value checked below.
			mainView.SetSpecialGotchaEnabled(false);

			// The tile select button is shown only in debug mode.
			mainView.SetTileSelectEnabled(ModelManager.Instance.TestStorage.IsDebug);

			if(cache["config_special_gotcha"] != null) {
				Hashtable all = cache["config_special_gotcha"] as Hashtable;
				if(all["special_gotcha_button"] != null) {
					string _cache = all["special_gotcha_button"] as string;
					if(_cache == "special_YG") {
						mainView.SetSpecialGotchaEnabled(true);
					}
				}
			}
			
		}

		/// <summary>
		/// Removes every handler Init added, checking each singleton and storage for null first.
		/// </summary>
		protected override void OnDestroy()
		{
			base.OnDestroy();
			
			if (ModelManager.Instance != null)
			{
				if (ModelManager.Instance.UserDataStorage != null)
				{
					ModelManager.Instance.UserDataStorage.UserDataChangedEvent -= InitActors;
					ModelManager.Instance.UserDataStorage.UserDataChangedEvent -= InitMainview;
				}
				
				if (ModelManager.Instance.InventoryStorage != null)
				{
					ModelManager.Instance.InventoryStorage.InventoryChangedForSlot -= InitActors;
					ModelManager.Instance.InventoryStorage.InventoryChangedForSlot -= InitMainview;
				}
			}

			if(GUIController.Instance != null) {
				GUIController.Instance.EntityClosedEvent -= CheckForProceed;
			}
		}

		/// <summary>
		/// Builds the startup popup queue and starts it. Delegate equality compares target and
		/// method, so each Contains check stops the same handler from being queued twice. Only the
		/// first entry runs here; the popup methods themselves pass control down the rest of the
		/// queue.
		/// </summary>
		private void MainNotifyActions(bool isRestart, bool isResult) {
			actionItems.Clear();

			if(OfflineManager.Instance.IsSummonStoneToMoney &&
				!actionItems.Contains(ShowSummonStoneToMoneyPopup)) {
				actionItems.Enqueue(ShowSummonStoneToMoneyPopup);
			}

			// The notice web view is queued only on a local-area network connection, and only
			// until the user closes it once, which sets IsViewNotice.
			if(ModelManager.Instance.SettingStorage.IsViewNotice == false && Application.internetReachability == NetworkReachability.ReachableViaLocalAreaNetwork &&
				!actionItems.Contains(ShowWebView)) {
				actionItems.Enqueue(ShowWebView);
			}

			if(OfflineManager.Instance.IsShowPromotionPopup &&
				!actionItems.Contains(ShowPromotionPopup)) {
				actionItems.Enqueue(ShowPromotionPopup);
			}

			if(ModelManager.Instance.PresentStorage.VoteItem &&
				!actionItems.Contains(ShowEventPopup)) {
				actionItems.Enqueue(ShowEventPopup);
			}

			// The local copy keeps the value read here even after the stored counter is reset
			// below, so the later checks still see it. Example: a stored 5 is reset to 0, but
			// packageOpenCount stays 5, and 5 % 5 == 0 queues the package shop. A stored 3 or 6
			// gives % 3 == 0 and queues summon info, and 0 queues neither.
			int packageOpenCount = FxRPlayerPrefs.GetInt("PackageShopOpenCheckCount");

			if(packageOpenCount >= 5) {
				FxRPlayerPrefs.SetInt("PackageShopOpenCheckCount", 0);
			}

			ModelManager.Instance.PackageStorage.setPackBuyCheck();

			if(!ModelManager.Instance.PackageStorage.IsAllSoldOut()) {
				if(isResult || isRestart) {
					if(packageOpenCount != 0 && packageOpenCount % 5 == 0 &&
						!actionItems.Contains(GetPackageShopPopup)) {
						actionItems.Enqueue(GetPackageShopPopup);
					}
				}
			}
			else {
				// Nothing is left to buy, so the package badge is hidden.
				mainView.PackageShopNotification.SetActive(false);
			}

			// Summon info is queued only on a return to this screen with a count that is a nonzero
			// multiple of 3; every other case clears SaleShopOpenAble.
			if((isResult || isRestart) && packageOpenCount != 0 && packageOpenCount % 3 == 0) {
				if(!actionItems.Contains(ShowSummonInfoPopup)) {
					actionItems.Enqueue(ShowSummonInfoPopup);
				}
			}
			else {
				//새로고침 시 세일 상점 팝업 안나오도록 수정
				ModelManager.Instance.ShopStorage.SaleShopOpenAble = false;
			}

			// Runs the head entry only. An empty queue shows no startup popup, but alarms still
			// start below.
			if(actionItems.Count != 0) {
				Action nextAction = actionItems.Dequeue();
				nextAction();
			}

			AlramPopupStart();
		}

		private void Start()
		{
			
		}
		
		/// <summary>
		/// Writes one label set per inventory slot, using the slot's position as the view index.
		/// </summary>
		private void InitMainview()
		{
			InventoryStorage inventoryStorage = ModelManager.Instance.InventoryStorage;
			
			for (int i = 0; i < inventoryStorage.SlotList.Count; i++)
			{
				SlotModel slotModel = inventoryStorage.SlotList[i];
				
				if (slotModel.ActorModel != null && mainView != null)
				{
					// Labels read "Lv.{level}{name}", with "+{reinforce}" added when reinforcement
					// is nonzero. For example, level 3 with reinforcement 2 gives "Lv.3", then the
					// localized "Hero.<id>.Name" text, then "+2"; with reinforcement 0 the "+2" is
					// left off.
					string heroName = string.Empty;
					string weaponName = string.Empty;
					
					if (slotModel.ActorModel != null)
					{
						if(slotModel.ActorModel.ReinforceVal != 0)
							heroName = string.Format("Lv.{0}{1}+{2}", slotModel.ActorModel.Level, TextManager.Instance["Hero." + slotModel.ActorModel.Id +".Name"], slotModel.ActorModel.ReinforceVal);
						else
							heroName = string.Format("Lv.{0}{1}", slotModel.ActorModel.Level, TextManager.Instance["Hero." + slotModel.ActorModel.Id +".Name"]);
					}
					
					// A slot with a hero but no weapon keeps an empty weapon label and hides the
					// weapon rank.
					if (slotModel.WeaponModel != null)
					{
						if(slotModel.WeaponModel.ReinforceVal != 0)
							weaponName = string.Format("Lv.{0}{1}+{2}", slotModel.WeaponModel.Level, TextManager.Instance["Weapon." + slotModel.WeaponModel.Id + ".Name"], slotModel.WeaponModel.ReinforceVal);
						else
							weaponName = string.Format("Lv.{0}{1}", slotModel.WeaponModel.Level, TextManager.Instance["Weapon." + slotModel.WeaponModel.Id + ".Name"]);
					}
					
					mainView.SetHeroName(i, heroName);
					mainView.SetHeroRank(i, slotModel.ActorModel.Rank);
					mainView.SetWeaponName(i, weaponName);
					
					if (slotModel.WeaponModel != null) {
						mainView.SetWeaponRank(i, slotModel.WeaponModel.Rank);
					} else {
						mainView.SetWeaponRank(i, false);
					}
					
					mainView.SetShadow(i, true);
					mainView.SetBoard(i, false);
				}
				else
				{
					// A slot without a hero shows the empty board and hides every label and rank.
					mainView.SetHeroName(i, false);
					mainView.SetShadow(i, true);
					mainView.SetBoard(i, true);
					mainView.SetHeroRank(i, false);
					mainView.SetWeaponName(i, false);
					mainView.SetWeaponRank(i, false);
				}
			}
		}

		/// <summary>
		/// Replaces the shown hero models. It hides every model from the last call, then shows one
		/// per view position from the slot with the same index, so SlotList needs at least as many
		/// entries as HeroPosition.
		/// </summary>
		private void InitActors()
		{
			InventoryStorage inventoryStorage = ModelManager.Instance.InventoryStorage;
			for(int i = 0; i < heroList.Count; i++) {
				GUIController.Instance.ActorWeaponPanel.HideHero(heroList[i]);
			}
			heroList.Clear();

			for(int i = 0; i < mainView.HeroPosition.Count; i++) {
				heroList.Add(GUIController.Instance.ActorWeaponPanel.ShowHero(inventoryStorage.SlotList[i], mainView.HeroPosition[i], 0.8f, 0, false));
			}
		}

		#region tutorial
		
		/// <summary>
		/// Yielding a plain float waits one frame, not one second, before StartTutorial runs.
		/// </summary>
		IEnumerator FirstStartTutorial() {
			yield return 1f;

			StartTutorial();
		}
		/// <summary>
		/// Chooses and starts the main-screen tutorial. A set tutorialBlock suppresses exactly one
		/// call and is then cleared. With no current phase, the first eligible phase in this order
		/// is set: MAIN_2 when online and the stored nickname is "NONE", then MAIN_1, Gotcha after
		/// at least 2 normal plays, Quest when GetStandbyPay for quests is above 0, and Buildup
		/// with 5 or more actors. The current phase then picks which tooltip coroutine starts.
		/// </summary>
		void StartTutorial()
		{
			if(TutorialManager.Instance != null) {
				if(TutorialManager.Instance.tutorialBlock) {
					TutorialManager.Instance.tutorialBlock = false;
					return;
				}

				if(TutorialManager.Instance.currenPhaseType == TutorialManager.PhaseType.NONE) {
					if(TutorialManager.Instance.checkPhaseType(TutorialManager.PhaseType.MAIN_2)
						&& Application.internetReachability != NetworkReachability.NotReachable
						&& OfflineManager.Instance.LoadNickName().Equals("NONE")) {
						TutorialManager.Instance.setPhaseType(TutorialManager.PhaseType.MAIN_2);
					}
					else if(TutorialManager.Instance.checkPhaseType(TutorialManager.PhaseType.MAIN_1)) {
						TutorialManager.Instance.setPhaseType(TutorialManager.PhaseType.MAIN_1);
					}
					else if(TutorialManager.Instance.checkPhaseType(TutorialManager.PhaseType.MAIN_Gotcha) && ModelManager.Instance.SettingStorage.UserRecord.NormalPlayCount >= 2) {
						TutorialManager.Instance.setPhaseType(TutorialManager.PhaseType.MAIN_Gotcha);
                    }
					else if(TutorialManager.Instance.checkPhaseType(TutorialManager.PhaseType.MAIN_Quest) && ModelManager.Instance.QuestStorage.GetStandbyPay(QuestType.Quest) > 0) {
						TutorialManager.Instance.setPhaseType(TutorialManager.PhaseType.MAIN_Quest);
					}
					else if(TutorialManager.Instance.checkPhaseType(TutorialManager.PhaseType.MAIN_Buildup) && ModelManager.Instance.InventoryStorage.Actors.Count >= 5) {
						TutorialManager.Instance.setPhaseType(TutorialManager.PhaseType.MAIN_Buildup);
					}
				}
				
				if(TutorialManager.Instance.currenPhaseType == TutorialManager.PhaseType.MAIN_1)
				{
					StartCoroutine(Tutorial_Main1());
				}
				else if(TutorialManager.Instance.currenPhaseType == TutorialManager.PhaseType.MAIN_2)
				{
					StartCoroutine(Tutorial_Main2());
				}
				else if(TutorialManager.Instance.currenPhaseType == TutorialManager.PhaseType.MAIN_Gotcha)
                {
					//main_gotcha
					StartCoroutine(Tutorial_Main_Gotcha());
				}
				else if(TutorialManager.Instance.currenPhaseType == TutorialManager.PhaseType.MAIN_Buildup)
				{
					//main_buildup
					StartCoroutine(Tutorial_Main_Buildup());
				}
				else if(TutorialManager.Instance.currenPhaseType == TutorialManager.PhaseType.MAIN_Quest)
				{
					//main_quest
					StartCoroutine(Tutorial_Main_Quest());
				}
			}
		}

		/// <summary>
		/// Each tutorial coroutine waits one frame, then starts its tooltips only when the phase is
		/// at step 0, caching the tooltip texts first.
		/// </summary>
		IEnumerator Tutorial_Main1()
		{
			yield return 1f;

			if (TutorialManager.Instance.currentPhase != 0)
			{

			}
			else
			{
				GUIController.Instance.TutorialTextCache.SetTextForCaching(mainTooltips);
				TutorialManager.Instance.EndScene();
				TutorialManager.Instance.StartTooltips(new List<TutorialManager.TutorialInfo>[] { mainTooltips }, null);
			}
		}

		IEnumerator Tutorial_Main2()
		{
			yield return 1f;

			if (TutorialManager.Instance.currentPhase != 0)
			{

			}
			else
			{
				GUIController.Instance.TutorialTextCache.SetTextForCaching(nicknameTooltips);
				TutorialManager.Instance.EndScene();
				TutorialManager.Instance.StartTooltips(new List<TutorialManager.TutorialInfo>[] { nicknameTooltips }, null);
			}
		}

		IEnumerator Tutorial_Main_Gotcha()
		{
			yield return 1f;

			if (TutorialManager.Instance.currentPhase != 0)
			{

			}
			else
			{
				GUIController.Instance.TutorialTextCache.SetTextForCaching(GotchaTooltips);
				TutorialManager.Instance.EndScene();
				TutorialManager.Instance.StartTooltips(new List<TutorialManager.TutorialInfo>[] { GotchaTooltips }, GotchaTooltipsButtons.ToArray());
			}
		}

		IEnumerator Tutorial_Main_Buildup()
		{
			yield return 1f;

			if (TutorialManager.Instance.currentPhase != 0)
			{

			}
			else
			{
				GUIController.Instance.TutorialTextCache.SetTextForCaching(BuildupTooltips);
				TutorialManager.Instance.EndScene();
				TutorialManager.Instance.StartTooltips(new List<TutorialManager.TutorialInfo>[] { BuildupTooltips }, BuildupTooltipsButtons.ToArray());
			}
		}

		IEnumerator Tutorial_Main_Quest()
		{
			yield return 1f;

			if (TutorialManager.Instance.currentPhase != 0)
			{

			}
			else
			{
				GUIController.Instance.TutorialTextCache.SetTextForCaching(QuestTooltips);
				TutorialManager.Instance.EndScene();
				TutorialManager.Instance.StartTooltips(new List<TutorialManager.TutorialInfo>[] { QuestTooltips }, QuestTooltipsButtons.ToArray());
			}
		}

		/// <summary>
		/// Called after every swap press. In the MAIN_1 phase it advances to the next phase and
		/// checks again which tutorial to start.
		/// </summary>
		void ToReadyTutorialFromParty3()
		{
			if(TutorialManager.Instance != null && TutorialManager.Instance.currenPhaseType == TutorialManager.PhaseType.MAIN_1 ) {
				TutorialManager.Instance.NewNextPhase();
				StartTutorial();
			}
		}

		/// <summary>
		/// Okay and Cancel share one callback, so closing the nickname popup either way skips
		/// MAIN_1 when that phase is still eligible and runs the tutorial check again.
		/// </summary>
		void OpenNicknamePopupPanel() {
			Action callback = () => {
				if(TutorialManager.Instance.checkPhaseType(TutorialManager.PhaseType.MAIN_1)) {
					TutorialManager.Instance.NewSkipPhase();
					StartTutorial();
				}
			};
			GUIController.Instance.OpenEntityPopup("Popup/NicknamePopupPanel2", new PopupEntityMetaData() {
				Title = TextManager.Instance["Settings.UserIdSettingAdd.Title"],
				SubMessage = TextManager.Instance["Settings.UserIdSettingAdd.Contents2"],
				OkayAction = callback,
				CancelAction = callback
			});
		}

		public void Tutorial_EndEvent() {
			TutorialManager.Instance.NewSkipPhase();
			StartTutorial();
		}
		
		/// <summary>
		/// Advances the nickname tutorial only when the closed entity is the nickname popup, a
		/// tutorial is running and the phase is MAIN_2. Closing any other entity does nothing here.
		/// </summary>
		private void CheckForProceed(string closed) {
			if(TutorialManager.Instance != null && TutorialManager.Instance.Phase != TutorialManager.TutorialPhase.NOTUTORIAL && closed.Equals("NicknamePopupPanel2") &&
				TutorialManager.Instance.currenPhaseType == TutorialManager.PhaseType.MAIN_2) {
				TutorialManager.Instance.NewSkipPhase();
				StartTutorial();
			}
		}
		#endregion

		#region popup

		/// <summary>
		/// Popup methods share one pattern. They take the next queued action first. If a tutorial
		/// phase is active, they run that action at once and show nothing; otherwise they show the
		/// popup and run the action when it closes.
		/// </summary>
		void ShowEventPopup()
		{
			Action nextAction = null;

			if (actionItems.Count != 0) {
				nextAction = actionItems.Dequeue();
			}

			if(TutorialManager.Instance.currenPhaseType != TutorialManager.PhaseType.NONE) {
				if(nextAction != null) {
					nextAction();
				}
				
				return;
			}
			
			// Clearing VoteItem keeps MainNotifyActions from queueing this popup again.
			ModelManager.Instance.PresentStorage.VoteItem = false;
			
			GUIController.Instance.OpenEntityPopup("Popup/EventNotyPopup/EventNotyPopupPanel",
			                                       new PopupEntityMetaData(){
				OkayAction = nextAction,
			});	
		}

		void ShowGlobalRankingPopup()
		{
			Action nextAction = null;
			if (actionItems.Count != 0)
			{
				nextAction = actionItems.Dequeue();
				
			}
		}

		void ShowAlretGlobalRankingPopup()
		{
			Action nextAction = null;
			if (actionItems.Count != 0)
			{
				nextAction = actionItems.Dequeue();
			}
		}

		void ShowWeeklyRankingPopup()
		{
			Action nextAction = null;
			if (actionItems.Count != 0)
			{
				nextAction = actionItems.Dequeue();
			}
		}

		/// <summary>
		/// Needs a network connection and a reward ready to claim. The badge is hidden before the
		/// load. The reward popup opens only if the loaded Progress is nonzero; otherwise an error
		/// alert shows.
		/// </summary>
		void OnDailyRewardPressed() {
			if(Application.internetReachability != NetworkReachability.NotReachable) {
				if(ModelManager.Instance.DailyRewardStorage != null) {
					if(ModelManager.Instance.DailyRewardStorage.IsPossibleReceivedReward) {
						mainView.DailyRewardNotification.SetActive(false);
						// 데일리리워드 콘텐츠를 불러옵니다.
						PageInfoUtil.LoadDailyRewrad(
							() =>
							{
								// 데일리리워드 콘텐츠를 회신 받은 경우
								if (ModelManager.Instance.DailyRewardStorage.Progress != 0)
								{
									GUIController.Instance.OpenEntityPopup("Popup/RewardPopupPanel",
									                                       new PopupEntityMetaData(){
																				Title = TextManager.Instance["DailyReward.Title"],
																				SoundType = SoundType.GOOD_POPUP.ToString(),
									                                       });

								}
								else
								{
									PopupUtil.ShowSimpleAlert("Error.DailyRewardError");
								}
							});
					}
					else {
						//받을 수 있는 리워드가 없음, 잘못된 심플 얼럿
						PopupUtil.ShowSimpleAlert("Error.DailyRewardError");
					}
				}
			}
			else {
				PopupUtil.ShowSimpleAlert("Error.DailyRewardFailed");;
			}
		}

		void ShowSummonStoneToMoneyPopup()
		{
			Action nextAction = null;
			
			if (actionItems.Count != 0)
			{
				nextAction = actionItems.Dequeue();
			}
			
			if(TutorialManager.Instance.currenPhaseType != TutorialManager.PhaseType.NONE) {
				if(nextAction != null) {
					nextAction();
				}

				return;
			}
			
			string title = TextManager.Instance["Error.SummonStoneTransformPopup.Title"];
			// The four arguments fill placeholders {0} to {3} of the localized text in this order,
			// so reordering them changes the message.
			string message = string.Format(TextManager.Instance["Error.SummonStoneTransformPopup.Contents"],
			                                           OfflineManager.Instance.SummonStoneRubyCount,
			                                           OfflineManager.Instance.SummonStoneRubyToRuby,
			                                           OfflineManager.Instance.SummonStoneGoldCount,															
			                                           OfflineManager.Instance.SummonStoneGoldToCrystal);
			// The chain continues from the alert's close callback.
			PopupUtil.ShowAlertPopup(title, message, () => 
			                      {
				if (nextAction != null)
				{
					nextAction();
				}
			});		
		}
		
		void ShowWebView()
		{
			Action nextAction = null;
			if (actionItems.Count != 0)
			{
				nextAction = actionItems.Dequeue();
			}

			if(TutorialManager.Instance.currenPhaseType != TutorialManager.PhaseType.NONE) {
				if(nextAction != null) {
					nextAction();
				}
				
				return;
			}

			// Only closing the notice continues the chain, and it also sets IsViewNotice, so later
			// startups do not queue the notice again.
			GUIController.Instance.OpenEntityPopup("Popup/GreeWebviewPopup/NoticePopupPanel",
			                                       new PopupEntityMetaData(){
				SoundType = SoundType.GOOD_POPUP.ToString(),
				CancelAction = () => {
					ModelManager.Instance.SettingStorage.IsViewNotice = true;
					
					if (nextAction != null) {
						nextAction();
					}
				}
												
			});
		}
		
		void GetPackageShopPopup()
		{
			Action nextAction = null;

			if (actionItems.Count != 0)	{
				nextAction = actionItems.Dequeue();
			}

			if(TutorialManager.Instance.currenPhaseType != TutorialManager.PhaseType.NONE) {
				if(nextAction != null)
					nextAction();
				
				return;
			}

			// Opening the package shop resets the counter that MainNotifyActions checks for
			// multiples of 5.
			FxRPlayerPrefs.SetInt("PackageShopOpenCheckCount", 0);

			GUIController.Instance.OpenEntityPopup("Popup/PackageShopPopup/PackageShopPopupPanel",
			                                       new PopupEntityMetaData(){
				CancelAction = () =>
				{
					
					if(nextAction != null)
						nextAction();
				}
			});
		}

		/// <summary>
		/// Opens one sale shop chosen by SetSaleShopIndex, clearing SaleShopOpenAble first so it
		/// opens once per session. Indexes 0 and 2 load shop data ("cash" or "money") before
		/// opening the shop popup; 1 and 3 open the same panel at tab 0 or 2. Any other index opens
		/// nothing, and the queued action is not run.
		/// </summary>
		void GetSaleShopPopup()
		{
			Action nextAction = null;
			
			if (actionItems.Count != 0)
			{
				nextAction = actionItems.Dequeue();
			}

			if(TutorialManager.Instance.currenPhaseType != TutorialManager.PhaseType.NONE) {
				if(nextAction != null)
					nextAction();
				
				return;
			}

			//이번세션에서 한번만 호출 보장을 위해 false 처리
			ModelManager.Instance.ShopStorage.SaleShopOpenAble = false;

			ModelManager.Instance.ShopStorage.SetSaleShopIndex();

			//0: 크리스탈 충전소,
			//1: 추첨박스
			//2: 토큰 충전소
			//3: 티켓 충전소

			if(ModelManager.Instance.ShopStorage.SaleShopIndex == 0) {
				EntityMetaData popupCacheBack = new PopupEntityMetaData(){
					PressedPlus = "crystal",
					CancelAction = () =>
					{
					if(nextAction != null)
						nextAction();
					},
					SoundType = SoundType.NORMAL_POPUP.ToString()
				};

				PageInfoUtil.LoadShopInfo( "cash",
				                          () =>
				                          {
					GUIController.Instance.OpenEntityShopPopup(popupCacheBack);
				});
			}
			else if(ModelManager.Instance.ShopStorage.SaleShopIndex == 1) {
				Action closeAction = () =>
				{
					if(nextAction != null)
						nextAction();
				};

				// This panel takes its tab and close callback as keyed entries, not as the
				// CancelAction property.
				EntityMetaData popupMeta = new PopupEntityMetaData()
				{
					{ "TapPos", 0 },
					{ "cancel_action", closeAction }
				};		
				GUIController.Instance.OpenEntityPopup("Popup/SmShopPopupPanel", popupMeta);
			}
			else if(ModelManager.Instance.ShopStorage.SaleShopIndex == 2) {
				EntityMetaData popupCacheBack = new PopupEntityMetaData(){
					PressedPlus = "ruby2",
					CancelAction = () =>
					{
					if(nextAction != null)
						nextAction();
					},
					SoundType = SoundType.NORMAL_POPUP.ToString()
				};
				
				PageInfoUtil.LoadShopInfo( "money",
				                          () =>
				                          {
					GUIController.Instance.OpenEntityShopPopup(popupCacheBack);
				});
			}
			else if(ModelManager.Instance.ShopStorage.SaleShopIndex == 3) {
				Action closeAction = () =>
				{
					if(nextAction != null)
						nextAction();
				};
				
				EntityMetaData popupMeta = new PopupEntityMetaData()
				{
					{ "TapPos", 2 },
					{ "cancel_action", closeAction }
				};
				GUIController.Instance.OpenEntityPopup("Popup/SmShopPopupPanel", popupMeta);
			}
		}

		void ShowSummonInfoPopup()
		{
			Action nextAction = null;
			
			if (actionItems.Count != 0)	{
				nextAction = actionItems.Dequeue();
			}

			if(TutorialManager.Instance.currenPhaseType != TutorialManager.PhaseType.NONE) {
				if(nextAction != null)
					nextAction();
				
				return;
			}

			GUIController.Instance.OpenEntityPopup("Popup/SummonInfoPopup/SummonInfoPopPanel", new PopupEntityMetaData(){
				Title = TextManager.Instance["Main.StableLabels.ServiceGuide"],
				SoundType = SoundType.NORMAL_POPUP.ToString()
			});	
		}

		void ShowPromotionPopup()
		{
			Action nextAction = null;

			if (actionItems.Count != 0)
			{
				nextAction = actionItems.Dequeue();
			}
			
			if(TutorialManager.Instance.currenPhaseType != TutorialManager.PhaseType.NONE) {
				if(nextAction != null)
					nextAction();
				
				return;
			}

			PopupEntityMetaData popupMeta = new PopupEntityMetaData()
			{
				Title = TextManager.Instance["Message.CouponRewardMessagePopup.Title"],
				Message = TextManager.Instance["Message.CouponRewardMessagePopup.Contents"],
				SoundType = SoundType.NORMAL_POPUP.ToString(),
				Style = AlertPopupType.SINGLE.ToString(),
				OkayAction = () =>
				{
					// Clearing IsShowPromotionPopup on Okay keeps MainNotifyActions from queueing
					// this popup again.
					OfflineManager.Instance.IsShowPromotionPopup = false;

					if(nextAction != null)
						nextAction();
				}
			};

			GUIController.Instance.OpenEntityPopup("Popup/AlertPopupPanel", popupMeta);
		}
		
		#endregion
		
		/// <summary>
		/// The NumberTag on the pressed button gives the slot index, and the inventory opens as a
		/// page targeting that slot.
		/// </summary>
		public void OnCharacterPressed(GameObject sender)
		{
			int clickedButton = sender.GetComponent<NumberTag>().IntTag; //0 ~ 5
			
			InventoryEntityMetaData invenMeta = new InventoryEntityMetaData(){
				TargetSlot = clickedButton,
			};
			
			GUIController.Instance.OpenEntityPage(inventoryPopupPath, invenMeta);
		}
		
		public void OnWeaponPressed(GameObject sender)
		{
			// During the INVEN tutorial phase a weapon press takes the character path, so the
			// inventory opens as a page instead of the weapon popup.
			if(TutorialManager.Instance.checkPhaseType(TutorialManager.PhaseType.INVEN)) {
				OnCharacterPressed(sender);
				return;
			}
			
			int clickedButton = sender.GetComponent<NumberTag>().IntTag; //0 ~ 5
			
			InventoryStorage inventoryStorage = ModelManager.Instance.InventoryStorage;
			// An empty slot has no weapon to choose for, so the press is ignored.
			if (inventoryStorage.GetSlotWithIndex(clickedButton).ActorModel == null)
			{
				return;
			}
			
			InventoryEntityMetaData invenMeta = new InventoryEntityMetaData(){
				TargetSlot = clickedButton,
				InventoryType = InventoryItemType.WEAPON.ToString()
			};
			
			GUIController.Instance.OpenEntityPopup(inventoryPopupPath, invenMeta);
		}
		
		public void OnHelpButtonPressed()
		{			
			PopupUtil.ShowHelpPopup(TextManager.Instance["HelpPopup.Name"], TextManager.Instance["HelpPopup.Description"]);
		}

		public void OnAboutButtonPressed()
		{
			PopupUtil.ShowHelpPopup(TextManager.Instance["AboutPopupChinaMobile.Name"], string.Format(TextManager.Instance["AboutPopupChinaMobile.Description"], ModelManager.Instance.SettingStorage.Version.Client));
		}

		public void OnMoreGameButtonPressed()
		{
		}
		
		public void OnGameExitButtonPressed()
		{
			PopupUtil.ShowAlertPopupOKCancel("Common.ExitPopup", () => this.Exit());
		}
		
		/// <summary>
		/// Quits only once, and only after the out-game scene is loaded; otherwise the confirmation
		/// does nothing.
		/// </summary>
		private void Exit()
		{
			if (isExiting)
			{
				return;
			}
			
			if (!SceneLoadManager.Instance.IsOutGameLoaded)
			{
				return;
			}
			
			isExiting = true;

			StartCoroutine(ExitCoroutine());
			
		}

		private IEnumerator ExitCoroutine() {
			
			// A culling mask of 0 renders no layers, which blanks the camera for the second before
			// Application.Quit.
			Camera.mainCamera.cullingMask = 0;
			yield return new WaitForSeconds(1f);
			Application.Quit();
		}
		#region Swap team
		/// <summary>
		/// Swaps the slot at the tag index with the next slot through a server call.
		/// </summary>
		public void OnSwapPressed(GameObject sender)
		{
			if (isSwapping)
			{
				/// 스왑에 시간이 걸리는데 스왑 중 다시 누르는 것을 막기 위해
				/// 스왑이 끝나기 전엔 추가적인 입력을 무시합니다.
				return;
			}

			int clickedButton = sender.GetComponent<NumberTag>().IntTag; //0 ~ 5
			InventoryStorage inventoryStorage = ModelManager.Instance.InventoryStorage;
			
			if (inventoryStorage != null)
			{
				var slotModel = inventoryStorage.GetSlotWithIndex(clickedButton);
				var otherSlotModel = inventoryStorage.GetSlotWithIndex(clickedButton + 1);

				if (slotModel.ActorModel == null || otherSlotModel.ActorModel == null)
				{
					/// 둘 중 하나라도 액터 모델이 없으면 바꾸지 않고 종료합니다.
					PopupUtil.ShowAlertPopupTextKey("Main.SlotSwapFailed");
				}
				else
				{
					isSwapping = true;

					if (ModelManager.Instance.InventoryStorage != null)
					{
						// Detaching InitActors keeps inventory changes during the swap from
						// rebuilding hero models while mainView.Swap runs. AfterSwap attaches it
						// again after both success and error.
						ModelManager.Instance.InventoryStorage.InventoryChangedForSlot -= InitActors;
					}
					
					/// 교체 연출 전에 모델을 미리 교체해서 액션로직을 사전에 차단합니다.
					Hashtable table = new Hashtable();
					table.Add("UID", ModelManager.Instance.UserDataStorage.UID);
					table.Add("SlotNum", clickedButton);
					// The pre-increment changes clickedButton, which the callbacks capture, so
					// they subtract 1 again. Example: tag 2 sends SlotNum 2 and SwapSlotNum 3, and
					// the success callback calls mainView.Swap(2).
					table.Add("SwapSlotNum", ++clickedButton);
					
					ApiManager.Instance.CallApi("ReqSwapSlotProcessor", table, (Hashtable datas) => { 
						mainView.Swap(clickedButton - 1);
						AfterSwap();
						// The lock is held 0.5 seconds after success and 0.1 seconds after an
						// error before a new swap is accepted.
						StartCoroutine(StartCoroutineSwapEnd(0.5f));
					} , (errorCode , errorMessage , param) =>{
						ErrorHandleUtil.ApiErrorHandler(errorCode, errorMessage, param, null);
						AfterSwap();
						StartCoroutine(StartCoroutineSwapEnd(0.1f));
					}); 
				}
			}
			
			// Runs on every press the lock does not stop, without waiting for the server reply.
			ToReadyTutorialFromParty3();
		}

		private IEnumerator StartCoroutineSwapEnd(float duration)
		{
			yield return new WaitForSeconds(duration);
			isSwapping = false;
			
			
		}

		#endregion
		///---------------------
		public void OnPackageShopPressed()
		{
			// Opens the shop popup with PressedPlus set to "package", outside the startup chain.
			EntityMetaData popupCacheBack = new PopupEntityMetaData(){
					PressedPlus = "package", 
					SoundType = SoundType.NORMAL_POPUP.ToString()
				};
				
				GUIController.Instance.OpenEntityShopPopup(popupCacheBack);
		}


		void AfterSwap()
		{
			// Unity's overloaded == reports a destroyed component as null, so a reply that arrives
			// after this screen is gone does nothing.
			if (this == null)
			{
				return;
			}

			InitMainview();

			if( ModelManager.Instance.InventoryStorage != null)
			{
				ModelManager.Instance.InventoryStorage.InventoryChangedForSlot += InitActors;
			}
		}

		#region TileSelect
		public void OnTileSelectButtonPressed()
		{
			GUIController.Instance.OpenEntityPage("Page/TileSelect/TileSelectPanel", null);
		}

		public void OnNoticeSelectButtonPressed()
		{
		}
		#endregion

		/// <summary>
		/// Called at the end of every MainNotifyActions, whether or not a startup popup was shown.
		/// </summary>
		public void AlramPopupStart()
		{
			ModelManager.Instance.AlramStorage.AlramStart();
        }

		public void OnAllActorPress()
		{
			ApiManager.Instance.CallApi("ReqAllActor", null, (Hashtable datas) => { 

			} , (errorCode , errorMessage , param) =>{
			}); 
		}

		public void OnAllWeaponPress()
		{
			ApiManager.Instance.CallApi("ReqAllWeapon", null, (Hashtable datas) => { 
				
			} , (errorCode , errorMessage , param) =>{
			}); 
		}

		public void OnTeamMatchPress()
		{
			// For each matched slot, two equip requests go out without waiting for each other:
			// Type 0 for the actor and Type 1 for the weapon, both with the slot index as a byte.
			TeamMatch tm = new TeamMatch();
			if(tm.MatchStart()) {
				var _match = tm.setMatch();
				for(int i = 0; i < _match.Count; i++) {
					// The inventory key is held as a string; Convert.ToInt64 throws on text that
					// is not a number.
					long _key = Convert.ToInt64(_match[i].ActorInvenKey);
					Hashtable table = new Hashtable();
					table.Add("UID", ModelManager.Instance.UserDataStorage.UID);
					table.Add("Type", 0);
					table.Add("ItemIdx", _key);
					table.Add("SlotNum", (byte)i);
					
					ApiManager.Instance.CallApi("ReqEquipProcessor", table, (Hashtable data) => {
						OnTeamMatchSucceed(data);
					}, OnTeamMatchFailed);
					
					
					// An empty key is the no-weapon pick, sent as -1 (unequip).
					_key = _match[i].WeaponInvenKey == string.Empty ? -1 : Convert.ToInt64(_match[i].WeaponInvenKey);
					Hashtable table2 = new Hashtable();
					table2.Add("UID", ModelManager.Instance.UserDataStorage.UID);
					table2.Add("Type", 1);
					table2.Add("ItemIdx", _key);
					table2.Add("SlotNum", (byte)i);
					
					ApiManager.Instance.CallApi("ReqEquipProcessor", table2, (Hashtable data) => {
						OnTeamMatchSucceed(data);
					}, OnTeamMatchFailed);
					
				}
			}

		}

		void OnTeamMatchSucceed(Hashtable response)
		{

		}
		
		void OnTeamMatchFailed(int errorCode, string errorMsg, Hashtable param)
		{}
	}
}
