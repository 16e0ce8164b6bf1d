/*
 * Header of the message popup: Init sets the title and receive-all labels when they are assigned,
 * and SetCount shows the current count against the maximum.
 */
using UnityEngine;

namespace Telreto.FxR.GUI
{
    public class MessageView : ViewBase
    {
        [SerializeField]
        private UILabel2 title;
        [SerializeField]
        private UILabel2 count;
        [SerializeField]
        UILabel2 labelReceiveAll;

        public override void Init()
        {
            base.Init();

            if (title != null)
            {
                title.text = TextManager.Instance["TopBar.MessagePop"];
            }

            if (labelReceiveAll != null)
            {
                labelReceiveAll.text = TextManager.Instance["Message.ReceiveAll"];
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
        }

        /// <summary>
        /// For example, 3 and 20 display "3 / 20".
        /// </summary>
        public void SetCount(int count, int max)
        {
            this.count.text = count + " / " + max;
        }


    }
}
