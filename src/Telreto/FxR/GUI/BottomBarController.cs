/*
 * Keeps the bottom navigation bar in step with the page on screen, and turns its button presses
 * into pages and popups being opened. Init subscribes to the GUI controller's page-opened event
 * and to quest progress changes, and OnDestroy removes the same handlers, so the two must stay
 * paired. When a page opens, its path is compared with the serialized paths and the matching
 * button is lit on the BottomBarView; the main page refreshes the quest badge instead. Press
 * handlers check isBlocked and advance or end the tutorial where needed. They then open a page
 * directly, or load its data first and open it from the load callback.
 */
namespace Telreto.FxR.GUI
{
    using System.Collections;

    using Telreto.FxR;
    using Telreto.FxR.GUI;

    using UnityEngine;

    public class BottomBarController : ControllerBase
    {

        /// <summary>
        /// Members are passed to the view as strings through ToString, so renaming a member changes
        /// the text the view receives.
        /// </summary>
        private enum ButtonMatch
        {
            Mailbox,
            Invite,
            Party,
            Gotcha,
            Option,
            Quest,
            TileSelect,
            Notice,
            Friend,
            ReinforceCompose,
            Team,
        }

        /// <summary>
        /// Page paths are compared by exact string equality in OnEntityNameChanged; optionPath,
        /// gotchaPath, reinforceCompose and teamSettingPath are also what the press handlers open.
        /// </summary>
        [SerializeField]
        private string mainPath;
        [SerializeField]
        private string invitePath;
        [SerializeField]
        private string optionPath;
        [SerializeField]
        private string gotchaPath;
        [SerializeField]
        private string questPath;
        [SerializeField]
        private string tileSelectPath;
        [SerializeField]
        private string reinforceCompose;
        [SerializeField]
        private string teamSettingPath;

        private BottomBarView bottomBarView;
        [SerializeField]
        private TopBarView topBarView;
        /// <summary>
        /// Checked by the option, gotcha and game-start handlers; UnblockCoroutine clears it half a
        /// second after Init.
        /// </summary>
        private bool isBlocked = false;
        /// <summary>
        /// Set when the quest page lights the quest button; TurnOffLight clears it.
        /// </summary>
        private bool isQuestPage = false;

        public override void Init(EntityMetaData metaData)
        {
            base.Init(metaData);

            // Null when the base view isn't a BottomBarView; the handlers below assume the cast
            // succeeded.
            this.bottomBarView = this.view as BottomBarView;

            if(GUIController.Instance != null)
            {
                GUIController.Instance.EntityPageOpenedEvent += this.OnEntityNameChanged;
            }

            if (ModelManager.Instance.QuestStorage != null)
            {
                ModelManager.Instance.QuestStorage.QuestProgressBarChanged += this.setQuestSliderValue;
            }

            // isBlocked is cleared after 0.5 s, while the quest badge is refreshed right away so
            // it is correct before any page event arrives.
            this.StartCoroutine(this.UnblockCoroutine());
            this.ShowQuestNotification();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            if(GUIController.Instance != null)
            {
                GUIController.Instance.EntityPageOpenedEvent -= this.OnEntityNameChanged;
            }

            if (ModelManager.Instance.QuestStorage != null)
            {
                ModelManager.Instance.QuestStorage.QuestProgressBarChanged -= this.setQuestSliderValue;
            }
        }

        private IEnumerator UnblockCoroutine()
        {
            yield return new WaitForSeconds(0.5f);

            this.isBlocked = false;
        }

        /// <summary>
        /// Called with each opened page's path; the first serialized path that matches wins, and a
        /// path matching none leaves the bar unchanged.
        /// </summary>
        private void OnEntityNameChanged(string path)
        {
            Debug.Log("OnEntityNameChanged path : " + path);

            if (path == this.mainPath)
            {
                this.ShowQuestNotification();
            }
            else if (path == this.invitePath)
            {
                this.bottomBarView.TurnOnLight(ButtonMatch.Invite.ToString());
            }
            else if (path == this.optionPath)
            {
                this.bottomBarView.TurnOnLight(ButtonMatch.Option.ToString());
            }
            else if (path == this.gotchaPath)
            {
                this.bottomBarView.TurnOnLight(ButtonMatch.Gotcha.ToString());
            }
            else if (path == this.questPath)
            {
                // The quest button uses its own TurnOnQuest call and marks isQuestPage so that
                // TurnOffLight can reset it.
                this.bottomBarView.TurnOnQuest(ButtonMatch.Quest.ToString());
                this.isQuestPage = true;
            }

            else if (path == this.tileSelectPath)
            {
                Debug.Log("tileSelectPath");
                this.bottomBarView.TurnOnLight(ButtonMatch.TileSelect.ToString());
            }

            else if (path == this.reinforceCompose)
            {
                Debug.Log("reinforceCompose");
                this.bottomBarView.TurnOnLight(ButtonMatch.ReinforceCompose.ToString());
            }

            else if (path == this.teamSettingPath)
            {
                Debug.Log("teamSettingPath");
                this.bottomBarView.TurnOnLight(ButtonMatch.Team.ToString());
            }

        }

        public void TurnOffLight()
        {
            if (this.bottomBarView != null)
            {
                if (this.isQuestPage)
                {
                    this.isQuestPage = false;
                }

                this.bottomBarView.TurnOffLight();
            }
        }

        private void OpenReadyPopup()
        {
            // Recommend info, then the shop lists (cool-time refresh and the boosters), load in
            // sequence before the popup opens, so it shows complete data.
            PageInfoUtil.LoadRecommendInfo(() =>
            {
                PageInfoUtil.LoadShopInfo("coolrefresh", () => PageInfoUtil.LoadShopInfo("item", () =>
                {
                    GUIController.Instance.OpenEntityPopup("Popup/ReadyPopup/ReadyPopupPanel", new PopupEntityMetaData() { Title = TextManager.Instance["GamePlay.StableLabels.Title"] });
                }));
            }, 3
           );
        }

        /// <summary>
        /// Runs on every quest progress change, and refreshes the daily remaining display only when
        /// daily reward data exists.
        /// </summary>
        private void setQuestSliderValue()
        {
            if (ModelManager.Instance.DailyRewardStorage != null)
            {
                bottomBarView.SetDailyQuestRemain();
            }
        }

        public void ShowQuestNotification()
        {
            // Returns early without touching the badge while quest data isn't loaded.
            if (ModelManager.Instance.QuestStorage == null) return;
            var questRemains = ModelManager.Instance.QuestStorage.GetStandbyPay(QuestType.All);

            // A count of zero or less hides the badge; otherwise the badge shows the number, e.g.
            // 3 becomes the text "3".
            if (questRemains <= 0)
            {
                this.bottomBarView.QuestNotification.gameObject.SetActive(false);
            }
            else
            {
                this.bottomBarView.QuestNotification.gameObject.SetActive(true);
                this.bottomBarView.QuestNotificationCount = questRemains.ToString();
            }
        }

        #region Event Handler

        public void OnOptionButtonPressed()
        {
            if (this.isBlocked) return;

            // During the MAIN_1 tutorial phase, pressing options also advances the tutorial.
            if (TutorialManager.Instance.currenPhaseType == TutorialManager.PhaseType.MAIN_1)
            {
                TutorialManager.Instance.NewSkipPhase();
            }
            GUIController.Instance.OpenEntityPage(this.optionPath);

        }

        public void OnQuestButtonPressed()
        {
            TutorialManager.Instance.NewSkipPhase();

            // Quest data loads first, and the quest panel opens from the callback by a fixed path.
            PageInfoUtil.LoadQuestInfo(() => GUIController.Instance.OpenEntityPage("Page/Quest/QuestPanel"));
        }

        public void OnGotchaButtonPressed(GameObject sender)
        {
            if (this.isBlocked) return;

            TutorialManager.Instance.NewSkipPhase();

            // The gotcha page opens only after its data finishes loading.
            PageInfoUtil.LoadGotchaInfo(() =>
            {
                GUIController.Instance.OpenEntityPage(this.gotchaPath);
            });
        }

        /// <summary>
        /// Opens directly, with no isBlocked check and no tutorial step.
        /// </summary>
        public void OnTeamSettingPressed()
        {
           GUIController.Instance.OpenEntityPage(this.teamSettingPath);
        }
        public void OnReinforceComposePressed()
        {
            TutorialManager.Instance.NewSkipPhase();
            GUIController.Instance.OpenEntityPage(this.reinforceCompose);
        }

        public void OnGameStartButtonPressed()
        {
            if (this.isBlocked) return;

            if (TutorialManager.Instance != null)
            {
                // Any tutorial phase other than NONE is ended before the ready popup opens.
                if (TutorialManager.Instance.currenPhaseType != TutorialManager.PhaseType.NONE)
                {
                    TutorialManager.Instance.EndScene();
                }
            }
            
            OpenReadyPopup();
        }

        public void OnHellGameStartButtonPressed()
        {
            if (this.isBlocked) return;
          
            if (TutorialManager.Instance != null)
            {
                // Same flow as OnGameStartButtonPressed, but the tutorial test compares Phase with
                // NOTUTORIAL instead of checking currenPhaseType.
                if (TutorialManager.Instance.Phase != TutorialManager.TutorialPhase.NOTUTORIAL)
                {
                    TutorialManager.Instance.EndScene();
                }
            }

            OpenReadyPopup();
        }

        #endregion Event Handler
    }
}
