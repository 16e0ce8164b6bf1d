/*
 * Runs a draw from a popup. The button asks for confirmation, then calls
 * ReqDrawMileageGotchaProcessor with the user's UID while a loading overlay shows. On success the
 * overlay closes and the gotcha view in the scene refreshes. The entries in the cached
 * UpdateGotchaList then open in a result popup, and a quest objective is recorded. A second path
 * builds a GotchaModel from cached GotchaData and shows it in an info popup, whose action button
 * leads back into the confirmation through GotchaAction.
 */
using UnityEngine;
using System.Collections;
using System;
using Telreto.FxR.Common;
using Telreto.FxR.Api;
using Telreto.FxR;

namespace Telreto.FxR.GUI {
	public class SpecialGotchaController : PopupController {

		/// <summary>
		/// Passed to the info popup as its type and close behavior; the button also passes
		/// gotchaType down the confirmation path.
		/// </summary>
		string gotchaType = "win_gotcha";
		string closetype = "close_popup";

		/// <summary>
		/// Carries CashGotchaSomething to the info popup so its button can start another draw.
		/// </summary>
		event Action<string> GotchaAction;

		GotchaModel savedResultGotcha;

		private void Start() {

		}

		public override void Init(EntityMetaData metaData) {
			base.Init(metaData);
		}
		protected override void OnDestroy() {
			base.OnDestroy();
		}

		/// <summary>
		/// Closes every popup, not only this one.
		/// </summary>
		public void OnCloseButtoon() {
			GUIController.Instance.CloseEntityAllPopups();
		}

		public void WinGotchaButton() {
			CashGotchaSomething(gotchaType);
		}

		public void WinGotchaSomething(string id) {
			// This overlay is removed by CloseEntityAllOverlayPanels on both success and error.
			PopupUtil.ShowLoadingOverlayPopupTextKey("Gotcha.GotchaInfoLoading");

			ApiManager apiManager = ApiManager.Instance;
			string apiName = "ReqDrawMileageGotchaProcessor";
			Hashtable apiParams = new Hashtable();
			apiParams.Add("UID",ModelManager.Instance.UserDataStorage.UID);

			apiManager.CallApi(
				apiName,
				apiParams,
				(Hashtable datas)=>
				{
					OnGotchaSuccess(1);
				},
				(int code,string message, Hashtable param)=>
				{
					GUIController.Instance.CloseEntityAllOverlayPanels();
					// Code 206 goes to the not-enough-payment handler with "mileage"; every other
					// code goes to the generic handler.
					if(code == 206) {
						ErrorHandleUtil.Call_NOT_ENOUGH_PAYMENT("mileage");
					} else {
						ErrorHandleUtil.ApiErrorHandler(code,message,param);
					}

				}
				);
		}

		/// <summary>
		/// The draw starts only if the player presses OK on this alert.
		/// </summary>
		void CashGotchaSomething(string id) {
			PopupUtil.ShowAlertPopupOKCancel(
				"Gotcha.WinGotchaCashAlert",
				()=>{
					WinGotchaSomething(id);
				});
		}

		/// <summary>
		/// Response after requested api
		/// </summary>		
		void OnGotchaSuccess(string popupName) {
			GUIController.Instance.CloseEntityAllOverlayPanels();
			var cache = ApiManager.Instance.Cache;
			if(ModelManager.Instance.GotchaStorage != null) {
				GUIController.Instance.OpenEntityPopup("Popup/TouchBlocker",new PopupEntityMetaData{isOverlayPanel=true});
				// GotchaEnd relies on savedResultGotcha being set here first.
				savedResultGotcha = ModelManager.Instance.GotchaStorage.GenerateGotchaModelForResult(cache ["GotchaData"] as Hashtable);

				GotchaEnd();
			}
		}

		/// <summary>
		/// Response after requested api
		/// </summary>
		void OnGotchaSuccess(int drawCount) {
			// Reads the draw results from ApiManager.Instance.Cache rather than from the success
			// callback's data.
			GUIController.Instance.CloseEntityAllOverlayPanels();
			var cache = ApiManager.Instance.Cache;

			// Searches from the scene root, so the view refreshes wherever it sits in the
			// hierarchy; a missing view is skipped.
			GotchaNewView view = transform.root.GetComponentInChildren<GotchaNewView>();

			if(view != null) {
				view.SetInvenPreviews();
				view.SetInfoChange();
			}
			ArrayList updateGotchaList = cache ["UpdateGotchaList"] as ArrayList;
			if(updateGotchaList != null) {
                ArrayList invenTypes = new ArrayList();
                ArrayList invenIdxs = new ArrayList();
                

                for (int i = 0; i < updateGotchaList.Count; i++)
                {
                    var column = updateGotchaList[i] as Hashtable;
                    // Parsing through ToString accepts a string, an int or a whole-number double
                    // alike, since each prints as plain digits (12.0 prints as 12). Both lists
                    // grow together, so index i in each refers to the same entry.
                    invenTypes.Add(int.Parse(column["GotchaType"].ToString()));
                    invenIdxs.Add(int.Parse(column["InventoryIdx"].ToString()));
                }
                
				// All popups, this one included, close before the result popup opens; with no
				// UpdateGotchaList, nothing new opens.
				GUIController.Instance.CloseEntityAllPopups();
				var gotchaMeta = new EntityMetaData();
                gotchaMeta["InvenTypeList"] = invenTypes;
                gotchaMeta["InvenIdxList"] = invenIdxs;
                GUIController.Instance.OpenEntityPopup("Popup/GotchaResultPopupPanel", gotchaMeta);
			}

			// The quest objective is recorded even when no result list came back.
			if(ModelManager.Instance.QuestStorage != null) {
				ModelManager.Instance.QuestStorage.StoreQuestObject(QuestObjectiveType.mileage_gotcha,"1");
			}
		}

		void GotchaEnd() {
			GUIController.Instance.CloseEntityPopupExceptTooltip();
			// Clearing the event before ShowGotchaResult adds CashGotchaSomething again keeps a
			// single subscription, so one press starts one confirmation.
			if(GotchaAction != null) {
				GotchaAction = null;
			}

			ShowGotchaResult(savedResultGotcha);

			if(ModelManager.Instance.QuestStorage != null) {
				ModelManager.Instance.QuestStorage.StoreQuestObject(QuestObjectiveType.mileage_gotcha,"1");
			}
		}

		/// <summary>
		/// Closes the top popup and opens the info popup with the model and the retry action. It
		/// then refreshes any GotchaView preview and GotchaNewView info found under the root.
		/// </summary>
		public void ShowGotchaResult(GotchaModel gotcha) {
			GUIController.Instance.CloseEntityPopupExceptTooltip();
			GotchaAction += CashGotchaSomething;
			GotchaPopupEntityMetaData metadata = new GotchaPopupEntityMetaData {
				Popup = GotchaPopupType.INFO.ToString(),
				Gotcha = gotcha,
				GotchaType = gotchaType,
				GotchaSomething = GotchaAction,
				CloseType = closetype,
				SoundType = SoundType.GOOD_POPUP.ToString(),
			};

			GUIController.Instance.OpenEntityPopup("Popup/InfoPopup/InfoPopupPanel",metadata);
			GotchaView view = transform.root.GetComponentInChildren<GotchaView>();
			if(view != null) {
				view.SetInvenPreviews();
			}
			GotchaNewView newview = transform.root.GetComponentInChildren<GotchaNewView>();
			if(newview != null) {
				newview.SetInfoChange();
			}
		}

	}
}
