/*
 * One notice row: SetItemInfo copies the title, short message and time strings into their labels
 * as given. Init and OnDestroy only call the base class.
 */
using UnityEngine;

namespace Telreto.FxR.GUI
{
    public class NoticeItemView : ViewBase
    {
        [SerializeField]
        private UILabel2 title;

        [SerializeField]
        private UILabel2 shortMsg;

        [SerializeField]
        private UILabel2 msgTime;

        public override void Init()
        {
            base.Init();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
        }

        public void SetItemInfo(string _title, string _shortMsg, string _msgTime)
        {
            this.title.text = _title;
            this.shortMsg.text = _shortMsg;
            this.msgTime.text = _msgTime;
        }

    }
} // FxR.GUI
// End of file (NoticeItemView.cs)
