/*
 * Popup controller for buying a revival during a run. On Init it requests the revival product list
 * from the server if the shop cache is empty. OnButtonPressed checks the tutorial gate and the
 * view's button state, compares the player's crystals with the product price and then calls
 * BillingICallApi in every case. A successful purchase response calls Resurrection, which acts
 * only in the GAMEOVER phase and revives the party through HeroEffect. OnExitButtonPressed ends
 * the run instead, and GetProductId maps a price type and a revival count to a configured product
 * id.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Telreto.FxR.Api;
using UnityEngine;

namespace Telreto.FxR.GUI
{
	public class ItemController : PopupController
	{
		[SerializeField]
		List<string> productIdCrystal = new List<string> ();
		[SerializeField]
		List<string> productIdDirectPayment = new List<string> ();
		[SerializeField]
		List<string> productIdDirectPaymentForIOS = new List<string> ();

		public override void Init (EntityMetaData metaData)
		{
			base.Init (metaData);
			// The product list is requested only while the cached revival products are empty. The
			// success callback does nothing here.
			if (ModelManager.Instance.ShopStorage.RevivalProducts.Count == 0) {
				ApiManager.OnResponse responseCallback = (datas) => {
				};

				ApiManager.OnFailed failedCallback = (code, message, param) => {
					// Any failure first closes all overlay panels, then routes to the matching
					// error handler.
					GUIController.Instance.CloseEntityAllOverlayPanels ();
					if (code == 206) { // NOT_ENOUGH_PAYMENT
						ErrorHandleUtil.Call_NOT_ENOUGH_PAYMENT ("crystal");
					} else {
						ErrorHandleUtil.ApiErrorHandler (code, message, param);
					}
				};
				ApiManager.Instance.CallApi ("ReqProductListProcessor", new Hashtable {
					{ "UID", ModelManager.Instance.UserDataStorage.UID },
					{ "Ruby", OfflineManager.Instance.Ruby },
					{ "ProductType", (Int32)ProductType.SHOP_REVIVAL }
				}, responseCallback, failedCallback);
			}

		}

		private IEnumerator UseStartItemCoroutine ()
		{

			// Waits two frames before checking whether the start berserk item applies.
			yield return 1;
			yield return 1;

			// Applies only outside the tutorial, with at least one berserk item left and on stage
			// 0. The run then gets berserk at 2.5 times the base duration, for example 7.5 s with
			// the default of 3.
			if (!TutorialController.Instance.IsTutorial &&
			    ModelManager.Instance.GamePlayStorage.BerserkItmeLeft > 0 &&
			    ScoreController.Instance.ScoreModel.Stage == 0) {
				Time.timeScale = 1;
				ScoreController.Instance.UseStartBerserk ();
				PhaseController.Instance.PlayGameAgain (false);
				HeroController.Instance.HeroEffect.ProcessBerserk (HeroController.Instance.HeroEffect.BerserkDuration * 2.5f);
			}

		}

		public void OnButtonPressed ()
		{

			ItemView view = this.view as ItemView;

			// During the in-game normal tutorial phase, the press goes through only if
			// InputController accepts the item use.
			if (TutorialController.Instance.IsTutorial &&
			    TutorialManager.Instance.currenPhaseType == TutorialManager.PhaseType.IN_GAME_NORMAL) {
				if (!InputController.Instance.CallItemUse ()) {
					return;
				}
			}

			if (!view.IsEnableButton)
				return;
			
			int cur = OfflineManager.Instance.Crystal;
			var productId = GetProductId (ProductType.SHOP_CRYSTAL,
				ScoreController.Instance.ScoreModel.RevivalUse);
			// The product is looked up by the crystal product id for the current revival count.
			// The lookup uses RevivalProducts, so it relies on Init's request having filled it.
			var productInfo = ModelManager.Instance.ShopStorage.RevivalProducts [productId];
			// With too few crystals, a processing popup is shown for every store except the four
			// listed names, then the phase coroutines stop and the game-over item is hidden. The
			// purchase request below is sent in both cases.
			if (cur < productInfo.Price) {

				if (!ModelManager.Instance.ShopStorage.currentStoreName.Equals ("chinamobile") && !ModelManager.Instance.ShopStorage.currentStoreName.Equals ("chinamobilemm") && !ModelManager.Instance.ShopStorage.currentStoreName.Equals ("chinatelecomofficial") && !ModelManager.Instance.ShopStorage.currentStoreName.Equals ("chinaunicomofficial")) {
					VisualizationController.Instance.ShowRevivalProcessingPopup (true);
				}
				PhaseController.Instance.StopAllCoroutines ();
				VisualizationController.Instance.HideGameOverItem ();
			}
			BillingICallApi ();
		}

		public void BillingICallApi ()
		{
			ApiManager.Instance.CallApi ("ReqProductPurchaseProcessor", new Hashtable {
				{ "UID", ModelManager.Instance.UserDataStorage.UID },
				{ "Ruby", OfflineManager.Instance.Ruby },
				{ "ProductIdx" ,(this.view as ItemView).CurProductInfo.ProductIdx},
				{ "TutorialPhase", TutorialManager.Instance.Phase },
				{ "TutorialCondition", TutorialController.Instance.PossibleInput }
			}, (datas) => {
				if (!ModelManager.Instance.ShopStorage.currentStoreName.Equals ("chinamobile") && !ModelManager.Instance.ShopStorage.currentStoreName.Equals ("chinamobilemm") && !ModelManager.Instance.ShopStorage.currentStoreName.Equals ("chinatelecomofficial") && !ModelManager.Instance.ShopStorage.currentStoreName.Equals ("chinaunicomofficial")) {
					VisualizationController.Instance.ShowRevivalProcessingPopup (false);
				}
				
                // The "Tutorial" flag is compared with the text of true. If it matches, the
                // tutorial input step is reported first. Every branch then revives with a
                // non-typical resurrection.
                if(datas.ContainsKey("Tutorial"))
                {
                    if (datas["Tutorial"].ToString().Equals(true.ToString()))
                        {
                        InputController.Instance.CallItemUse();
                        Resurrection(false);
                    }
                    else
                    {
                        Resurrection(false);
                    }
                }
                else{
                Resurrection(false);
                }
				
				
			}, (code, message, param) => {
				// On failure, the processing popup is hidden under the same store-name rule as
				// above, then the payment failure popup is shown.
				if (!ModelManager.Instance.ShopStorage.currentStoreName.Equals ("chinamobile") && !ModelManager.Instance.ShopStorage.currentStoreName.Equals ("chinamobilemm") && !ModelManager.Instance.ShopStorage.currentStoreName.Equals ("chinatelecomofficial") && !ModelManager.Instance.ShopStorage.currentStoreName.Equals ("chinaunicomofficial")) {
					VisualizationController.Instance.ShowRevivalProcessingPopup (false);
				}


				VisualizationController.Instance.ShowRevivalFailPayPopup ();

			});
		}

		/// <summary>
		/// Revives without a purchase request and marks the resurrection as typical.
		/// </summary>
		public void OnButtonPressedTypical ()
		{
			Resurrection(true);
		}

		void Resurrection(bool isTypicalResurrection)
		{
			// Although TIMEOVER passes the outer test, the inner test lets only GAMEOVER through.
			if (PhaseController.Instance.CurrentGamePhase == GamePhase.TIMEOVER ||
			    PhaseController.Instance.CurrentGamePhase == GamePhase.GAMEOVER) {
				if (PhaseController.Instance.CurrentGamePhase != GamePhase.FINAL &&
				    PhaseController.Instance.CurrentGamePhase == GamePhase.GAMEOVER) {
					// Order matters: time scale and phase are restored before the heroes are
					// revived. The elapsed play time is then subtracted, and a berserk run starts
					// so the revived party is protected.
					Time.timeScale = 1;
					ScoreController.Instance.UseResurrection ();
					PhaseController.Instance.PlayGameAgain (true);
					HeroController.Instance.HeroEffect.ProcessResurrection (true, isTypicalResurrection);
					ScoreController.Instance.AddTime (-ScoreController.Instance.PlayTime);
					HeroController.Instance.HeroEffect.ProcessBerserk ();
					HellModeController.Instance.Phase = HellModeController.HellModePhase.NONE;
				}
			}
		}

		public void OnExitButtonPressed ()
		{
			// Applies in TIMEOVER or GAMEOVER. It restores the time scale, stops pending phase
			// coroutines and finalizes the run with 0.
			if (PhaseController.Instance.CurrentGamePhase == GamePhase.TIMEOVER ||
			    PhaseController.Instance.CurrentGamePhase == GamePhase.GAMEOVER) {
				if (PhaseController.Instance.CurrentGamePhase != GamePhase.FINAL) {
					Time.timeScale = 1;
					PhaseController.Instance.StopAllCoroutines ();
					PhaseController.Instance.FinalizeIngame (0);
				}
			}
		}

		/// <summary>
		/// Returns null for any other price type. The index must be within the configured list's
		/// range.
		/// </summary>
		public string GetProductId (ProductType priceType, int index)
		{
			if (priceType == ProductType.SHOP_CRYSTAL) {
				return productIdCrystal [index];
			} else if (priceType == ProductType.SHOP_DICRECT_PAYMENT) {
				return productIdDirectPayment [index];
			}

			return null;
		}
	}
}
