/*
 * Drives the summon screen. The buy buttons record a summon type and open a purchase popup. A
 * successful draw turns the cached "GotchaData" into a result model and opens the result popup.
 * That popup carries a repeat handler which confirms, calls the draw API again and shows the next
 * result. Each draw also records quest progress and advances the tutorial, while failed draws are
 * routed by error code to a currency shortfall message or an inventory expansion offer. Init must
 * run before any button, since it fetches the view and resets the type, repeat handler and saved
 * result that later calls share. Beside it, a TutorialCheck coroutine and a per-frame Update poll
 * for the mileage popup.
 */
using Telreto.FxR.Api;
using Telreto.FxR.Common;
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;

namespace Telreto.FxR.GUI
{
	public class GotchaNewController : ControllerBase
	{
		/// <summary>
		/// Prefab path of the result popup that ShowGotchaResult opens, assigned in the inspector.
		/// </summary>
		[SerializeField] private string popupPath;
		[SerializeField] private string inventoryPath;
		private GotchaNewView gotchaNewView;
		/// <summary>
		/// Summon type of the latest buy button, or HighGotchaC after Init; ShowGotchaResult
		/// forwards this value rather than the id of the draw that just succeeded.
		/// </summary>
		private string gotchaType;
		/// <summary>
		/// Last result built by OnGotchaSuccess; Init clears it.
		/// </summary>
		private GotchaModel savedResultGotcha;

		/// <summary>
		/// Draw type ids sent to the server as DrawType. The High or Low prefix selects the gold or
		/// ruby summon stone, and the _C or _W suffix selects whether a full inventory is checked
		/// against characters or weapons.
		/// </summary>
		private class GotchaStatic
		{
			public const string HighGotchaC = "HighGotcha_C";
			public const string HighGotchaW = "HighGotcha_W";
			public const string LowGotchaC = "LowGotcha_C";
			public const string LowGotchaW = "LowGotcha_W";
		}

		[SerializeField] List<TutorialManager.TutorialInfo> Gotcha_1_Tooltips;
		[SerializeField] List<string> Gotcha_1_TooltipsButtons;
		[SerializeField] List<TutorialManager.TutorialInfo> Gotcha_2_Tooltips;
		[SerializeField] List<string> Gotcha_2_TooltipsButtons;
		[SerializeField] List<TutorialManager.TutorialInfo> Gotcha_3_Tooltips;
		/// <summary>
		/// Holds at most one subscription, BtnGotchaSomething, which the result popup invokes with
		/// a type id to draw again; Init nulls it so a re-initialized controller starts without a
		/// handler.
		/// </summary>
		private event Action<String> GotchaAction;
		private void Start()
		{
		}

		public override void Init(EntityMetaData metaData)
		{
			base.Init(metaData);

			gotchaNewView = view as GotchaNewView;
			// Resets shared state so a reused controller does not carry a previous type, handler
			// or result into this session.
			gotchaType = GotchaStatic.HighGotchaC;
			GotchaAction = null;
			savedResultGotcha = null;

			StartCoroutine(TutorialCheck());

			// Once mileage reaches its maximum, this raises the flag that Update turns into the
			// special summon popup on the next frame.
			if(ModelManager.Instance.GotchaStorage.GotchaMileage >= ModelManager.Instance.GotchaStorage.GotchaMileageMax) {
				ModelManager.Instance.GotchaStorage.GotchaMileagePopShow = true;
			}
		}

		protected override void OnDestroy()
		{
		}

		private void Update()
		{
			// Polled every frame; clearing the flag right after opening the popup keeps it from
			// opening again on every following frame.
			if(ModelManager.Instance.GotchaStorage.GotchaMileagePopShow) {
				GUIController.Instance.OpenEntityPopup("Popup/SpecialGotchaPopup/SpecialGotchaPopupPanel"
					, new PopupEntityMetaData());
				ModelManager.Instance.GotchaStorage.GotchaMileagePopShow = false;
			}
		}

		public override void PrepareToDestory()
		{
			base.PrepareToDestory();
		}

		public void OnInvenAddCharPressed()
		{
			// Opens the character inventory expansion flow and refreshes the view's inventory
			// previews once it completes; the INVENTORY_MAX handler below also calls this.
			PageInfoUtil.InventoryAdd(InventoryType.character, ()=> {
				gotchaNewView.SetInvenPreviews();
			});
		}

		public void OnInvenAddWepPressed()
		{
			PageInfoUtil.InventoryAdd(InventoryType.weapon, () => {
				gotchaNewView.SetInvenPreviews();
			});
		}

		/// <summary>
		/// Opens the shop popup with TapPos 0; OnHighStoneBuyPressed reuses it, while the low stone
		/// button passes TapPos 2.
		/// </summary>
		public void OnSummonStoneBuyPressed()
		{
			PopupEntityMetaData popupEntityMetaData = new PopupEntityMetaData
			{
				{"TapPos", 0},
			};
			GUIController.Instance.OpenEntityPopup("Popup/SmShopPopupPanel", popupEntityMetaData);
		}

		public void OnHighStoneBuyPressed()
		{
			OnSummonStoneBuyPressed();
		}

		public void OnLowStoneBuyPressed()
		{
			PopupEntityMetaData popupEntityMetaData = new PopupEntityMetaData
			{
				{"TapPos", 2},
			};
			GUIController.Instance.OpenEntityPopup("Popup/SmShopPopupPanel", popupEntityMetaData);
		}

		public void OnMileageGotchaPressed() {
			GUIController.Instance.OpenEntityPopup("Popup/SpecialGotchaPopup/SpecialGotchaPopupPanel"
				, new PopupEntityMetaData());
		}

		public void OnCouponButtonPressed() {
			GUIController.Instance.OpenEntityPopup("Popup/CouponPopupPanel", new PopupEntityMetaData {
				Title = TextManager.Instance["Shop.CouponPopup.Title"],
				Message = TextManager.Instance["Shop.CouponPopup.Contents"]
			});
		}

		/// <summary>
		/// Each of the four buy buttons stores its type in gotchaType and hands that type and the
		/// view to the purchase popup; only this one also advances the tutorial phase.
		/// </summary>
		public void OnHighGotchaPressed_C()
		{
			gotchaType = GotchaStatic.HighGotchaC;
			
			EntityMetaData popupEntityMetaData = new EntityMetaData();
			popupEntityMetaData["GotchaType"] = gotchaType;
			popupEntityMetaData["GotchaNewView"] = gotchaNewView;
			GUIController.Instance.OpenEntityPopup("Popup/GotchaBuyPopupPanel", popupEntityMetaData);
			TutorialManager.Instance.NewNextPhase();
		}
		public void OnHighGotchaPressed_W()
		{
			gotchaType = GotchaStatic.HighGotchaW;

			EntityMetaData popupEntityMetaData = new EntityMetaData();
			popupEntityMetaData["GotchaType"] = gotchaType;
			popupEntityMetaData["GotchaNewView"] = gotchaNewView;
			GUIController.Instance.OpenEntityPopup("Popup/GotchaBuyPopupPanel", popupEntityMetaData);
		}
		public void OnLowGotchaPressed_C()
		{
			gotchaType = GotchaStatic.LowGotchaC;

			EntityMetaData popupEntityMetaData = new EntityMetaData();
			popupEntityMetaData["GotchaType"] = gotchaType;
			popupEntityMetaData["GotchaNewView"] = gotchaNewView;
			GUIController.Instance.OpenEntityPopup("Popup/GotchaBuyPopupPanel", popupEntityMetaData);
		}
		public void OnLowGotchaPressed_W()
		{
			gotchaType = GotchaStatic.LowGotchaW;

			EntityMetaData popupEntityMetaData = new EntityMetaData();
			popupEntityMetaData["GotchaType"] = gotchaType;
			popupEntityMetaData["GotchaNewView"] = gotchaNewView;
			GUIController.Instance.OpenEntityPopup("Popup/GotchaBuyPopupPanel", popupEntityMetaData);
		}

		/// <summary>
		/// Repeat-draw handler given to the result popup through GotchaAction; it shows a
		/// confirmation prompt whose callback calls GotchaSomething.
		/// </summary>
		private void BtnGotchaSomething(string id) {
			string title = null;
			string message = null;
			string itemName = null;
			bool tutorialCheck = false;

			// During phase 0 of the SHOP tutorial the draw is flagged to the server as a tutorial
			// draw, and the prompt is a single-button alert instead of OK/Cancel.
			if(TutorialManager.Instance.currenPhaseType == TutorialManager.PhaseType.SHOP &&
					TutorialManager.Instance.currentPhase == 0) {
				tutorialCheck = true;
			}

			// High ids name the gold stone and low ids the ruby stone; an id matching neither
			// leaves itemName null for the formatted message.
			if (id == GotchaStatic.HighGotchaC || id == GotchaStatic.HighGotchaW)
			{
				itemName = TextManager.Instance["Gotcha.StableLabels.Gotcha.SummonStone_Gold"];
            }
            else if (id == GotchaStatic.LowGotchaC || id == GotchaStatic.LowGotchaW)
			{
				itemName = TextManager.Instance["Gotcha.StableLabels.Gotcha.SummonStone_Ruby"];
            }

			if(tutorialCheck) {
				title = TextManager.Instance["Gotcha.SummonStoneAlert.Title"];
				message = TextManager.Instance["Gotcha.SummonStoneAlert2.Contents"];
                PopupUtil.ShowAlertPopup(title, message, () => {
					GotchaSomething(id, true);
				});
			}
			else {
				title = TextManager.Instance["Gotcha.SummonStoneAlert.Title"];
				message = string.Format(TextManager.Instance["Gotcha.SummonStoneAlert.Contents"], itemName);
				PopupUtil.ShowAlertPopupOKCancel(title, message, () => {
					GotchaSomething(id, false);
				});
			}
		}

		/// <summary>
		/// Shows a loading overlay, then asks the server for a draw; the success and failure paths
		/// both close all overlays before showing anything else.
		/// </summary>
		private void GotchaSomething(string id, bool tutorialCheck) {
			PopupUtil.ShowLoadingOverlayPopupTextKey("Gotcha.GotchaInfoLoading");
			ApiManager.Instance.CallApi("ReqNewDrawGotchaProcessor"
                , new Hashtable {
                    { "UID", ModelManager.Instance.UserDataStorage.UID },
                    { "DrawType", id },
					{ "TutorialCheck", tutorialCheck }
                }
                , (datas) => {
                    OnGotchaSuccess(id);
                }
                , (code, message, param) => {
                    GUIController.Instance.CloseEntityAllOverlayPanels();
                    // The currency name follows the same High/Low split as the confirmation text,
                    // so the shortfall error names the stone that this draw type spends.
                    if (code == ApiManager.NOT_ENOUGH_PAYMENT)
					{
						string currencyName = null;
						if (id == GotchaStatic.HighGotchaC || id == GotchaStatic.HighGotchaW)
						{
							currencyName = "SummonStone_Gold";
						}
						else if (id == GotchaStatic.LowGotchaC || id == GotchaStatic.LowGotchaW)
						{
							currencyName = "SummonStone_Ruby";
						}

						ErrorHandleUtil.Call_NOT_ENOUGH_PAYMENT(currencyName);
					}
                    else if (code == ApiManager.INVENTORY_MAX)
					{
						// Handed to the shared error handler for a full inventory. A _C draw opens
						// character expansion and a _W draw opens weapon expansion, each only when
						// that inventory's count is at or above its maximum; otherwise nothing
						// opens.
						Action openInventoryExpansion = new Action(()=>{
                            if (id == GotchaStatic.HighGotchaC || id == GotchaStatic.LowGotchaC)
                            {
                                if (ModelManager.Instance.InventoryStorage.Actors.Count >= ModelManager.Instance.InventoryStorage.MaxActor)
                                {
                                    OnInvenAddCharPressed();
                                    return;
                                }
                            }
                        
                            if (id == GotchaStatic.HighGotchaW || id == GotchaStatic.LowGotchaW)
                            {
                                if (ModelManager.Instance.InventoryStorage.Weapons.Count >= ModelManager.Instance.InventoryStorage.MaxWeapon)
                                {
                                    OnInvenAddWepPressed();
                                }
							}
						});
                        ErrorHandleUtil.ApiErrorHandler(code, null, null,  openInventoryExpansion);
					}
                    else
                    {
                        ErrorHandleUtil.ApiErrorHandler(code, message, param, null);
                    }
                });
		}

		/// <summary>
		/// Runs after a successful draw; the result is read from the API cache entry "GotchaData",
		/// not from the callback's data argument.
		/// </summary>
		private void OnGotchaSuccess(string id) {
			GUIController.Instance.CloseEntityAllOverlayPanels();

			MemoryKeyValueCache memoryKeyValueCache = ApiManager.Instance.Cache;

			// Without GotchaStorage no result is shown and no quest progress is recorded, but the
			// tutorial still advances.
			if(ModelManager.Instance.GotchaStorage != null) {
				savedResultGotcha = ModelManager.Instance.GotchaStorage.GenerateGotchaModelForResult(memoryKeyValueCache["GotchaData"] as Hashtable);
				ShowGotchaResult(savedResultGotcha);
				// Low draws count toward the gotcha quest objective and every other id toward
				// high_gotcha, one unit per draw.
				if("LowGotcha_C".Equals(id) || "LowGotcha_W".Equals(id)) {
					ModelManager.Instance.QuestStorage.StoreQuestObject(QuestObjectiveType.gotcha, "1");
				}
				else {
					ModelManager.Instance.QuestStorage.StoreQuestObject(QuestObjectiveType.high_gotcha, "1");
				}
			}
			// Advancing the phase before re-running TutorialCheck lets the next shop tutorial step
			// start after this draw.
			TutorialManager.Instance.NewNextPhase();
			StartCoroutine(TutorialCheck());
		}

		/// <summary>
		/// Opens the result popup and refreshes the view. The null check keeps BtnGotchaSomething
		/// subscribed only once however many results are shown, so one repeat press starts one
		/// draw.
		/// </summary>
		public void ShowGotchaResult(GotchaModel gotcha) {
			if(GotchaAction == null) {
				GotchaAction += BtnGotchaSomething;
			}
			GotchaPopupEntityMetaData popupEntityMetaData = new GotchaPopupEntityMetaData();
			popupEntityMetaData.Popup = GotchaPopupType.GOTCHA.ToString();
			popupEntityMetaData.Gotcha = gotcha;
			popupEntityMetaData.GotchaType = gotchaType;
			popupEntityMetaData.GotchaSomething = GotchaAction;
			popupEntityMetaData.SoundType = SoundType.GOOD_POPUP.ToString();
			GUIController.Instance.OpenEntityPopup(this.popupPath, popupEntityMetaData);
			gotchaNewView.SetInfoChange();
		}


		#region Tutorial Methods

		/// <summary>
		/// When no phase is active, MAIN_Gotcha is marked clear and SHOP is started whenever
		/// checkPhaseType accepts each; after that, any active SHOP phase shows its tooltips.
		/// </summary>
		IEnumerator TutorialCheck() {
			// Yielding a plain value resumes the coroutine on the next frame, so tutorial state is
			// read one frame after Init or a draw rather than during it.
			yield return 1f;
			if(TutorialManager.Instance != null) {
				if(TutorialManager.Instance.currenPhaseType == TutorialManager.PhaseType.NONE) {
					if(TutorialManager.Instance.checkPhaseType(TutorialManager.PhaseType.MAIN_Gotcha)) {
						TutorialManager.Instance.setClearPhaseType(TutorialManager.PhaseType.MAIN_Gotcha);
					}

					if(TutorialManager.Instance.checkPhaseType(TutorialManager.PhaseType.SHOP)) {
						TutorialManager.Instance.setPhaseType(TutorialManager.PhaseType.SHOP);
					}
				}
			}

			if (TutorialManager.Instance.currenPhaseType == TutorialManager.PhaseType.SHOP) {
                ShopTutorial();
            }
        }

        /// <summary>
        /// Only SHOP phase 0 has tooltips here: their text is cached, the current scene ends, and
        /// the Gotcha_1 tooltip list starts with its button names.
        /// </summary>
        private void ShopTutorial()
        {
            switch (TutorialManager.Instance.currentPhase)
            {
                case 0:
                    GUIController.Instance.TutorialTextCache.SetTextForCaching(Gotcha_1_Tooltips);
                    TutorialManager.Instance.EndScene();
                    TutorialManager.Instance.StartTooltips(new List<TutorialManager.TutorialInfo>[] { Gotcha_1_Tooltips }, Gotcha_1_TooltipsButtons.ToArray());
                    break;
                default:
                    break;
            }
        }

        public void Tutorial_EndEvent() {
		}

		#endregion
	}
}
