/*
 * A single notice row. It shows the title, short message and time, and its read button stores the
 * matching NoticeDataList entry as the storage's selectNotice before opening the notice popup.
 */
using UnityEngine;

namespace Telreto.FxR.GUI
{
    public class NoticeItemController : ControllerBase
    {
        private NoticeItemView noticeItemView;
        private int noticeIdx;
        

        #region IControllerBase methods

        public override void Init(EntityMetaData metaData)
        {
            base.Init(metaData);

            this.noticeItemView = this.view as NoticeItemView;
        }

        
        /// <summary>
        /// The index is stored only when the view exists. Otherwise noticeIdx keeps its previous
        /// value, 0 for a new row.
        /// </summary>
        public void SetItemInfo(string _title, string _shortMsg , string _msgTime, int _idx)
        {
            if (this.noticeItemView != null)
            {
                this.noticeItemView.SetItemInfo(_title, _shortMsg, _msgTime);
                this.noticeIdx = _idx;
            }

        }

        #endregion
        #region IItemControllerBase methods


        /// <summary>
        /// Relies on NoticeDataList still holding the index stored at the last bind.
        /// </summary>
        public void OnReadButtonPressed()
        {
            // Button clicked, open Popup
            // Popup with index pushed here
            
            ModelManager.Instance.NoticeStorage.selectNotice = ModelManager.Instance.NoticeStorage.NoticeDataList[noticeIdx];
            GUIController.Instance.OpenEntityPopup("Popup/NoticePopup/NoticePopupPanel", null);
            
        }

        #endregion
    }
}
