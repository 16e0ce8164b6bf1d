/*
 * Sets up a tooltip popup from its metadata: it reads position, message, arrow direction and arrow
 * position, tooltip number and skip flags, then lays out the TooltipView and an optional portrait.
 * Entries that are missing keep the field defaults, and null metadata leaves the view untouched. A
 * coroutine started at the end lets a screen press resume tutorial tooltips only after it has run.
 */
using UnityEngine;
using System.Collections;
using Telreto.FxR.GUI;

namespace Telreto.FxR
{
    public class TooltipController : global::Telreto.FxR.GUI.ControllerBase
    {
        private Vector2 position = new Vector2(0, 0);
        private Vector2 arrowPosition = new Vector2(0, 0);
        private string message = null;
        private TooltipEntityMetadata.ArrowDirection direction = TooltipEntityMetadata.ArrowDirection.NONE;
        private TooltipView tooltipView = null;

        public bool Paused = false;
        public int tooltipNumber = -1;
        [SerializeField]
        private GameObject tooltipBlocker;
        private bool isTooltipSkipEnabled = false;

        public override void Init(EntityMetaData metadata)
        {
            base.Init(metadata);

            // The view is cast before the null check, so tooltipView is set even when there is no
            // metadata.
            tooltipView = view as TooltipView;
            if (metadata == null)
            {
                return;
            }

            if (metadata["position"] != null)
            {
                position = (Vector2)metadata["position"];
            }

            if (metadata["msg"] != null)
            {
                message = metadata["msg"] as string;
            }

            if (metadata["direction"] != null)
            {
                // NONE is passed to the parser as the fallback direction.
                direction = EnumParser.Parse<global::Telreto.FxR.GUI.TooltipEntityMetadata.ArrowDirection>(metadata["direction"] as string, TooltipEntityMetadata.ArrowDirection.NONE);
            }

            if (metadata["arrow_position"] != null)
            {
                arrowPosition = (Vector2)metadata["arrow_position"];
            }

            if (metadata["tooltip_number"] != null)
            {
                tooltipNumber = (int)metadata["tooltip_number"];
            }

            // The blocker follows skippable, and timeSkipable can afterwards only switch it on,
            // never off.
            if (metadata["skippable"] != null && tooltipBlocker != null)
            {
                tooltipBlocker.SetActive((bool)metadata["skippable"]);
            }

            if (metadata["timeSkipable"] != null && tooltipBlocker != null && (bool)metadata["timeSkipable"])
            {
                tooltipBlocker.SetActive((bool)metadata["timeSkipable"]);
            }

            // NONE selects the layout without an arrow; any other direction also places the arrow.
            if (direction == TooltipEntityMetadata.ArrowDirection.NONE)
            {
                tooltipView.InitTooltip(position, message);
            }
            else
            {
                tooltipView.InitTooltip(position, message, direction, arrowPosition);
            }

            if(metadata["actor_skin"] != null)
            {
                tooltipView.SetPortrait(metadata["actor_skin"] as string, true);
            }

            StartCoroutine(EnableSkipCoroutine());
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
        }

        /// <summary>
        /// Unity resumes a coroutine that yields a plain number on the next frame, so pressing is
        /// enabled one frame after Init.
        /// </summary>
        private IEnumerator EnableSkipCoroutine()
        {
            yield return 1f;
            isTooltipSkipEnabled = true;
        }

        /// <summary>
        /// Presses made before the coroutine has set the flag are ignored.
        /// </summary>
        public void OnScreenPressed()
        {
            if (isTooltipSkipEnabled)
            {
                TutorialManager.Instance.ResumeTooltips();
            }
        }
    }
}
