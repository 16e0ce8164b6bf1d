/*
 * Shows the user's present point figures and lets the user move on to the gotcha panel. Init finds
 * the PresentPointController under the same root. If user data is loaded, it passes points, boast,
 * ranking and the receivable count to the view. The receive button asks that controller to replace
 * the current subpanel with the Gotcha panel.
 */
using UnityEngine;

namespace Telreto.FxR.GUI
{
    public class PresentInfoController : ControllerBase
    {
        /// <summary>
        /// PresentPoint의 컨트롤러. 부모 컨트롤러.
        /// </summary>
        private PresentPointController parentController;

        /// <summary>
        /// InfoController의 view
        /// </summary>
        private PresentInfoView presentInfoView;


        public override void Init(EntityMetaData metaData)
        {
            base.Init(metaData);

            // Found by searching from the root, so it is null if no PresentPointController is
            // there. In that case the receive button does nothing.
            parentController = transform.root.GetComponentInChildren<PresentPointController>();
            presentInfoView = view as PresentInfoView;
            // Without user data, the view keeps whatever it shows by default.
            if (ModelManager.Instance.UserDataStorage != null)
            {
                presentInfoView.SetPresentPoint(ModelManager.Instance.UserDataStorage.Present_point, ModelManager.Instance.UserDataStorage.Target_point);
                presentInfoView.SetRankUpPresentBoast(ModelManager.Instance.UserDataStorage.Present_point, ModelManager.Instance.UserDataStorage.Target_point);
                presentInfoView.SetPresentBoast(ModelManager.Instance.UserDataStorage.PrsentBoast, ModelManager.Instance.UserDataStorage.PresentBoastMax);
                presentInfoView.SetPresentRanking(ModelManager.Instance.UserDataStorage.PresentRanking, ModelManager.Instance.UserDataStorage.PresentRankingMax);
                presentInfoView.SetReceivableValue(ModelManager.Instance.UserDataStorage.Receivable_Present);
                // The button background is active only when at least one present can be received.
                // For example, 0 gives false and 3 gives true.
                presentInfoView.SetButtonBackground((ModelManager.Instance.UserDataStorage.Receivable_Present > 0));
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
        }

        public void OnReceiveButtonPressed()
        {
            // ChangePresentPointPanel destroys the current subpanel immediately, then builds and
            // initializes the Gotcha subpanel.
            if (parentController != null)
                parentController.ChangePresentPointPanel(PresentPointController.PanelType.Gotcha);
        }
    }
}
