/*
 * Login popup with a progress slider that Init hides. SetProgressValue shows the slider and sets
 * any non-zero value, and hides it when the value is exactly 0.
 */
using UnityEngine;

namespace Telreto.FxR.GUI
{
    public class OutGameLoginView : PopupView
    {
        [SerializeField]
        private UISlider progress;

        public override void Init()
        {
            base.Init();
            if (progress != null)
            {
                progress.gameObject.SetActive(false);
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
        }

        public void SetProgressValue(float to)
        {
            // Only exactly 0.0 hides the bar; 0.5 shows it half full.
            if (progress != null && to != 0.0f)
            {
                progress.gameObject.SetActive(true);
                this.progress.sliderValue = to;
            }
            else if (progress != null)
            {
                progress.gameObject.SetActive(false);
            }
        }
    }
} // Telreto.FxR.GUI
