/*
 * Present point panel: a progress slider with a point/target label, a rank-up message, a
 * receivable count, and a receive button whose look and clickability follow one flag. Init fills
 * the fixed labels from the text table through StableLabels. The Set methods then update the
 * changing parts independently of each other.
 */
using System;
using UnityEngine;

namespace Telreto.FxR.GUI
{
    public class PresentInfoView : ViewBase
    {
        [SerializeField] private UISlider presentSlider;
        [SerializeField] private UILabel2 presentLabel;
        [SerializeField] private UILabel2 receivableValue;

        [SerializeField] private UILabel2 rankUpPresentBoastLabel;

        [SerializeField] private ReceiveButton receiveButton;
        [SerializeField] private StableLabels stableLabels;

        public override void Init()
        {
            base.Init();
            stableLabels.SetStableLabels();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
        }

        public void SetPresentPoint(int point, int target)
        {
            // Float division gives the fraction, so 30 of 120 sets 0.25. A target of 0 gives
            // Infinity, or NaN when point is also 0, and that value goes to the slider unchanged.
            presentSlider.sliderValue = ((float) point / target);
            // The localized template receives point as {0} and target as {1}.
            presentLabel.text = string.Format(TextManager.Instance["PresentPoint.PresentPoint"], point, target);
        }

        public void SetRankUpPresentBoast(int point, int target)
        {
            // Same argument order as the point label, with the ranking template.
            rankUpPresentBoastLabel.text = string.Format(TextManager.Instance["PresentPoint.PresentRanking"], point, target);
        }

        public void SetPresentBoast(int point, int target)
        {
        }

        public void SetPresentRanking(int point, int target)
        {
        }

        public void SetReceivableValue(int value)
        {
            receivableValue.text = value.ToString();
        }

        public void SetButtonBackground(bool enable)
        {
            receiveButton.SetReceiveButton(enable);
        }

        /// <summary>
        /// Labels whose text is set once at Init, each from its own fixed text key.
        /// </summary>
        [Serializable]
        class StableLabels
        {
            [SerializeField] private UILabel2 presentPoint;
            [SerializeField] private UILabel2 receiveLabel;

            [SerializeField] private UILabel2 mainTitleLabel;
            [SerializeField] private UILabel2 titleLabel;
            [SerializeField] private UILabel2 thankToFriend;
            [SerializeField] private UILabel2 thankFromFriend;
            [SerializeField] private UILabel2 rankUp;

            public void SetStableLabels()
            {
                presentPoint.text = TextManager.Instance["PresentPoint.StableLabels.PresentPoint"];
                receiveLabel.text = TextManager.Instance["PresentPoint.StableLabels.ReceiveLabel"];
                mainTitleLabel.text = TextManager.Instance["PresentPoint.StableLabels.mainTitleLabel"];
                titleLabel.text = TextManager.Instance["PresentPoint.StableLabels.titleLabel"];
                thankToFriend.text = TextManager.Instance["PresentPoint.StableLabels.FriendRun"];
                thankFromFriend.text = TextManager.Instance["PresentPoint.StableLabels.thankFromFriend"];
                rankUp.text = TextManager.Instance["PresentPoint.StableLabels.rankUp"];
            }
        }

        [Serializable]
        class ReceiveButton
        {
            [SerializeField] private UISlicedSprite receiveButton;
            [SerializeField] private UILabel2 receiveLabel;
            [SerializeField] private BoxCollider boxColider;

            [SerializeField] private Color selectableLabelOutline;
            [SerializeField] private Color unselectableLabelOutline;
            [SerializeField] private Color selectedButtonColor;
            [SerializeField] private Color unselectedButtonColor;

            public void SetReceiveButton(bool enable)
            {
                // The collider follows the flag, so a grey button also can't be clicked, while an
                // enabled one shows the green sprite with the selected colors.
                this.boxColider.enabled = enable;
                if (enable)
                {
                    receiveButton.spriteName = "common_button_green";
                    receiveButton.color = selectedButtonColor;
                    receiveLabel.effectColor = selectableLabelOutline;
                }
                else
                {
                    receiveButton.spriteName = "common_button_grey";
                    receiveButton.color = unselectedButtonColor;
                    receiveLabel.effectColor = unselectableLabelOutline;
                }
            }
        }
    }
}
