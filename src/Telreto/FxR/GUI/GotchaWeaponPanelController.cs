/*
 * Shows a weapon from the gacha result in a panel view. Each setter first runs the parameterless
 * Init if it has not run yet, then forwards to the view's SetWeapon with its own flag pattern.
 * Only SetWeaponUpgrade stores a retrain callback, and OnRetrainButtonPressed runs that callback.
 */
using System;
using UnityEngine;

namespace Telreto.FxR.GUI {
    /// <summary>
    /// 가챠 결과창에서 소지아이템과 같은 무기가 나올 시 표시되는 패널 컨트롤러 입니다.
    /// </summary>
    public class GotchaWeaponPanelController : ControllerBase {
        private GotchaWeaponPanelView gotchaWeaponPanelView;
        /// <summary>
        /// Lets the setters work even when they are called before the metadata Init, because they
        /// run the parameterless Init themselves.
        /// </summary>
        private bool isInited = false;
        private Action retrain;

        public override void Init(EntityMetaData metadata) {
            base.Init(metadata);
            Init();
        }
        protected override void OnDestroy() {
            base.OnDestroy();
        }

        public void Init() {
            gotchaWeaponPanelView = this.view as GotchaWeaponPanelView;
            isInited = true;
        }

        /// <summary>
        /// 무기 첫 획득일때
        /// </summary>
        public void SetWeapon(WeaponModel target, bool isHaveItem, bool isGotchIn) {
            if (!isInited) {
                Init();
            }
            // The setters differ only in the flags. Here all three leading flags are false and the
            // last two come from the caller; each of the other setters sets exactly one leading
            // flag and passes true, false for the last two.
            gotchaWeaponPanelView.SetWeapon(target, false, false, false, isHaveItem, isGotchIn);
        }

        /// <summary>
        /// 중복 획득 -> 리인포스
        /// </summary>
        public void SetWeaponUpgrade(WeaponModel target, Action retrainAction) {
            if (!isInited) {
                Init();
            }
            gotchaWeaponPanelView.SetWeapon(target, true, false, false,true, false);
            retrain = retrainAction;
        }

        public void SetWeaponOpChange(WeaponModel target) {
            if (!isInited) {
                Init();
            }
            gotchaWeaponPanelView.SetWeapon(target, false, true, false, true, false);
        }

        public void SetWeaponReinforce(WeaponModel target) {
            if (!isInited) {
                Init();
            }
            gotchaWeaponPanelView.SetWeapon(target, false, false, true, true, false);
        }

        public void OnRetrainButtonPressed() {
            // With no callback stored, the button does nothing.
            if (retrain != null) {
                retrain();
            }
        }
    }
}
