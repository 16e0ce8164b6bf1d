/*
 * Shows the URLs of the selected notice as rows in a lazy-loaded UI list, and each frame turns two
 * scroll indicator objects on or off from the panel's clip position. Init resets the notice
 * storage, scrolls to the front, refreshes and hides both indicators. GetListItemCount stores the
 * row count in itemMaxCount, and Update depends on it, so the indicators stay unchanged until the
 * count has been read and there are at least two rows.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Telreto.FxR.GUI
{
    public class NoticeViewListController : ListControllerBase2
    {
        [SerializeField] private UIPanel itemPosCheck;

        [SerializeField] private float itemSizeY;
        /// <summary>
        /// Needs at least two entries: index 0 is shown when the view can scroll back and index 1
        /// when it can scroll forward.
        /// </summary>
        [SerializeField] private List<GameObject> itemScrollPoiont;
        private float itemPos;
        private int itemCurrentIdx;
        private int itemMaxCount;

        private void Start()
        {
        }

        public override void Init(EntityMetaData metaData)
        {
            base.Init(metaData);
            InitList();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
        }

        private void OnItemListChanged()
        {
            Debug.Log("NoticeSelectController OnItemListChanged");
            InitList();
        }

        protected void InitList()
        {
            ModelManager.Instance.NoticeStorage.tempNoticeInit();
            UiList.SetVisibleIdx(0, UIListLazy.Alignment.Front);
            UiList.RefreshAll();
            // Both indicators start hidden because Update changes nothing until itemMaxCount
            // exceeds 1.
            itemScrollPoiont[0].SetActive(false);
            itemScrollPoiont[1].SetActive(false);
        }

        public void Update()
        {
            if (itemPosCheck == null)
                return;

            // Effectively itemMaxCount > 1; with one or no rows the indicators keep their last
            // state.
            if (itemMaxCount > 0 && itemMaxCount > 1)
            {
                var border = itemSizeY * 3;

                itemPos = itemPosCheck.clipRange.y;
                // The cast truncates toward zero, e.g. itemSizeY 100: clipRange.y 300 gives 0, 350
                // gives (int)-0.5 = 0, 100 gives 2.
                itemCurrentIdx = (int) ((border - itemPos) / itemSizeY);

                if (itemCurrentIdx == 0)
                {
                    itemScrollPoiont[0].SetActive(false);
                    itemScrollPoiont[1].SetActive(true);
                }
                else if (itemCurrentIdx >= itemMaxCount - 1)
                {
                    itemScrollPoiont[0].SetActive(true);
                    itemScrollPoiont[1].SetActive(false);
                }
                else
                {
                    itemScrollPoiont[0].SetActive(true);
                    itemScrollPoiont[1].SetActive(true);
                }
            }
        }

        public override int GetListItemCount()
        {
            //Model로 부터 전달된 아이템 리스트 Count 반환
            itemMaxCount = ModelManager.Instance.NoticeStorage.selectNotice.noticeUrl.Count;
            return itemMaxCount;
        }

        public override Transform GetListItem(int idx, Transform notice)
        {
            // Reuses a passed row or creates one, which must carry a NoticeViewItemController.
            if (notice == null)
                notice = MakeItemToAdd();
            var noticeItemController = notice.GetComponent<NoticeViewItemController>();

            var noticeUrl = ModelManager.Instance.NoticeStorage.selectNotice.noticeUrl[idx];
            noticeItemController.SetItemInfo(noticeUrl);

            return notice;
        }
    }
}
