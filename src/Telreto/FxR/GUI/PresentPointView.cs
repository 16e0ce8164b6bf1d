/*
 * Present point popup that, after the base Init, replaces the title with the localized present
 * point title when a title label is assigned.
 */
using UnityEngine;

namespace Telreto.FxR.GUI
{
    public class PresentPointView : PopupView
    {
        public override void Init()
        {
            base.Init();
            if (titleLabel != null)
            {
                titleLabel.text = TextManager.Instance["PresentPoint.StableLabels.Title"];
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
        }
    }
}
