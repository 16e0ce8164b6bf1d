/*
 * Shows the summary screen after a gacha pull. Init reads two parallel metadata lists, type codes
 * and inventory keys, and setList looks each pair up in InventoryStorage to give up to ten slot
 * objects a rank frame and a thumbnail. ShowListCoroutine then reveals the slots one at a time
 * with a shrinking pop and a sound. When it finishes, it shows the summon count, focuses the first
 * slot and sets listShowChk; until then the close and portrait handlers do nothing. Focusing a
 * slot refills one shared SlotModel to drive the view's info and preview. A shop tutorial check
 * runs 1.2 seconds after Init.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Telreto.FxR.GUI {
    /// <summary>
    /// 가챠 쓱 이후 요약 화면을 제어하기 위한 컨트롤러
    /// </summary>
    public class GotchaResultPopupController : PopupController {
        private GotchaResultPopupView gotchaResultView;
        private InventoryStorage inventoryStorage;
        /// <summary>
        /// Type code per pulled item, matched to invenIdxList by index: 0 means a character and any
        /// other value a weapon. Entries are parsed through ToString, so any element whose text is
        /// an integer works.
        /// </summary>
        private ArrayList invenTypeList;
        /// <summary>
        /// Inventory keys of the pulled items, in the same order as invenTypeList. Its Count
        /// decides how many slots are filled and revealed.
        /// </summary>
        private ArrayList invenIdxList;
        
        [SerializeField]
        private AudioClip EffectSound;
        [SerializeField]
        private GameObject[] ListObj = new GameObject[10];
        /// <summary>
        /// Index of the slot shown in detail; the OnPortraitPressed_N handlers move it.
        /// </summary>
        private int listFocus;
        /// <summary>
        /// SelectedRing child of the focused slot, kept so the previous ring can be hidden when
        /// focus moves.
        /// </summary>
        private GameObject SelectedRingObj;
        /// <summary>
        /// False while the reveal is running; the close and portrait handlers check it.
        /// </summary>
        private bool listShowChk = false;

        [SerializeField]
        private SlotModel virtualSlotModel;

        [SerializeField]
        private List<TutorialManager.TutorialInfo> Gotcha_3_Tooltips;

        public override void Init(EntityMetaData metaData) {
            base.Init(metaData);
            gotchaResultView = this.view as GotchaResultPopupView;

            inventoryStorage = ModelManager.Instance.InventoryStorage;
            invenTypeList = metaData["InvenTypeList"] as ArrayList;
            invenIdxList = metaData["InvenIdxList"] as ArrayList;

            listFocus = 0;
            // setList also starts the reveal coroutine, so focus and input become ready only when
            // that finishes.
            this.setList();

            StartCoroutine(TutorialCheck());
        }

        private void Update() {
        }

        protected override void OnDestroy() {
            base.OnDestroy();
        }

        private void setList() {
            // All ten slots are hidden first, so slots past the result count stay hidden.
            for (int i = 0; i < 10; i++) {
                if (ListObj[i] != null) {
                    ListObj[i].SetActive(false);
                }
            }

            for (int i = 0; i < invenIdxList.Count; i++) {
                string targetRank;
                string targetImageValue;
                
                if (int.Parse(invenTypeList[i].ToString()) == 0) {
                    ActorModel actor = inventoryStorage.GetActorByKey(int.Parse(invenIdxList[i].ToString()));
                    targetRank = actor.Rank;
                    targetImageValue = actor.skinName;
                }
                else {
                    WeaponModel weapon = inventoryStorage.GetWeaponByKey(int.Parse(invenIdxList[i].ToString()));
                    targetRank = weapon.Rank;
                    targetImageValue = weapon.keyImageValue;
                }

                // The slot is switched on while its children are filled, then hidden again right
                // after, so that ShowListCoroutine can reveal it later.
                ListObj[i].SetActive(true);
                GameObject currentItem = ListObj[i];

                foreach (Transform childItem in currentItem.transform) {
                    if (childItem.name.Equals("Angle")) {
                        // The frame texture name comes from the lowercased rank; for example rank
                        // "SR" loads "guidebook_outline_party_sr".
                        string frameSpriteName = "guidebook_outline_party_" + targetRank.ToLower();
                        childItem.gameObject.GetComponent<UITexture>().mainTexture = ResourceManager.Instance.LoadDefaultResource(frameSpriteName);
                    }

                    if (childItem.name.Equals("ItemImg")) {
                        childItem.gameObject.GetComponent<UITexture>().mainTexture = ResourceManager.Instance.LoadThumbResource(targetImageValue);
                    }
                }
                ListObj[i].SetActive(false);
            }

            StartCoroutine(ShowListCoroutine(invenIdxList.Count));
        }

        private IEnumerator ShowListCoroutine(int count) {
            // Half a second passes before the first slot appears.
            yield return new WaitForSeconds(0.5f);
            listShowChk = false;
            for (int i = 0; i < count; i++) {
                float scaleVal = 1.4f;
                ListObj[i].SetActive(true);

                if (EffectSound != null && ModelManager.Instance.SettingStorage.EffectSound) {
                    AudioSource.PlayClipAtPoint(EffectSound, ListObj[i].transform.position);
                }

                // Pop-in: the scale starts at 1.4 and drops 0.08 every 0.01 s until it falls below
                // 1, about six steps (1.4, 1.32, … near 1.0). The last scale applied is the last
                // one still at or above 1.
                while (scaleVal >= 1f) {
                    ListObj[i].transform.localScale = new Vector3(scaleVal, scaleVal, 1f);
                    scaleVal -= 0.08f;
                    yield return new WaitForSeconds(0.01f);
                }
                yield return new WaitForSeconds(0.1f);
            }
            // 0.2 s after the last slot, the count and first focus appear and input opens.
            yield return new WaitForSeconds(0.2f);
            this.gotchaResultView.setSummonCountInfo(invenIdxList.Count);
            // A delay of 0 plays the first character's quote sound at once.
            this.setListFocus(0f);

            listShowChk = true;
        }

        /// <summary>
        /// Marks the slot at listFocus with its SelectedRing and fills the view from the focused
        /// item. The delay is only used for a character's quote sound.
        /// </summary>
        private void setListFocus(float delay) {
            if (ListObj[listFocus] != null) {
                GameObject currentItem = ListObj[listFocus];

                foreach (Transform childItem in currentItem.transform) {
                    if (childItem.name.Equals("SelectedRing")) {
                        if (SelectedRingObj != null) {
                            SelectedRingObj.SetActive(false);
                        }
                        SelectedRingObj = childItem.gameObject;
                        SelectedRingObj.SetActive(true);
                    }
                }
                
                // Both are cleared first, so a weapon does not linger when a character is focused,
                // nor a character when a weapon is.
                virtualSlotModel.ActorModel = null;
                virtualSlotModel.WeaponModel = null;
                
                // Uses the same type codes as setList; the bool passed to setInfo and SetPreview
                // is true only for weapons.
                if (int.Parse(invenTypeList[listFocus].ToString()) == 0) {
                    ActorModel actor = inventoryStorage.GetActorByKey(int.Parse(invenIdxList[listFocus].ToString()));
                    virtualSlotModel.ActorModel = actor;
                    gotchaResultView.SetRibbon(actor.Rank);
                    gotchaResultView.setInfo(virtualSlotModel, false);

                    gotchaResultView.SetPreview(virtualSlotModel, false);

                    if (SoundController.Instance != null) {
                        // Only characters play a quote sound; focusing a weapon plays nothing.
                        SoundController.Instance.PlayEffectIndependant(delay, actor.quoteSoundName);
                    }
                }
                else {
                    WeaponModel weapon = inventoryStorage.GetWeaponByKey(int.Parse(invenIdxList[listFocus].ToString()));
                    virtualSlotModel.WeaponModel = weapon;
                    
                    gotchaResultView.SetRibbon(weapon.Rank);
                    gotchaResultView.setInfo(virtualSlotModel, true);

                    gotchaResultView.SetPreview(virtualSlotModel, true);
                }
            }
        }

        public void OnCloseButtoon() {
            // Ignored until the reveal has finished.
            if(listShowChk == false)
                return;

            GUIController.Instance.CloseEntityAllPopups();

            // After every popup is closed, the mileage popup flag is raised once mileage has
            // reached its maximum; this method only sets the flag, it never clears it.
            if (ModelManager.Instance.GotchaStorage.GotchaMileage >= ModelManager.Instance.GotchaStorage.GotchaMileageMax) {
                ModelManager.Instance.GotchaStorage.GotchaMileagePopShow = true;
            }
        }

        public void OnPortraitPressed_0() {
            // Each of the ten portrait handlers moves focus to its own fixed index. A press on the
            // slot already focused, or a press during the reveal, does nothing.
            if (listFocus != 0 && listShowChk == true) {
                listFocus = 0;
                this.setListFocus(0f);
            }
        }

        public void OnPortraitPressed_1() {
            if (listFocus != 1 && listShowChk == true) {
                listFocus = 1;
                this.setListFocus(0f);
            }
        }

        public void OnPortraitPressed_2() {
            if (listFocus != 2 && listShowChk == true) {
                listFocus = 2;
                this.setListFocus(0f);
            }
        }

        public void OnPortraitPressed_3() {
            if (listFocus != 3 && listShowChk == true) {
                listFocus = 3;
                this.setListFocus(0f);
            }
        }

        public void OnPortraitPressed_4() {
            if (listFocus != 4 && listShowChk == true) {
                listFocus = 4;
                this.setListFocus(0f);
            }
        }

        public void OnPortraitPressed_5() {
            if (listFocus != 5 && listShowChk == true) {
                listFocus = 5;
                this.setListFocus(0f);
            }
        }

        public void OnPortraitPressed_6() {
            if (listFocus != 6 && listShowChk == true) {
                listFocus = 6;
                this.setListFocus(0f);
            }
        }

        public void OnPortraitPressed_7() {
            if (listFocus != 7 && listShowChk == true) {
                listFocus = 7;
                this.setListFocus(0f);
            }
        }

        public void OnPortraitPressed_8() {
            if (listFocus != 8 && listShowChk == true) {
                listFocus = 8;
                this.setListFocus(0f);
            }
        }

        public void OnPortraitPressed_9() {
            if (listFocus != 9 && listShowChk == true) {
                listFocus = 9;
                this.setListFocus(0f);
            }
        }

        public void OnWeChatButtoon() {
            // If WeChat is installed, a confirm popup runs WeChatSendMessage on OK; otherwise a
            // text alert is shown.
            if (WeiboManager.Instance.GetWeChatInstalled()) {
                PopupUtil.ShowAlertPopupOKCancel("GameResult.WeChatPopup", WeChatSendMessage);
            }
            else {
                PopupUtil.ShowAlertPopupTextKey("GameResult.WeChatPopup2");
            }
        }

        private void WeChatSendMessage() {
            WeiboManager.Instance.WeChatSendMessage();
        }

        private IEnumerator TutorialCheck() {
            // Waits 1.2 s after Init before checking the tutorial phase.
            yield return new WaitForSeconds(1.2f);
            if (TutorialManager.Instance.currenPhaseType == TutorialManager.PhaseType.SHOP) {
                ShopTutorial();
            }
        }
        
        /// <summary>
        /// Only phase 2 acts. It caches the text of Gotcha_3_Tooltips, ends the current tutorial
        /// scene and then starts those tooltips; other phases do nothing.
        /// </summary>
        private void ShopTutorial() {
            int currentPhase = TutorialManager.Instance.currentPhase;

            // Phase check - 3번으로 넘어가기
            switch (currentPhase) {
                case 2:
                    GUIController.Instance.TutorialTextCache.SetTextForCaching(Gotcha_3_Tooltips);

                    TutorialManager.Instance.EndScene();
                    TutorialManager.Instance.StartTooltips(new []{Gotcha_3_Tooltips});
                    break;
            }
        }

        public void Tutorial_EndEvent() {
            // Called when a tooltip sequence ends; advances the tutorial through NewSkipPhase.
            TutorialManager.Instance.NewSkipPhase();
        }
    }
}
