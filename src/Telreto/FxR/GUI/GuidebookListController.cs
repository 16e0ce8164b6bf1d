/*
 * Feeds a lazy UI list with guidebook rows, each holding the row item's Portraits ids taken in
 * order from heroIds or weaponIds. The row count is a snapshot that is updated only on Init, on a
 * ListType change or on the sorter's SortingChanged event. Each update also refreshes the list and
 * scrolls back to the first row. GetListItem turns a row index into a slice of the id list and
 * fills or blanks each slot.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Telreto.FxR.GUI {
    public class GuidebookListController : ListControllerBase2 {
        /// <summary>
        /// 가이드북에서 팝업에 띄울 수 있는 속성
        /// </summary>
        public enum GuidebookItemType {
            Actor,          // 캐릭터
            Weapon,         // 무기
            Party,          // 팟
        };

        [SerializeField]
        private GuidebookItemType listType;
        public GuidebookItemType ListType {
            get { return listType; }
            // Setting the type at once recounts, refreshes and scrolls to the front.
            set {
                listType = value;
                this.OnItemListChanged();
            }
        }

        [SerializeField]
        private GuidebookSorter sorter;

        // 스냅샷을 자주 변경하면 아이템이 보이지 않는 버그가 생기기 때문에 별도로 스냅샷 기능을 구현합니다.
        private int savedListItemCount = 0;

        public override void Init(EntityMetaData metaData) {
            base.Init(metaData);
            savedListItemCount = this.GetNewestListItemCount();
            UiList.SetVisibleIdx(0, UIListLazy.Alignment.Front);

            if (sorter != null) {
                // The handler is removed again in OnDestroy, so a destroyed list is not called on
                // later sorts.
                sorter.SortingChanged += OnItemListChanged;
            }
        }

        protected override void OnDestroy() {
            base.OnDestroy();

            if (sorter != null) {
                sorter.SortingChanged -= OnItemListChanged;
            }
        }

        /// <summary>
        /// 리스트의 내용이 바뀌면 갱신시켜줍니다.
        /// </summary>
        private void OnItemListChanged() {
            // The snapshot is updated before RefreshAll, so the count returned by GetListItemCount
            // matches the new data.
            savedListItemCount = this.GetNewestListItemCount();

            UiList.RefreshAll();
            UiList.SetVisibleIdx(0, UIListLazy.Alignment.Front);
        }

        /// <summary>
        /// 스냅샷에 저장된 리스트 아이템의 개수를 가져옵니다.
        /// </summary>
        public override int GetListItemCount() {
            return savedListItemCount;
        }

        /// <summary>
        /// 최신(DB와 일치)의 리스트 아이템 개수를 가져옵니다.
        /// /// </summary>
        public int GetNewestListItemCount() {
            GuidebookStorage gs = ModelManager.Instance.GuidebookStorage;
            if (gs != null) {
                switch (listType) {
                    case GuidebookItemType.Actor:
                        // Rows are ids divided by five, rounded up; for example 23 actors give 5
                        // rows, the last one holding 3. The divisor 5 is fixed here, while
                        // GetListItem slices by the item's Portraits.
                        return (int)Math.Ceiling((double)gs.ActorCount / 5);
                    case GuidebookItemType.Weapon:
                        return (int)Math.Ceiling((double)gs.WeaponCount / 5);
                    // Party and any other type give 0 rows in this list.
                    default:
                        return 0;
                }
            }
            return 0;
        }

        /// <summary>
        /// 리스트에 적용된 하나의 아이템을 가져옵니다.
        /// </summary>
        /// <param name="idx">리스트의 index</param>
        /// <param name="recycle">재활용된 Item 사용하기</param>
        public override Transform GetListItem(int idx, Transform recycle) {
            Transform entityTransform = recycle;
            
            // A recycled row is reused; a new one is made only when none is passed.
            if (entityTransform == null) {
                entityTransform = this.MakeItemToAdd();
            }
            
            GuidebookStorage gs = ModelManager.Instance.GuidebookStorage;
            GuidebookItemController entityController = entityTransform.GetComponent<GuidebookItemController>();
            
            switch (this.listType) {
                case GuidebookItemType.Actor:
                    // Row idx covers ids from idx*Portraits onward; for example row 2 with 5
                    // portraits takes ids 10 to 14.
                    List<string> characters = ImprovedGetRange(gs.heroIds, idx * entityController.Portraits, entityController.Portraits);

                    for (int i = 0; i < entityController.Portraits; i++) {
                        if (i < characters.Count) {
                            entityController.SetTargetItem(i, characters[i]);
                        }
                        else {
                            // Slots past the last id are switched off, so a recycled row shows no
                            // stale item.
                            entityController.SetTargetItem(i, false);
                        }
                    }
                    break;
                case GuidebookItemType.Weapon:
                    List<string> weapons = ImprovedGetRange(gs.weaponIds, idx * entityController.Portraits, entityController.Portraits);

                    for (int i = 0; i < entityController.Portraits; i++) {
                        if (i < weapons.Count) {
                            entityController.SetTargetItem(i, weapons[i]);
                        }
                        else {
                            entityController.SetTargetItem(i, false);
                        }
                    }
                    break;
            }

            return entityTransform;
        }
        
        
        /// <summary>
        /// 리스크 크기를 벗어나지 않으면서 리스트의 범위를 가져옵니다.
        /// </summary>
        private List<T> ImprovedGetRange<T>(List<T> target, int idx, int count) {
            // Clamps the count at the end of the list: with 23 ids, idx 20 and count 5 give 20+5
            // >= 23, so the count becomes 3.
            if (idx + count >= target.Count) {
                count = target.Count - idx;
            }

            return target.GetRange(idx, count);
        }
    }
}
