/*
 * Holds the labels and panels of the quest screen and exposes them as properties so another
 * component can fill them in. Only the download label is filled here, in Init, from the localized
 * text table. All other text, counts and panel visibility come from callers through the setters,
 * and nothing here reacts to those values or keeps state beyond the referenced objects.
 */
using UnityEngine;

namespace Telreto.FxR.GUI
{
    public class QuestView : ViewBase
    {
        [SerializeField] Transform notificationQuest;
        [SerializeField] Transform notificationAchievement;
        [SerializeField] UILabel2 notificationQuestCount;
        [SerializeField] UILabel2 notificationAchievementCount;

        [SerializeField] UILabel2 QuestDownloadLabel;
        [SerializeField] UILabel2 questTabLabel;
        [SerializeField] UILabel2 achievementTabLabel;
        [SerializeField] UILabel2 questCountLabel;
        [SerializeField] UILabel2 achievementCountLabel;

        [SerializeField] UILabel2 timeIncreaseLabel;
        [SerializeField] UILabel2 rubyIncreaseLabel;
        [SerializeField] UILabel2 scoreIncreaseLabel;

        [SerializeField] UILabel2 timeIncreaseValueLabel;
        [SerializeField] UILabel2 rubyIncreaseValueLabel;
        [SerializeField] UILabel2 scoreIncreaseValueLabel;
        
        [SerializeField] UILabel2 ahievementTopLabel;
        [SerializeField] UILabel2 questTopLabel;
        
        [SerializeField] GameObject questTopPanle;
        [SerializeField] GameObject achievementTopPanle;
        

        /// <summary>
        /// The badge transforms are returned as they are. Their counts are read and written through
        /// the label-text properties below.
        /// </summary>
        public Transform NotificationQuest { get { return this.notificationQuest; } }

        public Transform NotificationAchievement { get { return this.notificationAchievement; } }

        public string NotificationQuestCount
        {
            get { return this.notificationQuestCount.text; }
            set { this.notificationQuestCount.text = value; }
        }

        public string NotificationAchievementCount
        {
            get { return this.notificationAchievementCount.text; }
            set { this.notificationAchievementCount.text = value; }
        }

        /// <summary>
        /// These setters are write-only, and each assigns straight to its label.
        /// QuestDownloadLabelEnable toggles the label component without touching the text set in
        /// Init.
        /// </summary>
        public bool QuestDownloadLabelEnable{ set{this.QuestDownloadLabel.enabled = value;}}
        public string QuestTabLabel{ set{this.questTabLabel.text = value;}}
        public string AchievementTabLabel{ set{this.achievementTabLabel.text = value;}}
        public string QuestCountLabel{ set{this.questCountLabel.text = value;}}
        public string AchievementCountLabel{ set{this.achievementCountLabel.text = value;}}
        public string TimeIncreaseLabel{ set{this.timeIncreaseLabel.text = value;}}
        public string RubyIncreaseLabel{ set{this.rubyIncreaseLabel.text = value;}}
        public string ScoreIncreaseLabel{ set{this.scoreIncreaseLabel.text = value;}}
        public string TimeIncreaseValueLabel{ set{this.timeIncreaseValueLabel.text = value;}}
        public string RubyIncreaseValueLabel{ set{this.rubyIncreaseValueLabel.text = value;}}
        public string ScoreIncreaseValueLabel{ set{this.scoreIncreaseValueLabel.text = value;}}

        public string QuestTopLabel { set {this.questTopLabel.text = value;}}
        public string AhievementTopLabel { set {this.ahievementTopLabel.text = value;}}

        /// <summary>
        /// Both panel flags report activeSelf, so they read true for a panel that is switched on
        /// even while a parent is inactive.
        /// </summary>
        public bool QuestTopPanleActive { get{ return this.questTopPanle.activeSelf;} set {this.questTopPanle.SetActive(value);}}
        public bool AchievementTopPanleActive { get{ return this.achievementTopPanle.activeSelf;} set {this.achievementTopPanle.SetActive(value);}}

        public override void Init()
        {
            base.Init();
            QuestDownloadLabel.text = TextManager.Instance["Quest.QuestDownload"];
        }
    }
}
