/*
 * Base controller for alert-style popups. Init copies known metadata keys onto the PopupView:
 * title, messages, button texts and flags, icon and style. It also plays an optional sound and
 * keeps the okay and cancel actions. Pressing either button closes popups other than tooltips and
 * then runs the matching stored action. Subclasses call base.Init first and may override the
 * button handlers.
 */
using System;
using UnityEngine;

namespace Telreto.FxR.GUI
{
    /// <summary>
    /// Entity 팝업에 대한 Controller 입니다.
    /// </summary>
    public class PopupController : ControllerBase
    {
        /// <summary>
        /// Null when the view is not a PopupView. In that case only the sound and the actions are
        /// set up.
        /// </summary>
        protected PopupView popupView;

        private Action _cancelAction;
        private Action _okayAction;
        private Action _closeAction;

        /// <summary>
        /// 이 Entity Controller 를 초기화합니다.
        /// </summary>
        public override void Init(EntityMetaData metaData)
        {
            base.Init(metaData);

            // With null metadata, Init returns here. popupView stays unset and both actions stay
            // null, so the buttons only close popups.
            if (metaData == null) return;

            popupView = view as PopupView;

            if (popupView != null)
            {
                // Each key is applied only when present, so the view keeps its own defaults for
                // any key the caller left out. A value of the wrong type reaches the view as null,
                // because of the as cast.
                if (metaData["title"] != null)
                {
                    popupView.SetTitle(metaData["title"] as string);
                }
                if (metaData["msg"] != null)
                {
                    popupView.SetMessage(metaData["msg"] as string);
                }
                if (metaData["msg2"] != null)
                {
                    popupView.SetSubMessage(metaData["msg2"] as string);
                }
                if (metaData["okay_button_text"] != null)
                {
                    popupView.SetOkayButtonText(metaData["okay_button_text"] as string);
                }
                if (metaData["okay_button_enabled"] != null)
                {
                    // The flags are unboxed casts, so a non-bool value under these keys throws.
                    // PopupEntityMetaData sets both flags to true by default.
                    popupView.SetOkayButtonVisibility((bool)metaData["okay_button_enabled"]);
                }
                if (metaData["cancel_button_text"] != null)
                {
                    popupView.SetCancelButtonText(metaData["cancel_button_text"] as string);
                }
                if (metaData["cancel_button_enabled"] != null)
                {
                    popupView.SetCancelButtonVisibility((bool)metaData["cancel_button_enabled"]);
                }
                if (metaData["title_icon_path"] != null)
                {
                    popupView.SetTitleIconSprite(metaData["title_icon_path"] as string);
                }
                if (metaData["style"] != null)
                {
                    // The style text is parsed into AlertPopupType, with SINGLE passed as the
                    // default.
                    AlertPopupType alertPopupType = EnumParser.Parse<AlertPopupType>(metaData["style"] as string, AlertPopupType.SINGLE);
                    popupView.ShowStyle(alertPopupType);
                }
                else
                {
                    // When no style is given, the popup uses the SINGLE style.
                    popupView.ShowStyle(AlertPopupType.SINGLE);
                }
                if (metaData["title_icon_path"] != null)
                {
                    popupView.SetTitleIconSprite(metaData["title_icon_path"] as string);
                }
            }

            if (metaData["sound_type"] != null)
            {
                // sound_type must name a SoundType member, and NONE is passed as the default.
                SoundController.Instance.PlayEffect(EnumParser.Parse<SoundType>(metaData["sound_type"] as string, SoundType.NONE));
            }

            // The actions are read whether or not the view is a PopupView. An entry that is not a
            // plain Action becomes null.
            _okayAction = metaData["okay_action"] as Action;
            _cancelAction = metaData["cancel_action"] as Action;
        }

        //############################//
        //##### Event 처리 메서드 #####//
        //###########################//

        /// <summary>
        /// 팝업의 확인버튼을 눌렀을 때 호출됩니다.
        /// </summary>
        public virtual void OnOkayPressed()
        {
            // Popups are closed before the action runs, so a popup that the action opens is not
            // closed by this call.
            GUIController.Instance.CloseEntityPopupExceptTooltip();

            if (_okayAction != null)
            {
                _okayAction.Invoke();
            }
        }

        /// <summary>
        /// 팝업의 취소버튼을 눌렀을 때 호출됩니다.
        /// </summary>
        public virtual void OnCancelPressed()
        {
            GUIController.Instance.CloseEntityPopupExceptTooltip();

            if (_cancelAction != null)
            {
                _cancelAction.Invoke();
            }
        }
    }
}
