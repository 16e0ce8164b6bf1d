/*
 * Drives the guidebook party list. The row count is a snapshot of PartyStorage.PartyListSize,
 * updated on Init, on a ListType change and on the sorter's SortingChanged event. Each row is a
 * GuidebookPartyItemController filled by SetItem with its row index and the selected party id.
 * SetCenterForList stores the id to highlight, and SetItemFocus scrolls that party's row to the
 * front.
 */
using UnityEngine;

namespace Telreto.FxR.GUI {
    /// <summary>
    /// 라이브러리 - 파티 목록 제어를 위한 컨트롤러 입니다.
    /// </summary>
    public class GuidebookPartyListController : ListControllerBase2 {
        [SerializeField]
        private GuidebookListController.GuidebookItemType listType;
        public GuidebookListController.GuidebookItemType ListType {
            get {
                return listType;
            }
            set {
                listType = value;
                this.OnItemListChanged();
            }
        }

        [SerializeField]
        private GuidebookPartySorter sorter;

        /// <summary>
        /// Id of the party to highlight; null means no row is highlighted.
        /// </summary>
        private string SelectPartyId;
        private int savedListCount = 0;

        public override void Init(EntityMetaData metaData) {
            // The snapshot is taken before base.Init, so the count is already set while the base
            // Init runs.
            savedListCount = GetNewestListItemCount();
            base.Init(metaData);
            UiList.SetVisibleIdx(0, UIListLazy.Alignment.Front);
            
            if (sorter != null) {
                sorter.SortingChanged += OnItemListChanged;
            }
        }

        protected override void OnDestroy() {
            base.OnDestroy();

            if (sorter != null) {
                sorter.SortingChanged -= OnItemListChanged;
            }
        }

        public override Transform GetListItem(int idx, Transform recycle) {
            Transform entityTransform = recycle;
            if (entityTransform == null) {
                entityTransform = this.MakeItemToAdd();
            }

            GuidebookPartyItemController entityController = entityTransform.GetComponent<GuidebookPartyItemController>();
            switch (this.listType) {
                // Only the Party type fills rows; for other types a recycled row keeps its old
                // content.
                case GuidebookListController.GuidebookItemType.Party:
                    entityController.SetItem(idx, SelectPartyId);
                    break;
            }

            return entityTransform;
        }

        public override int GetListItemCount() {
            return savedListCount;
        }

        /// <summary>
        /// 최신(DB와 일치)의 리스트 아이템 개수를 가져옵니다.
        /// /// </summary>
        public int GetNewestListItemCount() {
            GuidebookStorage gs = ModelManager.Instance.GuidebookStorage;
            if (gs != null) {
                switch (listType) {
                    case GuidebookListController.GuidebookItemType.Party:
                        // The count comes from PartyStorage; GuidebookStorage is only checked for
                        // null.
                        return ModelManager.Instance.PartyStorage.PartyListSize;
                    default:
                        return 0;
                }
            }
            return 0;
        }

        /// <summary>
        /// 리스트의 내용이 바뀌면 갱신시켜줍니다.
        /// </summary>
        private void OnItemListChanged() {
            savedListCount = this.GetNewestListItemCount();

            UiList.RefreshAll();
            UiList.SetVisibleIdx(0, UIListLazy.Alignment.Front);
        }

        /// <summary>
        /// 리스트의 아이템 중 강조할 것을 고릅니다.
        /// </summary>
        public void SetCenterForList(string idx) {
            // Only stores the id; the highlight appears when rows are next filled, and
            // SetItemFocus does the scrolling.
            SelectPartyId = idx;
        }
        
        public void SetItemFocus() {
            if (SelectPartyId != null) {
                // GetPartyID maps the stored party id to the row index used to scroll.
                int focus = ModelManager.Instance.PartyStorage.GetPartyID(SelectPartyId);
                UiList.SetVisibleIdx(focus, UIListLazy.Alignment.Front);
            }
        }
    }
}
