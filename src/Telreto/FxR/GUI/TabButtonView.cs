/*
 * Shows a tab button as active or inactive by swapping its background sprite name and label colour
 * between two pairs set in the inspector.
 */
using UnityEngine;

namespace Telreto.FxR.GUI
{
    public class TabButtonView : ViewBase
    {
        [SerializeField] UISlicedSprite background;
        [SerializeField] UISlicedSprite img_cover;
        [SerializeField] UILabel2 tabname;
        [SerializeField] Color activeLabel;
        [SerializeField] Color inactiveLabel;
        [SerializeField] string activeSprite;
        [SerializeField] string inactiveSprite;

        /// <summary>
        /// Named depth values for the two tab states; Enabled is the higher one.
        /// </summary>
        public enum DepthType
        {
            Enabled = 10,
            Disabled = 8,
        }

        public override void Init()
        {
            base.Init();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
        }

        /// <summary>
        /// true applies activeSprite and activeLabel, false applies the inactive pair. The cover
        /// sprite is left unchanged.
        /// </summary>
        public void Enabled(bool enable)
        {

            if (enable == true)
            {
                background.spriteName = activeSprite;
                tabname.color = activeLabel;
            }
            else
            {
                background.spriteName = inactiveSprite;
                tabname.color = inactiveLabel;
            }

        }
    }

}
