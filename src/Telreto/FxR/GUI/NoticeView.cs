/*
 * Notice screen with no behaviour beyond ViewBase's Init and OnDestroy.
 */
using UnityEngine;

namespace Telreto.FxR.GUI
{
    public class NoticeView : ViewBase
    {
        public override void Init()
        {
            base.Init();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
        }
    }
}	// FxR.GUI
// End of file (NoticeView.cs)
