/*
 * Builds a daily-reward popup from one RewardDayView per day plus a large icon for the current
 * award. RewardPopupView.Init gives every day view its colour set. After that, SetProgress
 * recolours each day and places the pointer tail, while SetDefaultAwards, SetAmountEnable and
 * SetBigSprite fill in icons and amounts. Award icons go through SpriteScaler objects built on the
 * common atlas, with each RewardType mapped to a sprite name.
 */
using System.Collections.Generic;

using UnityEngine;

using Telreto.FxR.Common;

namespace Telreto.FxR.GUI
{
    public class RewardDayView : ViewBase
    {
        [SerializeField] UILabel2 dateLabel;
        [SerializeField] UILabel2 amountLabel;
        [SerializeField] UISprite infoBoxTail;
        [SerializeField] UISprite background;
        [SerializeField] UISprite arrowSprite;
        [SerializeField] UISprite awardIcon;
        [SerializeField] UIAtlas commonAtlas;

        /// <summary>
        /// Created on the first SetAwardSprite call and reused afterwards.
        /// </summary>
        SpriteScaler scaledAwardIcon;

        Color completedColor;
        Color originalColor;
        Color completedLabelColor;
        Color originalLabelColor;

        public override void Init()
        {
            base.Init();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
        }

        /// <summary>
        /// isOn selects completedLabelColor, otherwise originalLabelColor. Both come from
        /// SetDefaultColors, so that must run first. A missing dateLabel is skipped.
        /// </summary>
        public void SetDateLabel(bool isOn, int date)
        {
            if (dateLabel != null)
            {
                dateLabel.text = string.Format(TextManager.Instance["DailyReward.Date"], date);
                dateLabel.color = isOn ? completedLabelColor : originalLabelColor;
            }
        }

        public void SetSpriteComplete(bool isCompleted)
        {
            if (arrowSprite != null)
            {
                arrowSprite.color = isCompleted ? completedColor : originalColor;
            }

            // Unlike the arrow, background has no null check, so it must be assigned.
            background.spriteName = isCompleted ? "reward_day_bg" : "reward_day_bg_get";
        }

        public void SetTail(bool isOn)
        {
            infoBoxTail.enabled = isOn;
        }

        public void SetAwardSprite(RewardType type)
        {
            if (scaledAwardIcon == null)
            {
                scaledAwardIcon = new SpriteScaler(awardIcon, commonAtlas);
            }

            // A type with no case leaves the icon's previous sprite in place.
            switch (type)
            {
                case RewardType.ap:
                    scaledAwardIcon.SetSprite("common_ap");
                    break;
                case RewardType.crystal:
                    scaledAwardIcon.SetSprite("pop_icon_crystal");
                    break;
                case RewardType.gotcha_Ticket:
                    scaledAwardIcon.SetSprite("pop_icon_ticket");
                    break;
                case RewardType.ruby:
                    scaledAwardIcon.SetSprite("common_ruby");
                    break;
                case RewardType.gotcha_Mileage:
                    scaledAwardIcon.SetSprite("mileage_gotcha_button_icon");
                    break;
                case RewardType.summon_Stone_Gold:
                    scaledAwardIcon.SetSprite("summonstone_1");
                    break;
                case RewardType.summon_Stone_Silver:
                    scaledAwardIcon.SetSprite("summonstone_2");
                    break;
                case RewardType.summon_Stone_Ruby:
                    scaledAwardIcon.SetSprite("summonstone_2");
                    break;
            }
        }

        public void SetAmount(int amount)
        {
            // Shows the amount with an x prefix, so 5 becomes x5.
            amountLabel.text = string.Format("x{0}", amount);
        }

        /// <summary>
        /// This bool overload shows or hides the amount label instead of setting its text.
        /// </summary>
        public void SetAmount(bool enable)
        {
            amountLabel.enabled = enable;
        }

        /// <summary>
        /// Stores the four colours that SetDateLabel and SetSpriteComplete choose between.
        /// </summary>
        public void SetDefaultColors(Color completed, Color original, Color completedLabel, Color originalLabel)
        {
            completedColor = completed;
            originalColor = original;
            completedLabelColor = completedLabel;
            originalLabelColor = originalLabel;
        }
    }

    public class RewardPopupView : PopupView
    {
        [SerializeField] List<RewardDayView> dayView;

        [System.Serializable]
        class ColorSet
        {
            [SerializeField] Color completedColor;
            [SerializeField] Color originalColor;
            [SerializeField] Color completedLabelColor;
            [SerializeField] Color originalLabelColor;

            public Color CompletedColor { get { return completedColor; } }
            public Color OriginalColor { get { return originalColor; } }
            public Color CompletedLabelColor { get { return completedLabelColor; } }
            public Color OriginalLabelColor { get { return originalLabelColor; } }
        }
        [SerializeField] ColorSet colorSet;

        [SerializeField] UISprite bigAward;
        SpriteScaler scaledAwardIcon;

        [SerializeField] UILabel2 condition;
        [SerializeField] UILabel2 awardLabel;

        [SerializeField] UIAtlas commonAtlas;

        public override void Init()
        {
            // The big icon's scaler is built before anything else, so SetBigSprite can be called
            // right after Init.
            scaledAwardIcon = new SpriteScaler(bigAward, commonAtlas);

            base.Init();

            // Copies the serialized colour set into every day view; SetProgress relies on these
            // colours.
            for (int i = 0; i < dayView.Count; i++)
            {
                dayView[i].SetDefaultColors(colorSet.CompletedColor, colorSet.OriginalColor, colorSet.CompletedLabelColor, colorSet.OriginalLabelColor);
            }

            SetOkayButtonText(TextManager.Instance["PopupButton.Okay"]);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
        }

        /// <summary>
        /// progress is the number of days reached. For progress 3 with seven days, days 1 to 3 get
        /// the false flag (original colours, reward_day_bg_get) and days 4 to 7 get the true flag
        /// (completed colours, reward_day_bg).
        /// </summary>
        public void SetProgress(int progress)
        {
            for (int i = 0; i < dayView.Count; i++)
            {
                dayView[i].SetDateLabel(progress < i + 1, i + 1);
                dayView[i].SetSpriteComplete(progress < i + 1);
                // Every tail is cleared first so that at most one stays on.
                dayView[i].SetTail(false);
            }

            // Progress 0 shows no tail. Otherwise the tail sits on day progress, at index progress
            // - 1, so progress must not exceed dayView.Count.
            if (progress > 0)
            {
                dayView[progress - 1].SetTail(true);
            }
        }

        /// <summary>
        /// day is a zero-based index into dayView.
        /// </summary>
        public void SetDefaultAwards(int day, RewardType type, int amount)
        {
            dayView[day].SetAwardSprite(type);
            dayView[day].SetAmount(amount);
        }

        public void SetAmountEnable(int day, bool enable)
        {
            dayView[day].SetAmount(enable);
        }

        public void SetBigSprite(RewardType type)
        {
            // gotcha_Mileage has no case here, so that type leaves the big icon unchanged.
            switch (type)
            {
                case RewardType.ap:
                    scaledAwardIcon.SetSprite("reward_icon_ap");
                    break;
                case RewardType.crystal:
                    scaledAwardIcon.SetSprite("reward_icon_crystal");
                    break;
                case RewardType.gotcha_Ticket:
                    scaledAwardIcon.SetSprite("reward_icon_ticket");
                    break;
                case RewardType.ruby:
                    scaledAwardIcon.SetSprite("reward_icon_ruby");
                    break;
                case RewardType.summon_Stone_Gold:
                    scaledAwardIcon.SetSprite("summonstone_B1");
                    break;
                case RewardType.summon_Stone_Silver:
                    scaledAwardIcon.SetSprite("summonstone_B2");
                    break;
                case RewardType.summon_Stone_Ruby:
                    scaledAwardIcon.SetSprite("summonstone_B3");
                    break;
            }
        }

        public void SetConditionLabel(string text)
        {
            condition.text = text;
        }

        public void SetAwardLabel(string text)
        {
            awardLabel.text = text;
        }
    }
}
