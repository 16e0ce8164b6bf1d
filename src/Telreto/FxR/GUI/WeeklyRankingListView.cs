/*
 * A ViewBase subclass whose Init and OnDestroy only call the base versions and add no behavior.
 */
using UnityEngine;
using Telreto.FxR.GUI;

namespace Telreto.FxR.GUI
{
    public class WeeklyRankingListView : ViewBase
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
}
