/*
 * Plays the gacha draw animation for one pulled item. Init fills the view's ribbon and subject
 * from either a "slot" or a "weapon" entry in the metadata. It then points the view's end callback
 * at closing the popup through its parent object, and starts the view's composing coroutine.
 * OnDestroy clears that callback so the view keeps no reference back into this controller.
 */
using UnityEngine;

namespace Telreto.FxR.GUI {
    /// <summary>
    /// 가챠씬에서 카드 뽑을 때 나오는 애니메이션 컨트롤러
    /// </summary>
    public class GotchaPreviewPanelController : PopupController {
        private GotchaPreviewPanelView gotchaPreviewPanelView;
        
        public override void Init(EntityMetaData metaData) {
            base.Init(metaData);
            gotchaPreviewPanelView = this.view as GotchaPreviewPanelView;
            
            if (metaData != null) {
                // "slot" is checked first, so it wins when both keys are set; with neither key, or
                // with null metadata, the animation still runs with no ribbon or subject set here.
                if (metaData["slot"] != null) {
                    SlotModel slotModel = metaData["slot"] as SlotModel;
                    gotchaPreviewPanelView.SetRibbon(slotModel.ActorModel.Rank);
                    gotchaPreviewPanelView.SetActor(slotModel);
                }
                else if (metaData["weapon"] != null) {
                    WeaponModel weaponModel = metaData["weapon"] as WeaponModel;
                    gotchaPreviewPanelView.SetRibbon(weaponModel.Rank);
                    gotchaPreviewPanelView.SetWeapon(weaponModel);
                }
            }

            // The popup is closed through the parent object of this controller's transform, once
            // the view reports that its animation has ended.
            gotchaPreviewPanelView.animationEnd = () => {
                GUIController.Instance.CloseEntityPopup(transform.parent.gameObject);
            };

            StartCoroutine(gotchaPreviewPanelView.StartComposingAnimation());
        }
        
        protected override void OnDestroy() {
            base.OnDestroy();
            gotchaPreviewPanelView.animationEnd = null;
        }
    }
}
