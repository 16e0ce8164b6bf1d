/*
 * Hosts the global ranking popup: it resolves its view on Init and passes the player's rank from
 * the list controller to the view. On close it shuts all popups before running an optional
 * callback.
 */
using Telreto.FxR;
using System;
using UnityEngine;
using Telreto.FxR.Api;
using Telreto.FxR.Common;

namespace Telreto.FxR.GUI
{
    public class GlobalRankingController : PopupController
    {

        GlobalRankingView globalRankingView;
        System.Action FromMainController;

        public override void Init(EntityMetaData metaData)
        {
            base.Init(metaData);
            globalRankingView = view as GlobalRankingView;

            if (metaData["okay_action"] != null)
            {
                FromMainController = metaData["okay_action"] as System.Action;
            }

            InMyleagueInfo();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
        }

        public void OnCloseButton()
        {
            GUIController.Instance.CloseEntityAllPopups();
            if (FromMainController != null)
            {
                FromMainController();
            }
        }


        /// <summary>
        /// GlobalRankingListController.setMyRanking calls this with a 1-based position, which goes
        /// to the view unchanged.
        /// </summary>
        public void SetMyRanking(int idx)
        {
            globalRankingView.SetMyRanking(idx);
        }

        void InMyleagueInfo()
        {
        }


    }


}
