/*
 * Runs the summon ("gotcha") shop screen. It builds the gold, silver and bronze boards from gotcha
 * storage, confirms and sends draw and refresh requests to the server, and shows results in
 * popups. It also drives the shop tutorial. Init wires storage, GUI and view events, and fills the
 * board selector before the first list rebuild. A draw goes from a button to a confirm popup, then
 * the draw API, then the blink animation, and ends in a result popup. The popup is handed the
 * GotchaAction callback so it can start another draw or step to the next queued result.
 */
using System.Collections;
using System.Collections.Generic;
using Telreto.FxR.Api;
using Telreto.FxR.Common;
using UnityEngine;

namespace Telreto.FxR.GUI{

    /// <summary>
    /// Screen controller. Init must run before any button handler, because the handlers use
    /// gotchaView, boards and the storage subscriptions set up there.
    /// </summary>
    public class GotchaController:ControllerBase{
        /// <summary>
        /// Draw-type ids sent to the server as DrawType. CashGotchaSomething and the payment-error
        /// mapping compare against the same literal strings, so a change here must be made there
        /// too.
        /// </summary>
        private class GotchaStatic
        {
            public const string SpecialPremium = "SpecialPremium_gotcha";
            public const string Premium = "premium_gotcha";
            public const string Ticket = "ticket_gotcha";
            public const string Normal = "gotcha";
            public const string Refresh = "refresh_gotcha";
        }
        
        [SerializeField] string popupPath;
        [SerializeField] string inventoryPath;
        [SerializeField] string guidebookPath;

        /// <summary>
        /// Tooltips for the first shop tutorial phase, paired with gotchaTooltipsButtons, which
        /// becomes the button array for StartTooltips.
        /// </summary>
        [SerializeField] List<TutorialManager.TutorialInfo> gotchaTooltips;
        [SerializeField] List<string> gotchaTooltipsButtons;

        /// <summary>
        /// Tooltips for the second shop tutorial phase, which are shown with no button list.
        /// </summary>
        [SerializeField] List<TutorialManager.TutorialInfo> gotchaTooltips2;

        private BoardSelector boards;
        private GotchaView gotchaView;

        /// <summary>
        /// Draw type of the last button press, read later by the blink animation and the result
        /// popup. It can differ from the id used for quest counting.
        /// </summary>
        private string gotchaType;
        /// <summary>
        /// Result of the latest single draw, kept between the API success and the end of the view's
        /// animation, when GotchaEnd shows it.
        /// </summary>
        private GotchaModel savedResultGotcha;

        /// <summary>
        /// Index of the next entry in the cached result list. It starts at zero and is changed only
        /// by ShowAllGotchaResult, which adds one after each popup.
        /// </summary>
        private int ResultGotchaListPos;

        /// <summary>
        /// Holds the callback handed to result popups. It is cleared before each popup and then
        /// given exactly one handler, so the popup gets the right action.
        /// </summary>
        private event System.Action<string> GotchaAction;
        public BoardSelector Boards{get{return boards;}}

        private void Start(){}
        
		public override void Init(EntityMetaData metaData)
		{
            base.Init(metaData);

            // Builds the board selector that SetGotchaBoard later looks up by class name.
            gotchaView = view as GotchaView;
            boards  = new BoardSelector(); // A board manager

            // The tutorial starts before the boards are filled; phase 0 only needs the view to set
            // prices.
            StartTutorial();

            if(ModelManager.Instance.GotchaStorage!=null)
            {
                ModelManager.Instance.GotchaStorage.GotchaListChanged += OnGotchaListChanged;
            }

            if(GUIController.Instance != null){
				GUIController.Instance.IsFocusing = GUIController.FocusTo.Gotcha;   

                // Only during the shop tutorial phase does closing an entity move the tutorial on;
                // OnDestroy removes this handler without checking whether it was added.
                if(TutorialManager.Instance.currenPhaseType == TutorialManager.PhaseType.SHOP){
                    GUIController.Instance.EntityClosedEvent += CheckForProceed;
                }
			}

            if(ModelManager.Instance.InventoryStorage!=null)
            {
                ModelManager.Instance.InventoryStorage.InventoryChangedForMaxSize += OnSetInvenChanged;
                ModelManager.Instance.InventoryStorage.InventoryChangedForWeapon += OnSetInvenChanged;
                ModelManager.Instance.InventoryStorage.InventoryChangedForActor += OnSetInvenChanged;
            }

            GotchaBoardController[] boardsController = GetComponentsInChildren<GotchaBoardController>();

            // The selector has to hold every child board before OnGotchaListChanged runs, because
            // SetGotchaBoard indexes boards by "gold", "silver" and "bronze".
            foreach(GotchaBoardController gotcha in boardsController){
                boards.Add(gotcha);
            }

            // Rebuilds the boards once now, because a list that is already loaded will not fire
            // GotchaListChanged again.
            OnGotchaListChanged();

            gotchaView.GotchaAnimationEnd += GotchaEnd;

            buttonSetting();
        }

        /// <summary>
        /// Undoes each subscription made in Init and empties the board selector.
        /// </summary>
        protected override	void OnDestroy(){
            if(ModelManager.Instance.GotchaStorage != null){
				ModelManager.Instance.GotchaStorage.GotchaListChanged   -=OnGotchaListChanged;
            }
            
            if(GUIController.Instance != null){
                GUIController.Instance.EntityClosedEvent -= CheckForProceed;
            }

            if(ModelManager.Instance.InventoryStorage != null)
            {
                ModelManager.Instance.InventoryStorage.InventoryChangedForMaxSize   -=OnSetInvenChanged;
                ModelManager.Instance.InventoryStorage.InventoryChangedForWeapon   -=OnSetInvenChanged;
                ModelManager.Instance.InventoryStorage.InventoryChangedForActor   -=OnSetInvenChanged;
            }

            gotchaView.GotchaAnimationEnd -= GotchaEnd;

            boards.Clear();
		}

        /// <summary>
        /// Hides the weapon and shop-item displays on the shared actor weapon panel before the
        /// screen is removed.
        /// </summary>
        public override void PrepareToDestory(){
            base.PrepareToDestory();

            if(GUIController.Instance != null){
                GUIController.Instance.ActorWeaponPanel.HideWeaponForOnDestroy();
                GUIController.Instance.ActorWeaponPanel.HideShopItemForOnDestroy();
            }
	    }

        /// <summary>
        /// Sets up the special draw button from the cached server config. If the config is missing,
        /// the view gets null. If the config exists but has no button entry, ButtonSetting is not
        /// called at all.
        /// </summary>
        private void buttonSetting(){

            var Cache = ApiManager.Instance.Cache;

			if(Cache["config_special_gotcha"] != null)
			{
                var specialGotchaConfig = Cache["config_special_gotcha"] as Hashtable;

                if(specialGotchaConfig["special_gotcha_button"] != null){
                    string specialGotchaButton = specialGotchaConfig["special_gotcha_button"] as string;
                    gotchaView.ButtonSetting(specialGotchaButton);
                }

			}else{
                gotchaView.ButtonSetting(null);
            }
        }

        /// <summary>
        /// Moves into the SHOP phase only when no phase is active and the manager allows SHOP. In
        /// that phase, or one already running, it shows the tooltips for the current step.
        /// </summary>
        private void StartTutorial(){

			if(TutorialManager.Instance != null &&
		   		TutorialManager.Instance.currenPhaseType == TutorialManager.PhaseType.NONE &&
                TutorialManager.Instance.checkPhaseType(TutorialManager.PhaseType.SHOP)){
			    TutorialManager.Instance.setPhaseType(TutorialManager.PhaseType.SHOP);
			}

			if(TutorialManager.Instance != null &&
               TutorialManager.Instance.currenPhaseType == TutorialManager.PhaseType.SHOP){
                Tutorial_Shop();
            }
        }

        /// <summary>
        /// Phase 0 caches and shows the first tooltip set with its buttons. Phase 1 shows the
        /// second set with none. Any other phase shows nothing.
        /// </summary>
        private void Tutorial_Shop(){

			switch(TutorialManager.Instance.currentPhase)
			{
				case 0:
	                gotchaView.SetGotchaPrice();
                    GUIController.Instance.TutorialTextCache.SetTextForCaching(gotchaTooltips);
					 
					TutorialManager.Instance.EndScene();

					TutorialManager.Instance.StartTooltips(new List<TutorialManager.TutorialInfo>[]{gotchaTooltips},
                        gotchaTooltipsButtons.ToArray());
	            break;

				case 1:
                    GUIController.Instance.TutorialTextCache.SetTextForCaching(gotchaTooltips2);

					TutorialManager.Instance.EndScene();

					TutorialManager.Instance.StartTooltips(new List<TutorialManager.TutorialInfo>[]{gotchaTooltips2},
						null);
				break;
            }
        }

        /// <summary>
        /// Also runs as an EntityClosedEvent handler. It moves the tutorial on only when the closed
        /// name is exactly "OnRefreshSuccess", which OnRefreshSuccess passes in directly.
        /// </summary>
        private void CheckForProceed(string closed){

			if(TutorialManager.Instance != null &&
               TutorialManager.Instance.currenPhaseType == TutorialManager.PhaseType.SHOP){
				if(closed.Equals("OnRefreshSuccess")){
					TutorialManager.Instance.NewNextPhase();
					Tutorial_Shop();
				}
			}
        }

        /// <summary>
        /// Draws a normal gotcha straight away, with no confirm popup, unlike OnLowGotchaPressed.
        /// </summary>
        public void OnGotchaPressed()
        {
			gotchaType = GotchaStatic.Normal;
			GotchaSomething(gotchaType);
        }

        public void OnGuidebookPressed()
        {
            PageInfoUtil.LoadGuidebookInfo(
                ()=>{
                    GUIController.Instance.OpenEntityPopup(guidebookPath, null);
                }
            );
        }
        /// <summary>
        /// Opens the special gotcha popup with empty metadata.
        /// </summary>
        public void OnMileageGotchaPressed()
        {
            GUIController.Instance.OpenEntityPopup("Popup/SpecialGotchaPopup/SpecialGotchaPopupPanel",new PopupEntityMetaData());
        }

        public void OnSpecialGotchaPressed()
        {
        }
        public void OnRandomGotchaPressed()
        {
        }
        public void OnRubyGotchaPressed()
        {
        }
        /// <summary>
        /// Each tier button sets gotchaType and goes through the stone confirm popup. Nothing
        /// happens while user or gotcha storage is missing.
        /// </summary>
        public void OnHighGotchaPressed()
        {
            if(ModelManager.Instance.UserDataStorage != null &&
            ModelManager.Instance.GotchaStorage != null){
                
            gotchaType = GotchaStatic.SpecialPremium;
            CashGotchaSomething(gotchaType);
            }
        }
        public void OnMidGotchaPressed()
        {
            if(ModelManager.Instance.UserDataStorage != null &&
            ModelManager.Instance.GotchaStorage != null){

            gotchaType = GotchaStatic.Premium;
            
            CashGotchaSomething(gotchaType);
            }
        }
        public void OnLowGotchaPressed()
        {
            if(ModelManager.Instance.UserDataStorage != null &&
               ModelManager.Instance.GotchaStorage != null){
            gotchaType = GotchaStatic.Normal;
            CashGotchaSomething(gotchaType);
            }
        }

        /// <summary>
        /// The stone-shop buttons open the same popup. TapPos picks the start tab: 0 for the summon
        /// stone and high buttons, 1 for mid, 2 for low.
        /// </summary>
        public void OnSummonStoneBuyPressed(){
			PopupEntityMetaData data = new PopupEntityMetaData();
            data.Add("TapPos", 0);
			GUIController.Instance.OpenEntityPopup("Popup/SmShopPopupPanel",data);
        }

        public void OnHighStoneBuyPressed(){
            PopupEntityMetaData data = new PopupEntityMetaData();
            data.Add("TapPos", 0);
            GUIController.Instance.OpenEntityPopup("Popup/SmShopPopupPanel", data);
        }

        public void OnMidStoneBuyPressed(){
			PopupEntityMetaData data = new PopupEntityMetaData();
            data.Add("TapPos", 1);
            GUIController.Instance.OpenEntityPopup("Popup/SmShopPopupPanel", data);
        }

        public void OnLowStoneBuyPressed(){
			PopupEntityMetaData data = new PopupEntityMetaData();
            data.Add("TapPos", 2);
            GUIController.Instance.OpenEntityPopup("Popup/SmShopPopupPanel", data);
        }

        /// <summary>
        /// After the inventory is expanded, the preview is redrawn so the new capacity shows.
        /// </summary>
        public void OnInvenAddCharPressed(){
            PageInfoUtil.InventoryAdd(InventoryType.character,()=>{
                gotchaView.SetInvenPreviews();
            });
        }
        public void OnInvenAddWepPressed(){
            PageInfoUtil.InventoryAdd(InventoryType.weapon,()=>{
               gotchaView.SetInvenPreviews();
            });
        }

        public void OnCouponButtonPressed(){
            Debug.Log("OnCouponButtonPressed");
            
            GUIController.Instance.OpenEntityPopup("Popup/CouponPopupPanel",
				new PopupEntityMetaData
				{
					Title = TextManager.Instance["Shop.CouponPopup.Title"],
					Message = TextManager.Instance["Shop.CouponPopup.Contents"]
				});
		}

        /// <summary>
        /// Rebuilds only when the storage has at least one key, so an empty list leaves the current
        /// platforms in place.
        /// </summary>
        public void OnGotchaListChanged(){

			if(ModelManager.Instance.GotchaStorage.GotchaKeys.Count != 0){
                RemakeList();
            }
        }
        public void OnSetInvenChanged(){
        }


        /// <summary>
        /// Called when the draw API succeeds. It builds the result model from the cached
        /// "GotchaData" table and starts the blink animation. The result popup waits for the view's
        /// animation-end event. Quest credit goes by id: normal counts as gotcha, premium as
        /// middle_gotcha, and any other id as high_gotcha.
        /// </summary>
        private void OnGotchaSuccess(string id){
			GUIController.Instance.CloseEntityAllOverlayPanels();

			var Cache = ApiManager.Instance.Cache;

			if(ModelManager.Instance.GotchaStorage != null){
				savedResultGotcha = ModelManager.Instance.GotchaStorage.GenerateGotchaModelForResult(Cache["GotchaData"] as Hashtable);
                gotchaView.StartBlinkAnimation(savedResultGotcha, gotchaType);
				if(GotchaStatic.Normal.Equals(id)){
					ModelManager.Instance.QuestStorage.StoreQuestObject(
						QuestObjectiveType.gotcha,
						"1");
				}else if(GotchaStatic.Premium.Equals(id)){
					ModelManager.Instance.QuestStorage.StoreQuestObject(
						QuestObjectiveType.middle_gotcha,
						"1");
				}else{
					ModelManager.Instance.QuestStorage.StoreQuestObject(
						QuestObjectiveType.high_gotcha,
						"1");
				}
			}
        }

        /// <summary>
        /// Runs when the blink animation ends. Clearing GotchaAction lets ShowGotchaResult attach
        /// the repeat-draw callback.
        /// </summary>
        private void GotchaEnd(){
            if(GotchaAction != null){
                GotchaAction = null;
            }
            TutorialManager.Instance.NewSkipPhase();
            ShowGotchaResult(savedResultGotcha);
        }

        /// <summary>
        /// Steps through the cached "GotchaDataList". Each call shows the entry at
        /// ResultGotchaListPos. Once the position reaches the list length, no popup opens, which
        /// ends the chain.
        /// </summary>
        private void ResultGotchaLisSomething(string id)
		{
			var Cache = ApiManager.Instance.Cache;

            if(ModelManager.Instance.GotchaStorage != null){

                var results     = Cache["GotchaDataList"] as ArrayList;
                if(ResultGotchaListPos < results.Count)
                {
                    var gotchaModel = ModelManager.Instance.GotchaStorage.GenerateGotchaModelForResult(results[ResultGotchaListPos] as Hashtable);

                    // Clears the old callback, which may be the repeat-draw one, so
                    // ShowAllGotchaResult attaches this stepping method instead.
                    if(GotchaAction != null){
                        GotchaAction = null;
                    }
                    ShowAllGotchaResult(gotchaModel);
                }
            }
        }

		/// <summary>
		/// Called when the refresh API succeeds. It closes the loading overlay, lets the tutorial
		/// advance, and counts a refresh_gotcha quest step.
		/// </summary>
		private void OnRefreshSuccess(string popupName)
		{
			GUIController.Instance.CloseEntityAllOverlayPanels();

			CheckForProceed("OnRefreshSuccess");

			if(ModelManager.Instance.QuestStorage != null){

                ModelManager.Instance.QuestStorage.StoreQuestObject(
					QuestObjectiveType.refresh_gotcha, 
                    "1");
            }
		}

        /// <summary>
        /// Paid refresh. The confirm text includes the formatted price of product 67, and OK sends
        /// RefreshPurType 1.
        /// </summary>
        public void OnRefreshButtonPressed()
        {
            string RefreshLArt = TextManager.Instance["Gotcha.RefreshAlertCash.Title"];
            string RefreshLText = System.String.Format(TextManager.Instance["Gotcha.RefreshAlertCash.Contents"],
            ModelManager.Instance.LocalDataStorage.GetPruductItemPriceToStirng(67));

            PopupUtil.ShowAlertPopupOKCancel(RefreshLArt, RefreshLText,
				delegate(){
                    GotchaRefresh(GotchaStorage.GotchaTableType.LOW,1 );
				}
			);
        }

        /// <summary>
        /// In shop tutorial phase 0, a key-based alert with no price runs the refresh. Otherwise an
        /// OK/Cancel alert shows the storage refresh price. Both send RefreshPurType 0.
        /// </summary>
        public void OnRefresh2ButtonPressed()
        {
			if(TutorialManager.Instance != null &&
			   TutorialManager.Instance.currenPhaseType == TutorialManager.PhaseType.SHOP &&
			   TutorialManager.Instance.currentPhase == 0){
				PopupUtil.ShowAlertPopupTextKey("Gotcha.RefreshAlert_1",new string[]{EnumToText.AwardTypeToString(AwardTypeEnum.Cash)},"pop_icon_crystal",
                    delegate(){
                        GotchaRefresh(GotchaStorage.GotchaTableType.LOW,0 );
                    }
                );
   			}else{
    			PopupUtil.ShowAlertPopupOKCancel("Gotcha.RefreshAlert",
                    new string[]{EnumToText.AwardTypeToString(AwardTypeEnum.Cash),ModelManager.Instance.GotchaStorage.GotchaRefreshPrice.ToString()},
                    "pop_icon_crystal",
                    delegate(){
                        GotchaRefresh(GotchaStorage.GotchaTableType.LOW,0 );
                    }
                );

            }
        }
        
        /// <summary>
        /// Opens the single-result popup. Its GotchaSomething callback is CashGotchaSomething, so
        /// drawing again from the popup asks for confirmation once more.
        /// </summary>
        public void ShowGotchaResult(GotchaModel gotcha){
            if(GotchaAction == null){
                GotchaAction += CashGotchaSomething;
            }

            GotchaPopupEntityMetaData data = new GotchaPopupEntityMetaData();
            data.Popup = GotchaPopupType.GOTCHA.ToString(); // GOTCHA popup
            data.Gotcha = gotcha;
            data.GotchaType = gotchaType;
            data.GotchaSomething = GotchaAction;
            data.SoundType = SoundType.GOOD_POPUP.ToString();
            
            GUIController.Instance.OpenEntityPopup(popupPath, data);
		    gotchaView.SetInvenPreviews();
        }
        /// <summary>
        /// Opens the next-info popup for one result in the list, then adds one to the position. The
        /// popup's callback calls ResultGotchaLisSomething, which shows the following entry.
        /// </summary>
        public void ShowAllGotchaResult(GotchaModel gotcha){

            if(GotchaAction == null){
                GotchaAction += ResultGotchaLisSomething;
            }

            GotchaPopupEntityMetaData data = new GotchaPopupEntityMetaData();
            data.Popup = GotchaPopupType.NEXTINFO.ToString();
            data.Gotcha = gotcha;
            data.GotchaType = gotchaType;
            data.GotchaSomething = GotchaAction;
            data.SoundType = SoundType.GOOD_POPUP.ToString();
            
            GUIController.Instance.OpenEntityPopup(popupPath, data);
		    gotchaView.SetInvenPreviews();
            ResultGotchaListPos++;
        }


        /// <summary>
        /// Shows a loading overlay, then asks the server to refresh the given table. The enum goes
        /// through int to double, so the table holds its numeric value. Errors close the overlay; a
        /// payment shortfall is reported as crystal, and other errors go to the generic handler.
        /// </summary>
        private void GotchaRefresh(GotchaStorage.GotchaTableType type, int RefreshPurType){

			PopupUtil.ShowLoadingOverlayPopupTextKey("Gotcha.GotchaRefreshProcessing");

			ApiManager.Instance.CallApi("ReqRefreshGotchaTableProcessor",
				new Hashtable { { "UID", ModelManager.Instance.UserDataStorage.UID},
                                { "RefreshType", (double)(int)type},
                                { "RefreshPurType",(double)RefreshPurType},
                                { "TutorialPhase",TutorialManager.Instance.Phase}},
				delegate (Hashtable data) {
					OnRefreshSuccess("Gotcha.GotchaRefreshSuccessPopup");
				},
				delegate(int code, string message, Hashtable param)
				{
					GUIController.Instance.CloseEntityAllOverlayPanels();

					if(code == ApiManager.NOT_ENOUGH_PAYMENT){
						ErrorHandleUtil.Call_NOT_ENOUGH_PAYMENT("crystal");
					}else{
						ErrorHandleUtil.ApiErrorHandler(code, message, param);
					}
				}
			);
        }

        /// <summary>
        /// Empties every child platform first so items from the old list don't stay. It then
        /// refills the three boards and updates the prices.
        /// </summary>
        private void RemakeList(){

            if(ModelManager.Instance.SettingStorage.IsDebug){
                Debug.Log(this.name + " => Remake Gotcha List");
            }

            GotchaPlatform[] platforms =  transform.GetComponentsInChildren<GotchaPlatform>();
            

            foreach(GotchaPlatform platform in platforms){
                platform.RemovePlatformItem();
            }

            SetGotchaBoard("gold");
            SetGotchaBoard("silver");
            SetGotchaBoard("bronze");

            gotchaView.SetGotchaPrice();
        }
        
        /// <summary>
        /// Looks up the storage list and the board controller for one class, builds the platforms,
        /// then places the items. It returns null when gotcha storage is missing; RemakeList
        /// ignores the return value.
        /// </summary>
        private GotchaBoardController SetGotchaBoard(string boardclass){

            if(ModelManager.Instance.GotchaStorage != null){
                List<GotchaModel> gotchaList = null;
                gotchaList = ModelManager.Instance.GotchaStorage[boardclass];

                GotchaBoardController controller =  boards[boardclass];

                controller.MakePlatforms();
                controller.MatchGotchaItems(gotchaList);
                return controller;
            }

            return null;
        }

        /// <summary>
        /// Shows a confirm popup naming the stone for this id. For an id other than the three
        /// listed, StoneName stays null and formats as empty text. In shop tutorial phase 1 the
        /// plain alert is used instead of OK/Cancel; both lead to GotchaSomething.
        /// </summary>
        private void CashGotchaSomething(string id)
		{
				string RefreshLArt = null;
				string RefreshLText = null;
				string StoneName = null;

				if(id == "gotcha")
                    StoneName = TextManager.Instance["Gotcha.StableLabels.Gotcha.SummonStone_Ruby"];
				else if(id == "premium_gotcha")
                    StoneName = TextManager.Instance["Gotcha.StableLabels.Gotcha.SummonStone_Silver"];
                else if(id == "SpecialPremium_gotcha")
                    StoneName = TextManager.Instance["Gotcha.StableLabels.Gotcha.SummonStone_Gold"];
                
				RefreshLArt = TextManager.Instance["Gotcha.SummonStoneAlert.Title"];
				RefreshLText = System.String.Format(TextManager.Instance["Gotcha.SummonStoneAlert.Contents"], StoneName);

				if(TutorialManager.Instance.currenPhaseType == TutorialManager.PhaseType.SHOP){
					if(TutorialManager.Instance.currentPhase == 1){
						PopupUtil.ShowAlertPopup(RefreshLArt, RefreshLText, 
                            () => GotchaSomething(id) 
                        );
					}else{

						PopupUtil.ShowAlertPopupOKCancel(RefreshLArt, RefreshLText,
                            ()=> GotchaSomething(id) 
                        );
					}
				}else{
                    PopupUtil.ShowAlertPopupOKCancel(RefreshLArt, RefreshLText,
						delegate(){
							GotchaSomething(id);
						}
					);
				}
		}

        /// <summary>
        /// Sends the draw request with the draw id and the current tutorial phase behind a loading
        /// overlay. On success it goes on to OnGotchaSuccess with the same id.
        /// </summary>
        private void GotchaSomething(string id)
        {
			PopupUtil.ShowLoadingOverlayPopupTextKey("Gotcha.GotchaInfoLoading");
            
			ApiManager.Instance.CallApi("ReqDrawGotchaProcessor",
				new Hashtable { { "UID", ModelManager.Instance.UserDataStorage.UID},
                                { "DrawType", id },
                                { "TutorialPhase",TutorialManager.Instance.Phase}},
				delegate (Hashtable datas) {
                    OnGotchaSuccess(id);
				},
				delegate(int code, string message, Hashtable param)
				{
					GUIController.Instance.CloseEntityAllOverlayPanels();

					// A payment shortfall is reported with the stone type that matches the draw
					// id. An id outside the three known ones passes null.
					if(code == ApiManager.NOT_ENOUGH_PAYMENT){
                        string gachaType = null;
                        if(id=="gotcha")
                            gachaType ="SummonStone_Ruby";
                        else if(id=="premium_gotcha")
                            gachaType = "SummonStone_Silver";
                        else if(id=="SpecialPremium_gotcha")
						    gachaType = "SummonStone_Gold";
                        ErrorHandleUtil.Call_NOT_ENOUGH_PAYMENT(gachaType);
					}else if(code == ApiManager.INVENTORY_MAX){
						System.Action visitFunc =  delegate()
						{
							if(ModelManager.Instance.InventoryStorage.Actors.Count >= ModelManager.Instance.InventoryStorage.MaxActor){
								OnInvenAddCharPressed();
							}else if(ModelManager.Instance.InventoryStorage.Weapons.Count >= ModelManager.Instance.InventoryStorage.MaxWeapon){
								OnInvenAddWepPressed();
							}
						};
						
						ErrorHandleUtil.ApiErrorHandler(code, null, null, visitFunc);
					}else{
						ErrorHandleUtil.ApiErrorHandler(code, message, param);
					}
				}
			);
        }


        /// <summary>
        /// Maps a board class to its index, ignoring case: "Silver" lowers to "silver" and gives 1.
        /// Gold gives 0, bronze gives 2, and any other name gives -1.
        /// </summary>
        public static int GetSpecial(string boardclass){
            int result = -1;

            switch (boardclass.ToLower())
            {
                case "gold":
                    result = 0;
                break;
                case "silver":
                    result = 1;
                break;
                case "bronze":
                    result = 2;
                break;
                default:
                break;
            }

            return result;
        }
    }
}
