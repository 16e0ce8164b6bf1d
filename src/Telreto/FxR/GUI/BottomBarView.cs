/*
 * Drives the bottom navigation bar. It fills the button captions from TextManager and switches the
 * bar between a main state, a page state and a quest-page state. It also sets the title labels and
 * the present-point bubble. Init subscribes LoadButtonLabels to PresentStorage.PresentListChanged
 * and OnEntityNameChanged to GUIController.EntityPageOpenedEvent, then runs both once so the bar
 * is filled before any event fires. OnDestroy removes the same two handlers. Other controllers,
 * such as TopBarController, find this view in the scene and call its state methods.
 */
namespace Telreto.FxR.GUI
{
    using System.Collections.Generic;
    using UnityEngine;

    public class BottomBarView : ViewBase
    {
        /// <summary>
        /// A seven-day count; the quest methods subtract QuestStorage.DailyQuestProgress from it.
        /// </summary>
        const int Week = 7;

        [SerializeField] UILabel2 gameStartLabel;
        [SerializeField] UILabel2 gotchaLabel;
        [SerializeField] UILabel2 teamSettingLabel;
        [SerializeField] UILabel2 reinforceLabel;
        [SerializeField] UILabel2 questLabel;
        [SerializeField] UILabel2 optionLabel;
        [SerializeField] UILabel2 titleLabel;
        [SerializeField] UILabel2 questTitleLabel;
        [SerializeField] UILabel2 pageSubLabel;
        [SerializeField] UILabel2 questPageSubLabel;
        /// <summary>
        /// Roots of the main, page and quest-page states of the bar. TurnOnLight, TurnOnQuest and
        /// TurnOffLight toggle them.
        /// </summary>
        [SerializeField] GameObject inMain;
        [SerializeField] GameObject inPage;
        [SerializeField] GameObject questInPage;
        [SerializeField] UILabel2 presentPointValue;
        [SerializeField] UILabel2 questDailyPercent;
        [SerializeField] UISlider presentPointSlider;
        [SerializeField] UISlider dailyQuestSlider;
        [SerializeField] Color questColor;
        [SerializeField] UILabel2 questNotificationCount;
        [SerializeField] Transform questNotification;
        /// <summary>
        /// Returned by reference through Selected and UnSelected, so callers get the serialized
        /// lists themselves, not copies.
        /// </summary>
        [SerializeField] List<Color> selected;
        [SerializeField] List<Color> unselected;

        /// <summary>
        /// SetHidableActive sets these two together, so the background sprite always matches
        /// whether the hidable group is shown.
        /// </summary>
        [SerializeField] GameObject hidable;
        [SerializeField] UISlicedSprite background;

        public Transform QuestNotification
        {
            get { return questNotification; }
        }
        /// <summary>
        /// Reads and writes the badge label text directly, so callers pass the count already
        /// formatted as a string.
        /// </summary>
        public string QuestNotificationCount
        {
            get { return questNotificationCount.text; }
            set { questNotificationCount.text = value; }
        }

        public List<Color> Selected
        {
            get { return selected; }
        }
        public List<Color> UnSelected
        {
            get { return unselected; }
        }

        // -- Method ------------------------------------

        public override void Init()
        {
            base.Init();

            // PresentStorage may not exist yet. Without it the captions are still loaded once
            // below, but they are not refreshed on present-list changes.
            if ( ModelManager.Instance.PresentStorage != null )
            {
                ModelManager.Instance.PresentStorage.PresentListChanged += LoadButtonLabels;
            }

            if ( GUIController.Instance != null )
            {
                GUIController.Instance.EntityPageOpenedEvent += OnEntityNameChanged;
            }

            // An empty path reads the bare "TopBar." key, so both titles have text before the
            // first EntityPageOpenedEvent arrives.
            OnEntityNameChanged(string.Empty);
            
            // Fills the captions once now; any later refill comes from PresentListChanged.
            LoadButtonLabels();
        }

        // Use this for deinitialization
        protected override void OnDestroy()
        {
            // Both singletons are checked before unsubscribing, so teardown does not throw when
            // either one is absent.
            ModelManager ml = ModelManager.Instance;
            if ( ml != null && ml.PresentStorage != null )
            {
                ml.PresentStorage.PresentListChanged -= LoadButtonLabels;
            }

            if ( GUIController.Instance != null )
            {
                GUIController.Instance.EntityPageOpenedEvent -= OnEntityNameChanged;
            }
        }

        /// <summary>
        /// Also the PresentListChanged handler, so it must stay parameterless to match that event.
        /// If TextManager is not available, the six captions keep their current text.
        /// </summary>
        private void LoadButtonLabels()
        {
            TextManager tm = TextManager.Instance;

            if( tm != null )
            {
                gameStartLabel.text = tm["BottomBar.StartGameLabel"];
                gotchaLabel.text = tm["BottomBar.GotchaLabel"];
                teamSettingLabel.text = tm["BottomBar.TeamSetting"];
                reinforceLabel.text = tm["Main.StableLabels.ReinforceCompose"];
                questLabel.text = tm["BottomBar.QuestLabel"];
                optionLabel.text = tm["BottomBar.Setting"];
            }
        }

        /// <summary>
        /// Shows the page state, with the sub label read from "BottomBar.SubLabel." plus target;
        /// for example, target "Shop" reads "BottomBar.SubLabel.Shop". questInPage is not changed
        /// here.
        /// </summary>
        public void TurnOnLight(string target)
        {
            inPage.SetActive(true);
            inMain.SetActive(false);
            pageSubLabel.text = TextManager.Instance[ "BottomBar.SubLabel." + target ];
        }

        /// <summary>
        /// Shows the quest-page state by hiding both other roots, and sets the quest sub label from
        /// the fixed notice key.
        /// </summary>
        public void TurnOnQuest(string target)
        {
            inPage.SetActive(false);
            inMain.SetActive(false);
            questInPage.SetActive(true);
            int subLabel = Week - ModelManager.Instance.QuestStorage.DailyQuestProgress;
            questPageSubLabel.text = TextManager.Instance[ "BottomBar.SubLabel.Quest.Notice" ];
        }
        /// <summary>
        /// Returns the bar to its main state. TopBarController.OnMainButtonPressed calls it before
        /// opening the main page.
        /// </summary>
        public void TurnOffLight()
        {
            inPage.SetActive(false);
            questInPage.SetActive(false);
            inMain.SetActive(true);
        }

        /// <summary>
        /// enable true selects the "bottom_bar" background and false selects "bottom_bar_ready".
        /// </summary>
        public void SetHidableActive(bool enable)
        {
            hidable.SetActive(enable);
            if (enable)
            {
                background.spriteName = "bottom_bar";
            }
            else
            {
                background.spriteName = "bottom_bar_ready";
            }
        }

        /// <summary>
        /// Handler for EntityPageOpenedEvent. The key is "TopBar." plus path, so path "Shop" reads
        /// "TopBar.Shop", and the same text goes to both title labels. A label left unassigned is
        /// skipped by its null check.
        /// </summary>
        public void OnEntityNameChanged( string path )
        {
            if( titleLabel != null )
            {
                SetTitleLabel( TextManager.Instance[ "TopBar." + path ] );
            }

            if( questTitleLabel != null )
            {
                QuestSetTitleLabel( TextManager.Instance[ "TopBar." + path ] );
            }
        }

        public void SetTitleLabel( string name )
        {
            titleLabel.text = name;
        }

        public void QuestSetTitleLabel( string name )
        {
            questTitleLabel.text = name;
        }
        
        /// <summary>
        /// Zero clears the bubble text so no number shows. Any other value, negatives included, is
        /// printed as is; for example, 3 shows "3".
        /// </summary>
        public void SetPresentBubbleValue(int value)
        {
            if( value == 0 )
            {
                presentPointValue.text = string.Empty;
            }
            else
            {
                presentPointValue.text = value.ToString();
            }
        }

        /// <summary>
        /// Sets the quest sub label to the notice text from TextManager again, without changing the
        /// bar state.
        /// </summary>
        public void SetDailyQuestRemain()
        {
            int subLabel = Week - ModelManager.Instance.QuestStorage.DailyQuestProgress;
            questPageSubLabel.text = TextManager.Instance["BottomBar.SubLabel.Quest.Notice"];
        }
    }
}
