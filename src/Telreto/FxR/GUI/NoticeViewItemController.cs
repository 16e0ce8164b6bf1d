/*
 * Casts its view to NoticeViewItemView on Init and keeps that reference for the item.
 */
using UnityEngine;

namespace Telreto.FxR.GUI
{
    public class NoticeViewItemController : ControllerBase
    {
        private NoticeViewItemView noticeViewItemView;
        int tileIndex;


        #region IControllerBase methods

        public override void Init(EntityMetaData metaData)
        {
            base.Init(metaData);

            this.noticeViewItemView = this.view as NoticeViewItemView;
        }


        public void SetItemInfo(string _url)
        {
        }

        #endregion



        public void OnReadButtonPressed()
        {
            int buttonClicked = 0;
        }
    }
}
