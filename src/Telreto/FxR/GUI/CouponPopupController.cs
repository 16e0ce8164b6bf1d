/*
 * Coupon popup. OnCouponSubmit sends the typed code with the user UID to the ReqCouponProcessor
 * API behind a loading overlay. On success the overlays and all popups other than tooltips close,
 * and a success alert appears. On failure the overlays close and the error goes to the shared
 * error handler.
 */
using UnityEngine;
using System.Collections;
using Telreto.FxR.Api;
using Telreto.FxR.GUI;

namespace Telreto.FxR.GUI
{
    public class CouponPopupController : PopupController
    {
        [SerializeField]
        private UIInput2 couponInput;


        public override void Init(EntityMetaData metadata)
        {
            base.Init(metadata);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

        }

        public void OnCouponSubmit()
        {
            string couponCode = couponInput.text;

            Hashtable packet = CHAPacketInfo.SendPacketInfo();
            // Hashtable.Add throws if the key already exists, so the base packet must not already
            // contain UID or CouponCode.
            packet.Add("UID", ModelManager.Instance.UserDataStorage.UID);
            packet.Add("CouponCode", couponCode);
            PopupUtil.ShowLoadingOverlayPopupTextKey("Shop.CouponLoading");
            ApiManager.Instance.CallApi("ReqCouponProcessor"
                ,packet
                , datas =>
                {
                    this.OnCouponSucceed();
                }
            , (code, msg, param) =>
                {
                    GUIController.Instance.CloseEntityAllOverlayPanels();
                    ErrorHandleUtil.ApiErrorHandler(code, msg, param, null);
                }
            );
        }

        /// <summary>
        /// The loading overlay opened before the call is closed first, on this path as on the error
        /// path.
        /// </summary>
        void OnCouponSucceed()
        {
            GUIController.Instance.CloseEntityAllOverlayPanels();
            GUIController.Instance.CloseEntityPopupExceptTooltip ();
            PopupUtil.ShowAlertPopupTextKey("Shop.CouponSuccessPopup");
        }

        void OnCouponFailed()
        {
            // ErrorHandleUtil 에서 처리함.
            GUIController.Instance.CloseEntityAllOverlayPanels();
        }

    }

}
