/*
 * Lists notices from NoticeStorage.NoticeDataList, which GetListItemCount and GetListItem read
 * directly. Init has the storage fill that list through tempNoticeInit, then scrolls to the top
 * and refreshes every row.
 */
using UnityEngine;
namespace Telreto.FxR.GUI
{
    public class NoticeController : ListControllerBase2
    {
        #region IControllerBase methods
        private void Start()
        {

        }

        public override void Init(EntityMetaData metaData)
        {
            Debug.Log("NoticeSelectController Init");
            base.Init(metaData);
            this.InitList();
        }
        #endregion

        #region MonoBehaviour methods

        protected override void OnDestroy()
        {
            base.OnDestroy();
        }

        #endregion

        #region OnPress handle methods
        #endregion

        #region OnChange handle methods

        private void OnItemListChanged()
        {
            Debug.Log("NoticeSelectController OnItemListChanged");
            this.InitList();
        }

        #endregion
        #region IListController methods

        /// <summary>
        /// Re-initialises the storage data before each refresh and resets the scroll, so the list
        /// starts again at the first notice.
        /// </summary>
        protected void InitList()
        {
            ModelManager.Instance.NoticeStorage.tempNoticeInit();
            UiList.SetVisibleIdx(0, UIListLazy.Alignment.Front);
            UiList.RefreshAll();
        }

        #endregion
        #region Animation methods

        #endregion
        #region Block event methods

        #endregion

        #region OnPress event methods

        #endregion

        #region OnWillDestroy

        #endregion

        public void Update()
        {

        }
        #region IListController implementations

        public override int GetListItemCount()
        {
            return ModelManager.Instance.NoticeStorage.NoticeDataList.Count;
        }

        /// <summary>
        /// The recycled row arrives as notice, and null means a new row is made. Each row receives
        /// its index so its read button can select the matching notice.
        /// </summary>
        public override Transform GetListItem(int idx, Transform notice)
        {
            if (notice == null)
            {
				notice = this.MakeItemToAdd();
            }

            NoticeItemController viewItemController = notice.GetComponent<NoticeItemController>();

            string title = ModelManager.Instance.NoticeStorage.NoticeDataList[idx].Title;
            string shortMsg = ModelManager.Instance.NoticeStorage.NoticeDataList[idx].ShortMsg;

            string msgTime = ModelManager.Instance.NoticeStorage.NoticeDataList[idx].MsgTime;
            viewItemController.SetItemInfo(title, shortMsg, msgTime, idx);
            

            return notice;
        }

        #endregion

    }
}
