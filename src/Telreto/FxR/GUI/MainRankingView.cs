/*
 * Header panel of the ranking screen. Init creates a sprite scaler for the badge and sets
 * localized labels, and the notice text depends on the user's privacy setting. SetNotice switches
 * between showing that notice and showing league info, badge and position marker. SetPosition
 * places the position marker along x from a fixed origin.
 */
using UnityEngine;
using System.Collections.Generic;
using Holoville.HOTween;

namespace Telreto.FxR.GUI
{
    public class MainRankingView : ViewBase
    {
        [SerializeField]
        GameObject scrollBar;

        [SerializeField]
        UILabel2 upper;
        [SerializeField]
        List<Vector3> downerLabelPositions = new List<Vector3>();
        [SerializeField]
        UILabel2 downer;

        [SerializeField]
        UILabel2 notice;
        [SerializeField]
        UILabel2 leagueInfo;

        [SerializeField]
        UISlicedSprite globalTabSprite;
        [SerializeField]
        UISlicedSprite friendTabSprite;

        [SerializeField]
        UITexture myPositon;

        [SerializeField]
        UISprite badge;
        [SerializeField]
        UIAtlas badgeAtlas;

        [SerializeField]
        Color able, disable;
        SpriteScaler myBadgeIcon;

        public override void Init()
        {
            base.Init();

            RankingPeriodStorage rankingPeriod = ModelManager.Instance.RankingPeriodStorage;
            GlobalRankingStorage globalStorage = ModelManager.Instance.GlobalRankingStorage;

            myBadgeIcon = new SpriteScaler(badge, badgeAtlas);

            SetText();

        }

        /// <summary>
        /// The notice reads the "not agree" text when the privacy type is Self and the "not play"
        /// text for any other type.
        /// </summary>
        void SetText()
        {
            upper.text = TextManager.Instance["GlobalRanking.MainRanking.MyRank"];
            downer.text = TextManager.Instance["GlobalRanking.MainRanking.TopRank"];

            // 비표시 설정
            if (ModelManager.Instance.UserDataStorage.Privacy_type == UserDataStorage.PrivacyType.Self)
                notice.text = TextManager.Instance["GlobalRanking.MainRanking.NoticeNotAgree"];
            else
                notice.text = TextManager.Instance["GlobalRanking.MainRanking.NoticeNotPlay"];
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
        }

        public void SetPosition(float position)
        {
            // Resetting to a fixed base before adding keeps repeated calls from adding up:
            // position 50 always puts the marker at x = -296.
            myPositon.transform.localPosition = new Vector3(-346f, 0f, -2f);
            myPositon.transform.localPosition += new Vector3(position, 0f, 0f);
        }

        public void SetNotice(bool setting)
        {
            // The notice and the other three elements are never shown together: one call enables
            // one side and disables the other.
            notice.enabled = setting;
            leagueInfo.enabled = !setting;
            badge.enabled = !setting;
            myPositon.enabled = !setting;
        }
    } // MainRankingView
} // FxR.GUI
