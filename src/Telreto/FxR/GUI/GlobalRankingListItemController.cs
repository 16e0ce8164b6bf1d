/*
 * Controls one ranking row: it passes user info, rank and crown state on to its view. It also
 * keeps the row's index in Count, which the list sets.
 */
using Telreto.FxR;
using UnityEngine;
using Telreto.FxR.Api;

using Telreto.FxR.Common;


namespace Telreto.FxR.GUI
{
    public class GlobalRankingListItemController : ControllerBase
    {

        GlobalRankingListitemView globalRankingListitemView;

        private int count;

        public int Count
        {
            get { return count; }
            set
            {
                count = value;
            }
        }
        public override void Init(EntityMetaData metaData)
        {
            base.Init(metaData);
            globalRankingListitemView = view as GlobalRankingListitemView;

        }

        public void SetItemInfo(string userId, long score, bool ismine, string profileUrl)
        {
            globalRankingListitemView.SetItemInfo(userId, score, ismine, profileUrl);
        }

        public void SetRank(int rank)
        {
            // The list passes a 0-based index, so index 0 is shown as rank 1.
            globalRankingListitemView.SetRankInfo(rank + 1);
        }

        /// <summary>
        /// medalStanding is passed through as given; the list uses 0 to 2 for the top three rows.
        /// </summary>
        public void SetCrown(bool setting, int medalStanding)
        {
            globalRankingListitemView.SetCrown(setting, medalStanding);
        }

        public void SetCrown(bool setting)
        {
            globalRankingListitemView.SetCrown(setting);
        }


    }
}
