/*
 * Popup that shows a player's weekly tournament statistics. Init calls the base Init and then
 * fills the fixed captions through StableLabels. Afterwards, SetMyRanking, SetCount and
 * SetWeeklyPoint write the numbers; the last two insert each value into a localized format string.
 */
using System;
using UnityEngine;
using Telreto.FxR.GUI;
using Telreto.FxR.Api;

namespace Telreto.FxR.GUI
{
	public class WeeklyRankingView : PopupView
    {
        [SerializeField]
        private UILabel2 tournamentCount;
        [SerializeField]
        private UILabel2 beatCount;
        [SerializeField]
        private UILabel2 tournamentPoint;
        [SerializeField]
        private UILabel2 beatPoint;
        [SerializeField]
        private UILabel2 totalPoint;
        [SerializeField]
        private UILabel2 myRanking;



        [SerializeField]
        private StableLabels stableLabels;

        public override void Init()
        {
            base.Init();
            stableLabels.SetStableLabels();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
        }

        public void SetMyRanking(int idx)
        {
            // The index is shown unchanged, with no offset added and no formatting.
            myRanking.text = idx.ToString();
        }

        public void SetCount(int playCount,int beatCount)
        {
            // Each localized entry is used as a format string, so it needs a {0} placeholder. For
            // example, a play count of 3 fills {0} with "3". The beat count uses its own key in
            // the same way.
            tournamentCount.text = string.Format(TextManager.Instance["Weekly.TournamentCount"], playCount.ToString());
            this.beatCount.text = string.Format(TextManager.Instance["Weekly.BeatCount"], beatCount.ToString());
        }

        public void SetWeeklyPoint(int playPoint, int beatPoint)
        {
            tournamentPoint.text = string.Format(TextManager.Instance["Weekly.TournamentPoint"], playPoint.ToString());
            this.beatPoint.text = string.Format(TextManager.Instance["Weekly.BeatPoint"], beatPoint.ToString());
            // The total is the plain sum with no localized format, so 120 and 45 give "165".
            totalPoint.text = (playPoint + beatPoint).ToString();
        }


		/// <summary>
		/// Serializable group of caption labels, each filled once from a fixed TextManager key when
		/// the view initializes.
		/// </summary>
		[Serializable]
        private class StableLabels
        {
            [SerializeField]
            private UILabel2 title;

            [SerializeField]
            private UILabel2 touranmentLabel;

            [SerializeField]
            private UILabel2 myRankingLabel;

            [SerializeField]
            private UILabel2 beatLabel;

            [SerializeField]
            private UILabel2 presentPoint;

            public void SetStableLabels()
            {
                title.text = TextManager.Instance["Weekly.StableLabels.Title"];
                touranmentLabel.text = TextManager.Instance["Weekly.StableLabels.TouranmentLabel"];
                myRankingLabel.text = TextManager.Instance["Weekly.StableLabels.MyRankingLabel"];
                beatLabel.text = TextManager.Instance["Weekly.StableLabels.BeatLabel"];
                presentPoint.text = TextManager.Instance["Weekly.StableLabels.PresentPoint"];
            }
        }
    }
}
