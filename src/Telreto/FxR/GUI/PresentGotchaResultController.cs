/*
 * Result popup for a gotcha. After the base popup setup, it parses award_type from the metadata
 * into AwardTypeEnum, with None as the default, and shows the matching treasure on its view.
 */
using UnityEngine;

namespace Telreto.FxR.GUI
{
    public class PresentGotchaResultController : PopupController
    {
        /// <summary>
        /// PopupController의 view
        /// </summary>
        private PresentGotchaResultView presentGotchaResultView;

        public override void Init(EntityMetaData metaData)
        {
            base.Init(metaData);

            presentGotchaResultView = view as PresentGotchaResultView;
            // The view must be a PresentGotchaResultView. Any other view makes this line throw.
            presentGotchaResultView.SetTreasure(EnumParser.Parse<AwardTypeEnum>(metaData["award_type"] as string, AwardTypeEnum.None));
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
        }
    }
}
