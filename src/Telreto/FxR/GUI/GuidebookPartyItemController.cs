/*
 * Fills one party entry of the guidebook and opens item info from it. SetItem takes an index into
 * PartyStorage.PartyIds, looks the party up in PartyBonusDictionary and sets its name, collected
 * state and bonus on the view. It then fills member portraits, blanks the slots from the member
 * count up to MaxSize, and sets the highlight. Each member key is also written into the StringTag
 * at the same index. OnPortraitPressed reads that tag back from the pressed object to open an info
 * popup.
 */
using UnityEngine;

namespace Telreto.FxR.GUI {
    /// <summary>
    /// 가이드북의 파티 항목 전체를 제어하기 위한 컨트롤러 입니다.
    /// </summary>
    public class GuidebookPartyItemController : ControllerBase {
        [SerializeField]
        private int MaxSize;                            // 파티 최대치

        [SerializeField]
        private System.Collections.Generic.List<StringTag> strTags;

        [SerializeField]
        private string infoPopupPath;                   // 인포 팝업의 경로

        private GuidebookPartyItemView guidebookPartyItemView;

        public override void Init(EntityMetaData metaData) {
            base.Init(metaData);
            guidebookPartyItemView = this.view as GuidebookPartyItemView;
        }

        protected override void OnDestroy() {
            base.OnDestroy();
        }

        /// <summary>
        /// 파티 항목을 설정합니다.
        /// </summary>
        /// <param name="idx">GuidebookStorage.PartyListIds를 위한 인덱스</param>
        /// <param name="_focusKey">강조할 파티 Key값</param>
        public void SetItem(int idx, string _focusKey) {
            // An index past the end of PartyIds leaves the entry as it was.
            if (ModelManager.Instance.PartyStorage.PartyIds.Count > idx) {
                GuidebookStorage guidebookStorage = ModelManager.Instance.GuidebookStorage;
                string key = ModelManager.Instance.PartyStorage.PartyIds[idx];

                // The key taken from PartyIds must be present in PartyBonusDictionary.
                PartyStorage.PartyModel model = ModelManager.Instance.PartyStorage.PartyBonusDictionary[key];

                guidebookPartyItemView.SetPartyName(model.PartyName);
                guidebookPartyItemView.SetCollected(ModelManager.Instance.PartyStorage.IsCollected(key));
                guidebookPartyItemView.SetPartyEffect(model.BonusType, model.Cycle, model.Plus, model.Multiplied);

                for (int i = 0; i < model.Members.Count; i++) {
                    // Members are cast with as, so a non-string entry gives a null key.
                    string memberKey = model.Members[i] as string;
                    strTags[i].StrTag = memberKey;

                    SlotModel memberSlot = guidebookStorage.GetInstantSlotModel(memberKey);
                    // A portrait is set only when the storage returns a slot model; otherwise that
                    // slot keeps whatever it showed before.
                    if (memberSlot != null) {
                        guidebookPartyItemView.SetTargetItem(i, memberSlot.ActorModel, ModelManager.Instance.GuidebookStorage.checkCollectItem(InventoryType.character, memberKey));
                    }
                }

                // 멤버수가 적으면 비워줌
                for (int i = model.Members.Count; i < MaxSize; i++) {
                    // For example, 3 members with MaxSize 5 switch off slots 3 and 4.
                    guidebookPartyItemView.SetTargetItem(i, false);
                }

                // focus에 대한 값이 있으면
                if (_focusKey != null) {
                    // Highlighted only when this party's key equals the focus key; a null focus
                    // key always leaves it unhighlighted.
                    if (string.Equals(key, _focusKey)) {
                        guidebookPartyItemView.setFocusOn();
                    }
                    else {
                        guidebookPartyItemView.setFocusOff();
                    }
                }
                else {
                    guidebookPartyItemView.setFocusOff();
                }
            }
        }

        /// <summary>
        /// 리스트 항목이 눌렸을 때 발생하는 이벤트를 수신합니다.
        /// </summary>
        /// <param name="sender">누른 오브젝트</param>
        public void OnPortraitPressed(GameObject sender) {
            // 아이템 정보를 띄워줄 팝업 Metadata를 생성합니다.
            string target = sender.GetComponent<StringTag>().StrTag;
            // The pressed object's StringTag holds the member key that SetItem wrote.
            GotchaPopupEntityMetaData metaData = null;
            System.Type type = ModelManager.Instance.GuidebookStorage.WhereIt(target);
            // Both branches open the INFO popup with the normal popup sound; an id of neither type
            // opens nothing.
            if (type == typeof(ActorModel)) {
                metaData = new GotchaPopupEntityMetaData {
                    Popup = GotchaPopupType.INFO.ToString(),
                    Slot = ModelManager.Instance.GuidebookStorage.GetInstantSlotModel(target),
                    SoundType = SoundType.NORMAL_POPUP.ToString()
                };
            }
            else if (type == typeof(WeaponModel)) {
                metaData = new GotchaPopupEntityMetaData {
                    Popup = GotchaPopupType.INFO.ToString(),
                    Weapon = ModelManager.Instance.GuidebookStorage.GetInstantWeaponModel(target),
                    SoundType = SoundType.NORMAL_POPUP.ToString()
                };
            }
            
            // 아이템 정보를 띄워줄 팝업을 엽니다.
            if (metaData != null) {
                GUIController.Instance.OpenEntityPopup(infoPopupPath, metaData);
            }
        }
    }
}
