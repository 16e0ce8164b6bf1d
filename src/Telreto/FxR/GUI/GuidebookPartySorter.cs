/*
 * Manages the party list's sort dropdown. Start fills the dropdown text, restores the saved sort
 * index from PartyStorage, sorts, and asks the party list to scroll to its selected party. When
 * the user picks an entry, OnSelectionChange stores the index, re-sorts PartyStorage, saves the
 * index back there and raises SortingChanged. The party list listens to that event to recount and
 * refresh its rows.
 */
using System.Collections;
using UnityEngine;

namespace Telreto.FxR.GUI {
    /// <summary>
    /// 속성에 따른 리스트를 분류할 때의 행위를 관리하는 컨트롤러입니다.
    /// </summary>
    public class GuidebookPartySorter : ControllerBase {
        /// <summary>
        /// 가이드북의 팟 리스트 정렬 기준
        /// </summary>
        private enum SortBy {
            /// <summary>
            /// The values equal dropdown indices: 0 sorts by name, 1 by ownership.
            /// </summary>
            Name,
            Have,
        }

        // sorting 이벤트를 해결하기 위한 구문
        public event System.Action SortingChanged;

        [SerializeField]
        private UIPopupList2 popup;

        [SerializeField]
        private UILabel2 selectedLabel;

        [SerializeField]
        private UISprite downMark;
        
        [SerializeField]
        private GuidebookPartyListController guidebookListController;

        /// <summary>
        /// Chosen dropdown index. It is copied into PartyStorage.savedPartySortId so later sorter
        /// instances start from it.
        /// </summary>
        private int savedPartyId = 0;
        private GuidebookListController.GuidebookItemType selectedListType = GuidebookListController.GuidebookItemType.Party;

        public override void Init(EntityMetaData metaData) {
            base.Init(metaData);
        }

        protected override void OnDestroy() {
            base.OnDestroy();
        }

        /// <summary>
        /// 리스트 항목을 선택했을 때 호출되는 이벤트
        /// 유니티 에디터에서 호출됨
        /// </summary>
        public void OnSelectionChange() {
            // Only acts while the party list type is selected.
            if (selectedListType == GuidebookListController.GuidebookItemType.Party) {
                savedPartyId = popup.selectedId;

                SortPartyList();
                if (ModelManager.Instance.PartyStorage != null) {
                    ModelManager.Instance.PartyStorage.savedPartySortId = savedPartyId;
                }
                
                if (SortingChanged != null) {
                    SortingChanged();
                }
            }
        }
        
        public void SortPartyList() {
            PartyStorage ps = ModelManager.Instance.PartyStorage;
            // Indices other than 0 and 1 leave the order unchanged.
            switch (savedPartyId) {
                case (int)SortBy.Name:
                    ps.SortByName();
                    break;
                case (int)SortBy.Have:
                    ps.SortByHave();
                    break;
            }
        }

        public void Start() {
            // The dropdown is filled and the saved index restored before sorting, and sorting
            // happens before the list scrolls to its focus.
            SwitchDropdownList(GuidebookListController.GuidebookItemType.Party);
            SortPartyList();
            guidebookListController.SetItemFocus();
        }
        
        /// <summary>
        /// 라이브러리에서 리스트 드랍다운의 갱신을 수행합니다.
        /// </summary>
        /// <param name="guidebookType">라이브러리 리스트의 속성</param>
        public void SwitchDropdownList(GuidebookListController.GuidebookItemType guidebookType) {
            selectedListType = guidebookType;
            popup.items.Clear();
            // The text key is the prefix plus the enum name, for example
            // "Guidebook.ListOverlayPanel.DropdownListParty".
            foreach (object entry in TextManager.Instance.GetValue<System.Collections.ArrayList>("Guidebook.ListOverlayPanel.DropdownList" + guidebookType.ToString())) {
                popup.items.Add(entry as string);
            }

            if (guidebookType == GuidebookListController.GuidebookItemType.Party) {
                if(ModelManager.Instance.PartyStorage != null) {
                    savedPartyId = ModelManager.Instance.PartyStorage.savedPartySortId;
                }

                StartCoroutine(PartyDefaultValue(guidebookType));
            }
        }

        private IEnumerator PartyDefaultValue(GuidebookListController.GuidebookItemType guidebookType) {
            // In Unity, yielding a float waits one frame, not one second.
            yield return 1f;

            // The label shows the entry at the saved index in the same text list.
            selectedLabel.text = TextManager.Instance.GetValue<System.Collections.ArrayList>("Guidebook.ListOverlayPanel.DropdownList" + guidebookType.ToString())[savedPartyId] as string;
        }
    }
}
