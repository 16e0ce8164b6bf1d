/*
 * Turns server API error codes into localized alert popups: ApiErrorHandler picks a popup by code
 * and routes each case to a small Show method. Every path returns true, including NOT_MESSAGE,
 * which shows nothing, and unknown codes, which show the raw number. The optional callback reaches
 * only the not-enough-payment, inventory-full and unknown-code popups. Call_NOT_ENOUGH_PAYMENT is
 * the entry point for shortage errors: it packs the currency key into the param Hashtable and
 * supplies a callback that opens the matching shop.
 */
using Telreto.FxR;
using Telreto.FxR.Api;
using Telreto.FxR.GUI;
using System;
using System.Collections;

public static class ErrorHandleUtil {
	public static bool ApiErrorHandler(int errorCode, string message = null, Hashtable param = null, Action callback = null) {

		switch (errorCode) {
			case ApiManager.NOT_ENOUGH_PAYMENT:
				return ShowNotEnoughPayment(param, callback);
			case ApiManager.INVENTORY_MAX:
				return ShowInventoryFull(callback);
			case ApiManager.INVALID_VALUE:
				return ShowNoEquip();
			case ApiManager.FIND_NOT_FOUND_POST:
				return ShowInvalidPresent();
			case ApiManager.COUPON_NOT_FOUND_COUPON_CODE:
				return ShowInvalidCoupon();
			case ApiManager.WRONG_WORD_USING:
				return ShowUserIdSettingFailed();
			case ApiManager.COUPON_ALREADY_USING_COUPON:
				return ShowCouponAlreadyUsed();
			case ApiManager.COUPON_USING_COUNT_OVER:
				return ShowCouponUseCountOver();
			case ApiManager.COUPON_USING_ONLY_OWNER:
				return ShowCouponOwnerOnly();
			case ApiManager.COUPON_NOT_USING_TIME:
				return ShowCouponNotUsableNow();
			case ApiManager.ALREADY_TAKE_BACKUP_DATA:
				return ShowBackupAlreadyTaken();
			case ApiManager.FIND_NOT_FOUND_USER_DATA:
				return ShowSaveDataInNumberFailed();
			case ApiManager.FIND_NOT_FOUND_FRIEND_DATA:
				return ShowUserInfoLoadingFailed();
			case ApiManager.COUDE_NOT_CONNECT_TO_HOST:
				return ShowNetworkFailed();
			case ApiManager.SAVE_DATA_OUT_FAILED:
				return ShowSaveDataOutFailed();
			// NOT_MESSAGE counts as handled but shows no popup.
			case ApiManager.NOT_MESSAGE:
				return true;
			// A code with no case falls through to a popup that shows the raw number, and the
			// callback is still passed to that popup.
			default:
				return ShowUnknownErrorCode(errorCode, callback);
		}
	}

	private static bool ShowNetworkFailed() {
		PopupUtil.ShowAlertPopupTextKey("Error.NetworkFailed", null);
		return true;
	}

	private static bool ShowNotEnoughPayment(Hashtable param, Action action) {
		// Without both a param table and a callback there is nothing to choose between or to
		// offer, so a generic shortage popup is shown instead.
		if (param == null || action == null) {
			PopupUtil.ShowAlertPopupTextKey("Error.NotEnoughErrorPopup.", null);
			return true;
		}

		// The "NotEnoughType" value selects the branch below; a type that matches none of them
		// shows no popup but still returns true.
		var NotEnoughType = param["NotEnoughType"].ToString();

		// Mileage gets a plain alert that never uses the callback, unlike the ruby, crystal and
		// summon stone branches.
		if (NotEnoughType.Equals("mileage")) {
			string title = TextManager.Instance["Error.NotEnougMileagePopup.Title"];
			string message = string.Format(TextManager.Instance["Error.NotEnougMileagePopup.Contents"]);

			PopupUtil.ShowAlertPopup(title, message);
		} else if (NotEnoughType.Equals("ruby") || NotEnoughType.Equals("crystal")) {
			string title = TextManager.Instance[NotEnoughType.Equals("ruby") ? "Error.NotEnoughErrorPopupRuby.Title" : "Error.NotEnoughErrorPopupCrystal.Title"];
			string message = string.Format(TextManager.Instance[NotEnoughType.Equals("ruby") ? "Error.NotEnoughErrorPopupRuby.Contents" : "Error.NotEnoughErrorPopupCrystal.Contents"]);

			// The callback goes to an OK/Cancel popup rather than a plain alert.
			PopupUtil.ShowAlertPopupOKCancel(title, message, action);
		} else if (NotEnoughType.Equals("SummonStone_Ruby") || NotEnoughType.Equals("SummonStone_Silver") || NotEnoughType.Equals("SummonStone_Gold")) {
			string SummonStoneName = null;
			if (NotEnoughType.Equals("SummonStone_Ruby")) {
				SummonStoneName = TextManager.Instance["Gotcha.StableLabels.Gotcha.SummonStone_Ruby"];
			} else if (NotEnoughType.Equals("SummonStone_Silver")) {
				SummonStoneName = TextManager.Instance["Gotcha.StableLabels.Gotcha.SummonStone_Silver"];
			} else if (NotEnoughType.Equals("SummonStone_Gold")) {
				SummonStoneName = TextManager.Instance["Gotcha.StableLabels.Gotcha.SummonStone_Gold"];
			}

			string title = TextManager.Instance["Error.NotEnoughErrorPopupSummonStone.Title"];
			// The localized stone name from the matching label key is formatted into the shared
			// summon stone message; for example, SummonStone_Silver fills in the Silver label.
			string message = string.Format(TextManager.Instance["Error.NotEnoughErrorPopupSummonStone.Contents"], SummonStoneName);

			PopupUtil.ShowAlertPopupOKCancel(title, message, action);
		}
	
		return true;
	}

	private static bool ShowInventoryFull(Action action) {

		string title = TextManager.Instance["Error.InventoryFullErrorPopup.Title"];
		string message = string.Format(TextManager.Instance["Error.InventoryFullErrorPopup.Contents"]);
		PopupUtil.ShowAlertPopup(title, message, action);

		return true;
	}

	private static bool ShowNoEquip() {
		string title = TextManager.Instance["Inventory.NoEquipPopup.Title"];
		string message = string.Format(TextManager.Instance["Inventory.NoEquipPopup.Contents"]);
		PopupUtil.ShowAlertPopup(title, message, null);

		return true;
	}

	private static bool ShowInvalidPresent() {
		PopupUtil.ShowAlertPopupTextKey("Error.InvalidPresentErrorPopup", null);

		return true;
	}

	private static bool ShowInvalidCoupon() {
		PopupUtil.ShowAlertPopupTextKey("Error.InvalidCouponErrorPopup", null);

		return true;
	}

	private static bool ShowUserIdSettingFailed() {
		PopupUtil.ShowAlertPopupTextKey("Settings.UserIdSettingFailed", null);
		return true;
	}

	private static bool ShowCouponAlreadyUsed() {
		PopupUtil.ShowAlertPopupTextKey("Error.COUPON_ALREADY_USING_COUPON", null);
		return true;
	}

	private static bool ShowCouponUseCountOver() {
		PopupUtil.ShowAlertPopupTextKey("Error.COUPON_USING_COUNT_OVER", null);
		return true;
	}


	private static bool ShowCouponOwnerOnly() {
		PopupUtil.ShowAlertPopupTextKey("Error.COUPON_USING_ONLY_OWNER", null);
		return true;
	}


	private static bool ShowCouponNotUsableNow() {
		PopupUtil.ShowAlertPopupTextKey("Error.COUPON_NOT_USING_TIME", null);
		return true;
	}

	private static bool ShowBackupAlreadyTaken() {
		PopupUtil.ShowAlertPopupTextKey("Error.ALREADY_TAKE_BACKUP_DATA", null);
		return true;
	}

	private static bool ShowSaveDataInNumberFailed() {
		PopupUtil.ShowAlertPopupTextKey("Settings.SaveDataInNumberFailedPop", null);
		return true;
	}

	private static bool ShowUserInfoLoadingFailed() {
		PopupUtil.ShowAlertPopupTextKey("UserinformationMessage.UserInfoLoadingFailedPopup", null);
		return true;
	}

	private static bool ShowSaveDataOutFailed() {
		PopupUtil.ShowAlertPopupTextKey("Error.SaveDataOutFailedPop", null);
		return true;
	}

	private static bool ShowUnknownErrorCode(int errorCode, Action action) {
		PopupUtil.ShowAlertPopup("Err Code not fix", "code index : " + errorCode, action);
		return true;
	}


	/// <summary>
	/// 결제금액 부족 관련 에러 핸들링 (재화 key, 숫자 들어감)
	/// </summary>
	/// <param name="val">Value.</param>
	public static bool Call_NOT_ENOUGH_PAYMENT(string val) {
		// Shortcut for shortage errors: val is the currency key that is read back as
		// NotEnoughType, such as "ruby", "crystal" or a SummonStone_ key.
		int errorCode = ApiManager.NOT_ENOUGH_PAYMENT;
		Hashtable param = new Hashtable();
		param.Add("NotEnoughType", val);

		// The lambda captures val, so the callback opens the shop for the same currency that chose
		// the popup text.
		return ErrorHandleUtil.ApiErrorHandler(errorCode, null, param, () => {
			// crystal, ruby
			if (val.Equals("ruby") || val.Equals("crystal")) {
				// For ruby the shop key is "ruby2", and for crystal it stays "crystal"; the same
				// key is used for PressedPlus and for the shop info lookup.
				PopupEntityMetaData popupEntityMetaData = new PopupEntityMetaData();
				popupEntityMetaData.PressedPlus = (val.Equals("ruby")) ? "ruby2" : "crystal" ;
				popupEntityMetaData.SoundType = SoundType.NORMAL_POPUP.ToString();

				// Shop info is loaded first, and the entity shop popup opens only in the
				// completion callback of that load.
				PageInfoUtil.LoadShopInfo(ShopInfoMatch.Reverse((val.Equals("ruby")) ? "ruby2" : "crystal"), () => {
					GUIController.Instance.OpenEntityShopPopup(popupEntityMetaData);
				});
			} else if (val.Equals("SummonStone_Ruby") || val.Equals("SummonStone_Silver") || val.Equals("SummonStone_Gold")) {
				// Tab index for the summon stone shop: Gold keeps the default 0, Silver sets 1 and
				// Ruby sets 2.
				int tapPos = 0;

				if (val.Equals("SummonStone_Silver")) {
					tapPos = 1;
				}
				if (val.Equals("SummonStone_Ruby")) {
					tapPos = 2;
				}

				// The tab index reaches SmShopPopupPanel through the metadata under the key
				// "TapPos".
				var obj = new PopupEntityMetaData() { { "TapPos", tapPos } };

				GUIController.Instance.OpenEntityPopup("Popup/SmShopPopupPanel", obj);
			}

		});
	}
}
