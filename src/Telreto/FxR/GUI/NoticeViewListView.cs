using UnityEngine;

namespace Telreto.FxR.GUI
{
    /// <summary>
    /// Notice list container with no logic of its own.
    /// </summary>
    public class NoticeViewListView : ViewBase
    {
        public override void Init()
        {
            base.Init();
        }

    }
}	// FxR.GUI
// End of file (NoticeViewListView.cs)
