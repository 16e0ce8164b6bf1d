/*
 * Drives the quest screen's two tabs, daily quests and achievements, feeding a lazy UI list from
 * the shared quest storage. Init requests missing product lists, subscribes to QuestListChanged,
 * resets unfinished progress, fills labels and badges, and picks the starting tab. Tab presses and
 * storage change events both go through OnItemListChanged, which rebuilds the active tab's list,
 * refreshes counters and badges, and scrolls to the first quest with a reward waiting. The list
 * base class pulls rows through GetListItemCount and GetListItem, which choose questList or
 * achievementContainerList by TapType, so TapType must be set before a rebuild. A tutorial
 * coroutine shows tooltip sets while the tutorial is in its result phase.
 */
using Telreto.FxR.Api;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Telreto.FxR.Common;

namespace Telreto.FxR.GUI
{
    public class QuestController : ListControllerBase2
    {
        [SerializeField]
        private TapBase TapMenu;
        [SerializeField]
        private UIDraggablePanel uiDraggablePanel;
        private QuestView questView;
        /// <summary>
        /// Keys of daily quests in QuestDictionary, cleared and rebuilt on every list change while
        /// the quest tab is active.
        /// </summary>
        private List<string> questList = new List<string>();
        /// <summary>
        /// Filled from storage only while empty, then re-sorted on every change; rows look their
        /// container back up in QuestDictionary by Quest_id.
        /// </summary>
        private List<QuestContainer> achievementContainerList = new List<QuestContainer>();
        /// <summary>
        /// Stays none until Init presses a tab, so that first press passes its inequality guard.
        /// </summary>
        private QuestTapType TapType;
        /// <summary>
        /// Read and cleared only in SetCenterAfter1Frame's fallback branch; the isEnter parameters
        /// of OnItemListChanged and SetVislbleListIndex shadow this field inside those methods.
        /// </summary>
        private bool isEnter = true;

        public enum QuestTapType
        {
            TapQuest,
            TapAchievement,
            none
        }

        public override void Init(EntityMetaData metaData)
        {
            base.Init(metaData);

            // Each product list is requested only when its cache is empty. The success callback is
            // empty, so this controller reads nothing back from the call.
            if (ModelManager.Instance.ShopStorage.AchievementCompleteProducts.Count == 0)
            {
                ApiManager.Instance.CallApi("ReqProductListProcessor", new Hashtable
                {
                    {
                        "UID",
                        ModelManager.Instance.UserDataStorage.UID
                    },
                    {
                        "Ruby",
                        OfflineManager.Instance.Ruby
                    },
                    {
                        "ProductType",
                        13
                    }
                },
                delegate (Hashtable datas)
                {
                },
                delegate (int code, string message, Hashtable param)
                {
                    // On failure, overlay panels close first; code 206 shows the
                    // not-enough-payment message with "crystal", and any other code goes to the
                    // general API error handler.
                    GUIController.Instance.CloseEntityAllOverlayPanels();
                    if (code == 206)
                    {
                        ErrorHandleUtil.Call_NOT_ENOUGH_PAYMENT("crystal");
                    }
                    else
                    {
                        ErrorHandleUtil.ApiErrorHandler(code, message, param, null);
                    }
                });
            }
            // Same request and error handling as above, but with ProductType 14, made only when
            // QuestChangeProducts is empty.
            if (ModelManager.Instance.ShopStorage.QuestChangeProducts.Count == 0)
            {
                ApiManager.Instance.CallApi("ReqProductListProcessor", new Hashtable
                {
                    {
                        "UID",
                        ModelManager.Instance.UserDataStorage.UID
                    },
                    {
                        "Ruby",
                        OfflineManager.Instance.Ruby
                    },
                    {
                        "ProductType",
                        14
                    }
                },
                delegate (Hashtable datas)
                {
                },
                delegate (int code, string message, Hashtable param)
                {
                    GUIController.Instance.CloseEntityAllOverlayPanels();
                    if (code == 206)
                    {
                        ErrorHandleUtil.Call_NOT_ENOUGH_PAYMENT("crystal");
                    }
                    else
                    {
                        ErrorHandleUtil.ApiErrorHandler(code, message, param, null);
                    }
                });
            }

            // Uses the same null check as the unsubscribe in OnDestroy, so subscribing and
            // unsubscribing stay paired.
            if (ModelManager.Instance.QuestStorage.QuestDictionary != null)
            {
                ModelManager.Instance.QuestStorage.QuestListChanged += this.OnItemListChanged;
            }
            if (GUIController.Instance != null)
            {
                GUIController.Instance.IsFocusing = GUIController.FocusTo.Quest;
            }
            // Runs before any list or counter is built, so the first display already shows the
            // reset progress.
            this.QuestProgressReset();
            this.questView = this.view as QuestView;
            this.questView.QuestTabLabel = TextManager.Instance["Quest.DailyLabel"];
            this.questView.AchievementTabLabel = TextManager.Instance["Quest.AchievementLabel"];
            this.questView.AhievementTopLabel = TextManager.Instance["Quest.Achievement.Title"];
            this.questView.TimeIncreaseLabel = TextManager.Instance["Quest.Achievement.uprade1"];
            this.questView.RubyIncreaseLabel = TextManager.Instance["Quest.Achievement.uprade2"];
            this.questView.ScoreIncreaseLabel = TextManager.Instance["Quest.Achievement.uprade3"];
            this.questView.QuestTopLabel = TextManager.Instance["Quest.TapTitle"];
            // Replaces any inspector-assigned TapBase with the one on this GameObject before it is
            // initialised.
            this.TapMenu = base.GetComponent<TapBase>();
            this.TapMenu.Init();
            // A tab press below runs its body only when TapType differs from that tab, so this
            // reset lets the first press through.
            this.TapType = QuestTapType.none;
            // The badge shows only when at least one reward waits. Its count text is written only
            // in that case, so a hidden badge keeps its older text.
            int questRewardsWaiting = ModelManager.Instance.QuestStorage.GetStandbyPay(QuestType.Quest);
            this.questView.NotificationQuest.gameObject.SetActive((questRewardsWaiting > 0) ? true : false);
            if (questRewardsWaiting > 0)
            {
                this.questView.NotificationQuestCount = questRewardsWaiting.ToString();
            }
            int achievementRewardsWaiting = ModelManager.Instance.QuestStorage.GetStandbyPay(QuestType.Unique);
            this.questView.NotificationAchievement.gameObject.SetActive((achievementRewardsWaiting > 0) ? true : false);
            if (achievementRewardsWaiting > 0)
            {
                this.questView.NotificationAchievementCount = achievementRewardsWaiting.ToString();
            }
            // The achievement tab opens first only when daily quests have no waiting reward and
            // achievements do. In every other case, including when neither has one, the quest tab
            // opens.
            if (!this.questView.NotificationQuest.gameObject.activeSelf && this.questView.NotificationAchievement.gameObject.activeSelf)
            {
                this.OnTapButton_2_Press();
            }
            else
            {
                this.OnTapButton_1_Press();
            }
            // The tutorial check starts only when a daily quest reward is waiting.
            if (ModelManager.Instance.QuestStorage.GetStandbyPay(QuestType.Quest) > 0)
            {
                base.StartCoroutine(this.TutorialCheck());
            }
        }
        private void Start()
        {
        }
        protected override void OnDestroy()
        {
            base.OnDestroy();
            if (ModelManager.Instance.QuestStorage.QuestDictionary != null)
            {
                // Without this removal, the storage event would keep calling into a destroyed
                // controller.
                ModelManager.Instance.QuestStorage.QuestListChanged -= this.OnItemListChanged;
            }
        }

        /// <summary>
        /// Handler for QuestListChanged, also called directly by the tab presses with (true, true).
        /// The order matters: the list is rebuilt before labels, badges and scrolling read from it.
        /// </summary>
        public void OnItemListChanged(bool isVisibleIndexChanged, bool isEnter = false)
        {
            // The tutorial call phase is reset to NONE right after starting the check, so one
            // RESULT request starts only one check.
            if(TutorialManager.Instance.tutorialCall_phase == TutorialManager.TutorialPhase.RESULT)
            {
                base.StartCoroutine(this.TutorialCheck());
                TutorialManager.Instance.tutorialCall_phase = TutorialManager.TutorialPhase.NONE;
            }

            this.MakeQuestList();
            // Counters are refreshed only for the top panel that is showing.
            if (this.questView.QuestTopPanleActive)
            {
                this.SetQuestLabel();
            }
            if (this.questView.AchievementTopPanleActive)
            {
                this.SetAchievementLabel();
            }
            int questRewardsWaiting = ModelManager.Instance.QuestStorage.GetStandbyPay(QuestType.Quest);
            this.questView.NotificationQuest.gameObject.SetActive((questRewardsWaiting > 0) ? true : false);
            if (questRewardsWaiting > 0)
            {
                this.questView.NotificationQuestCount = questRewardsWaiting.ToString();
            }
            int achievementRewardsWaiting = ModelManager.Instance.QuestStorage.GetStandbyPay(QuestType.Unique);
            this.questView.NotificationAchievement.gameObject.SetActive((achievementRewardsWaiting > 0) ? true : false);
            if (achievementRewardsWaiting > 0)
            {
                this.questView.NotificationAchievementCount = achievementRewardsWaiting.ToString();
            }
            // The scroll step runs last so it sees the rebuilt list and the refreshed rows.
            SetVislbleListIndex(isVisibleIndexChanged, isEnter);
        }

        /// <summary>
        /// Refreshes all rows, then optionally scrolls to the first quest with a waiting reward in
        /// the active tab. Does nothing while TapType is none. Spring and momentum are cleared in
        /// both cases so the panel does not drift after a jump.
        /// </summary>
        void SetVislbleListIndex(bool isVisibleIndexChanged, bool isEnter)
        {
            if (this.TapType == QuestTapType.TapQuest || this.TapType == QuestTapType.TapAchievement)
            {
                UiList.RefreshAll();
                if (isVisibleIndexChanged)
                {
                    if (this.TapType == QuestTapType.TapQuest)
                    {
                        int curIndex = this.questList.FindIndex(param =>
                        {
                            // When no reward is waiting, the first list entry is the target, so
                            // the index comes out as 0. FindIndex runs this predicate only for
                            // existing entries, so an empty list never reaches the [0] access and
                            // yields -1.
                            string standbyFirstId = ModelManager.Instance.QuestStorage.GetStandbyPayFirstId(QuestType.Quest);
                            if (standbyFirstId == null)
                            {
                                standbyFirstId = this.questList[0];
                            }
                            return param.Equals(standbyFirstId);
                        });
                        // On a refresh that is not a tab entry, a target at index 0 leaves the
                        // current scroll position alone instead of jumping to the top.
                        if (curIndex == 0 && !isEnter) isVisibleIndexChanged = false;
                        int maxIndex = ModelManager.Instance.QuestStorage.GetListCount(QuestType.Quest) - 1;
                        if (isVisibleIndexChanged)
                        {
                            // Near the end, the list is end-aligned on the last row so no space
                            // shows below it. With 10 quests, maxIndex is 9: curIndex 6 gives 10 >
                            // 9 and aligns row 9 at the end, while curIndex 5 gives 9, which is
                            // not greater, and puts row 5 at the front.
                            if (curIndex + 4 > maxIndex)
                            {
                                UiList.SetVisibleIdx(maxIndex, UIListLazy.Alignment.End);
                            }
                            else
                            {
                                UiList.SetVisibleIdx(curIndex, UIListLazy.Alignment.Front);
                            }
                        }
                    }
                    else
                    {
                        // Same steps for achievements, matching on Quest_id of the sorted
                        // containers.
                        int index = this.achievementContainerList.FindIndex(param =>
                        {
                            string standbyFirstId = ModelManager.Instance.QuestStorage.GetStandbyPayFirstId(QuestType.Unique);
                            if (standbyFirstId == null)
                            {
                                standbyFirstId = this.achievementContainerList[0].Quest_id;
                            }
                            return param.Quest_id.Equals(standbyFirstId);
                        });
                        if (index == 0 && !isEnter) isVisibleIndexChanged = false;
                        int maxIndex = ModelManager.Instance.QuestStorage.GetListCount(QuestType.Unique) - 1;
                        if (isVisibleIndexChanged)
                        {
                            if (index + 4 > maxIndex)
                            {
                                UiList.SetVisibleIdx(maxIndex, UIListLazy.Alignment.End);
                            }
                            else
                            {
                                UiList.SetVisibleIdx(index, UIListLazy.Alignment.Front);
                            }
                        }
                    }
                }
                uiDraggablePanel.currentMomentum = Vector3.zero;
                uiDraggablePanel.DisableSpring();
            }
        }

        /// <summary>
        /// A coroutine variant of SetVislbleListIndex. With a tab active it scrolls without the
        /// index-0 exception, and for achievements always front-aligns the found index.
        /// </summary>
        IEnumerator SetCenterAfter1Frame(bool isVisibleIndexChanged)
        {
            if (this.TapType == QuestTapType.TapQuest || this.TapType == QuestTapType.TapAchievement)
            {
                UiList.RefreshAll();
                if (isVisibleIndexChanged)
                {
                    if (this.TapType == QuestTapType.TapQuest)
                    {
                        int curIndex = this.questList.FindIndex(param =>
                        {
                            string standbyFirstId = ModelManager.Instance.QuestStorage.GetStandbyPayFirstId(QuestType.Quest);
                            if (standbyFirstId == null)
                            {
                                standbyFirstId = this.questList[0];
                            }
                            return param.Equals(standbyFirstId);
                        });
                        int maxIndex = ModelManager.Instance.QuestStorage.GetListCount(QuestType.Quest) - 1;
                        UIListLazy.Alignment align = UIListLazy.Alignment.Front;
                        if (curIndex + 4 > maxIndex)
                        {
                            align = UIListLazy.Alignment.End;
                            UiList.SetVisibleIdx(maxIndex, align);
                        }
                        else
                        {
                            align = UIListLazy.Alignment.Front;
                            UiList.SetVisibleIdx(curIndex, align);
                        }
                    }
                    else
                    {
                        int index = this.achievementContainerList.FindIndex(param =>
                        {
                            string standbyFirstId = ModelManager.Instance.QuestStorage.GetStandbyPayFirstId(QuestType.Unique);
                            if (standbyFirstId == null)
                            {
                                standbyFirstId = this.achievementContainerList[0].Quest_id;
                            }
                            return param.Quest_id.Equals(standbyFirstId);
                        });
                        UiList.SetVisibleIdx(index, UIListLazy.Alignment.Front);
                    }
                }
                uiDraggablePanel.currentMomentum = Vector3.zero;
                uiDraggablePanel.DisableSpring();
            }
            else
            {
                // Fallback when no tab is active. It front-scrolls once while the isEnter field is
                // set, waits a frame, then centers through centerSystem using the storage's own
                // first-pending index.
                UiList.RefreshAll();

                if(isEnter)
                {
                    isEnter = false;

                    UiList.SetVisibleIdx(0, UIListLazy.Alignment.Front);
                }
                // Unity treats a yielded float as a one-frame wait, so the centering below runs on
                // the next frame, after the refresh.
                yield return 1f;
                int curIndex = ModelManager.Instance.QuestStorage.GetStandbyPayFirstIndex((TapType == QuestTapType.TapQuest) ? QuestType.Quest : QuestType.Unique);
                int maxIndex = ModelManager.Instance.QuestStorage.GetListCount((TapType == QuestTapType.TapQuest) ? QuestType.Quest : QuestType.Unique) - 1;
                // Same end-alignment rule as in SetVislbleListIndex, applied through centerSystem.
                if (curIndex + 4 > maxIndex)
                {
                    centerSystem.Alignment = UIListLazy.Alignment.End;
                    centerSystem.SetCenter(maxIndex);
                }
                else
                {
                    centerSystem.Alignment = UIListLazy.Alignment.Front;
                    centerSystem.SetCenter(curIndex);
                }
            }
        }

        /// <summary>
        /// Rebuilds the data for the active tab. With TapType none, neither list changes.
        /// </summary>
        private void MakeQuestList()
        {
            switch (this.TapType)
            {
                case QuestTapType.TapQuest:
                    {
                        this.questList.Clear();
                        SortedDictionary<string, QuestContainer> questDictionary = ModelManager.Instance.QuestStorage.QuestDictionary;
                        foreach (KeyValuePair<string, QuestContainer> current in questDictionary)
                        {
                            // QuestDictionary holds both kinds, so only Quest-type entries go into
                            // the daily list.
                            if (current.Value.Type == QuestType.Quest)
                            {
                                this.questList.Add(current.Key);
                            }
                        }
                        this.questListSort();
                        break;
                    }
                case QuestTapType.TapAchievement:
                    {
                        // Unlike the quest list, this one is never cleared, so entries added to
                        // storage later do not appear until the list is empty again.
                        if (this.achievementContainerList.Count == 0)
                        {
                            SortedDictionary<string, QuestContainer> questDictionary = ModelManager.Instance.QuestStorage.QuestDictionary;
                            foreach (KeyValuePair<string, QuestContainer> current in questDictionary)
                            {
                                if (current.Value.Type == QuestType.Unique)
                                {
                                    this.achievementContainerList.Add(current.Value);
                                }
                            }
                        }
                        // Containers without a paid reward come before those with one, and each
                        // group is ordered by Quest_id. For example, unpaid "b" comes before paid
                        // "a".
                        this.achievementContainerList.Sort(delegate (QuestContainer a, QuestContainer b)
                        {
                            if (!a.IsPaidReward && b.IsPaidReward)
                            {
                                return -1;
                            }
                            if (a.IsPaidReward && !b.IsPaidReward)
                            {
                                return 1;
                            }
                            return a.Quest_id.CompareTo(b.Quest_id);
                        });
                        break;
                    }
            }
        }

        /// <summary>
        /// For every quest objective not flagged DontResetAfterGameOver whose current progress does
        /// not pass CheckSucceed, sets the progress back to 0; objectives that already succeed keep
        /// their value.
        /// </summary>
        private void QuestProgressReset()
        {
            if (ModelManager.Instance.QuestStorage != null)
            {
                foreach (QuestContainer current in ModelManager.Instance.QuestStorage.QuestDictionary.Values)
                {
                    foreach (KeyValuePair<QuestObjectiveType, QuestContainer.QuestObjective> current2 in current.Objective)
                    {
                        if (!current2.Value.DontResetAfterGameOver && !current.CheckSucceed(current2.Key, current.QuestProgress[current2.Key].Value))
                        {
                            current.QuestProgress[current2.Key].Value = 0L;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Orders by Type, then by ascending Difficulty. The list holds only Quest-type keys, so
        /// the Type difference is 0 and Difficulty decides; for example, difficulty 2 comes before
        /// 5.
        /// </summary>
        private void questListSort()
        {
            SortedDictionary<string, QuestContainer> questItems = ModelManager.Instance.QuestStorage.QuestDictionary;
            this.questList.Sort(delegate (string item, string rankingItem)
            {
                int num = (int)questItems[item].Type - (int)questItems[rankingItem].Type;
                if (num == 0)
                {
                    return questItems[item].Difficulty - questItems[rankingItem].Difficulty;
                }
                if (num < 0)
                {
                    return -1;
                }
                return 1;
            });
        }

        /// <summary>
        /// With TapType none this returns the achievement count, which stays 0 until that tab is
        /// first built.
        /// </summary>
        public override int GetListItemCount()
        {
            return (this.TapType == QuestTapType.TapQuest) ? this.questList.Count : this.achievementContainerList.Count;
        }

        /// <summary>
        /// Called by the lazy list for each visible index; a recycled row is refilled, and a new
        /// one is created only when none is passed.
        /// </summary>
        public override Transform GetListItem(int idx, Transform recycle)
        {
            Transform row = recycle;
            if (row == null)
            {
                row = this.MakeItemToAdd();
            }
            SortedDictionary<string, QuestContainer> questItems = ModelManager.Instance.QuestStorage.QuestDictionary;
            QuestItemController itemController = row.GetComponent<QuestItemController>();
            // Both tabs resolve to a QuestContainer through QuestDictionary, so the row always
            // shows the storage's current object.
            QuestContainer model = questItems[(this.TapType == QuestTapType.TapQuest) ? this.questList[idx] : this.achievementContainerList[idx].Quest_id];
            itemController.SetItemInfo(model, this.TapType);
            // Stores the row's list position on the item controller.
            itemController.Count = idx;
            return row;
        }

        private void TapItemChange()
        {
        }

        public void SetQuestLabel()
        {
            // Shows claimed rewards over total, for example "3/10".
            int rewardCount = ModelManager.Instance.QuestStorage.GetRewardCount(QuestType.Quest);
            int listCount = ModelManager.Instance.QuestStorage.GetListCount(QuestType.Quest);
            this.questView.QuestCountLabel = string.Format("{0}/{1}", rewardCount, listCount);
        }

        /// <summary>
        /// Fills the achievement bonus labels. Time is passed as is, while Ruby and Score are
        /// multiplied by 100, so a stored 0.15 reaches the format string as 15.
        /// </summary>
        public void SetAchievementLabel()
        {
            float upgradeIncreaseByAchievement = ModelManager.Instance.LocalDataStorage.GetUpgradeIncreaseByAchievement("Time");
            float upgradeIncreaseByAchievement2 = ModelManager.Instance.LocalDataStorage.GetUpgradeIncreaseByAchievement("Ruby");
            float upgradeIncreaseByAchievement3 = ModelManager.Instance.LocalDataStorage.GetUpgradeIncreaseByAchievement("Score");
            int rewardCount = ModelManager.Instance.QuestStorage.GetRewardCount(QuestType.Unique);
            int listCount = ModelManager.Instance.QuestStorage.GetListCount(QuestType.Unique);
            this.questView.TimeIncreaseValueLabel = string.Format(TextManager.Instance["Quest.Achievement.uprade1AmountLabel"], upgradeIncreaseByAchievement);
            this.questView.RubyIncreaseValueLabel = string.Format(TextManager.Instance["Quest.Achievement.uprade2AmountLabel"], upgradeIncreaseByAchievement2 * 100f);
            this.questView.ScoreIncreaseValueLabel = string.Format(TextManager.Instance["Quest.Achievement.uprade3AmountLabel"], upgradeIncreaseByAchievement3 * 100f);
            this.questView.AchievementCountLabel = string.Format("{0}/{1}", rewardCount, listCount);
        }

        public void OnTapButton_1_Press()
        {
            // Pressing the tab that is already active does nothing.
            if (this.TapType != QuestTapType.TapQuest)
            {
                this.TapMenu.TapChange(0);
                // TapType must change before OnItemListChanged, because MakeQuestList and the
                // scroll logic switch on it.
                this.TapType = QuestTapType.TapQuest;
                this.isEnter = true;
                this.questView.QuestTopPanleActive = true;
                this.questView.AchievementTopPanleActive = false;
                // Passing true for both arguments makes the list scroll to the first waiting
                // reward even when it is at index 0.
                this.OnItemListChanged(true, true);
                // The download label shows only when there are no daily quests to list.
                this.questView.QuestDownloadLabelEnable = (ModelManager.Instance.QuestStorage.GetListCount(QuestType.Quest) == 0);
            }
        }

        public void OnTapButton_2_Press()
        {
            if (this.TapType != QuestTapType.TapAchievement)
            {
                this.TapMenu.TapChange(1);
                this.TapType = QuestTapType.TapAchievement;
                this.isEnter = true;
                this.questView.QuestTopPanleActive = false;
                this.questView.AchievementTopPanleActive = true;
                this.OnItemListChanged(true, true);
                this.questView.QuestDownloadLabelEnable = (ModelManager.Instance.QuestStorage.GetListCount(QuestType.Unique) == 0);
                // Entering the achievement tab during phase 1 of the RESULT tutorial advances the
                // tutorial, then rechecks it to show the next tooltips.
                if(TutorialManager.Instance.currenPhaseType == TutorialManager.PhaseType.RESULT && TutorialManager.Instance.currentPhase == 1)
                {
                    TutorialManager.Instance.NewNextPhase();
                    StartCoroutine(TutorialCheck());
                }
            }
        }

        /// <summary>
        /// Waits a frame, then if no tutorial phase is running, clears MAIN_Quest and starts RESULT
        /// when checkPhaseType allows each. If RESULT is current after that, shows the quest
        /// tooltips.
        /// </summary>
        IEnumerator TutorialCheck()
        {
            yield return 1f;

            if (TutorialManager.Instance != null && TutorialManager.Instance.currenPhaseType == TutorialManager.PhaseType.NONE)
            {
                if(TutorialManager.Instance.checkPhaseType(TutorialManager.PhaseType.MAIN_Quest))
                {
                    TutorialManager.Instance.setClearPhaseType(TutorialManager.PhaseType.MAIN_Quest);
                }

                if(TutorialManager.Instance.checkPhaseType(TutorialManager.PhaseType.RESULT))
                {
                    TutorialManager.Instance.setPhaseType(TutorialManager.PhaseType.RESULT);
                }
            }
            // Checked outside the NONE branch, so a RESULT phase that was already running also
            // shows its tooltips.
            if(TutorialManager.Instance.currenPhaseType == TutorialManager.PhaseType.RESULT)
            {
                QuestTutorial();
            }
        }


        /// <summary>
        /// Tooltip sets for the three RESULT tutorial steps, assigned in the inspector. The first
        /// two each come with a list of button names.
        /// </summary>
        [SerializeField]
        List<TutorialManager.TutorialInfo> Quest_1_Tooltips = null;
        [SerializeField]
        List<string> Quest_1_TooltipsButtons = null;

        [SerializeField]
        List<TutorialManager.TutorialInfo> Quest_2_Tooltips = null;
        [SerializeField]
        List<string> Quest_2_TooltipsButtons = null;

        [SerializeField]
        List<TutorialManager.TutorialInfo> Quest_3_Tooltips = null;
        /// <summary>
        /// Picks the tooltip set for currentPhase 0, 1 or 2; it caches its text, ends the current
        /// tutorial scene, then starts the tooltips. Any other phase shows nothing.
        /// </summary>
        void QuestTutorial()
        {
            switch(TutorialManager.Instance.currentPhase)
            {
                case 0:
                    GUIController.Instance.TutorialTextCache.SetTextForCaching(Quest_1_Tooltips);

                    TutorialManager.Instance.EndScene();
                    TutorialManager.Instance.StartTooltips(new List<TutorialManager.TutorialInfo>[] { Quest_1_Tooltips }, Quest_1_TooltipsButtons.ToArray());
                    break;
                case 1:
                    GUIController.Instance.TutorialTextCache.SetTextForCaching(Quest_2_Tooltips);

                    TutorialManager.Instance.EndScene();
                    TutorialManager.Instance.StartTooltips(new List<TutorialManager.TutorialInfo>[] { Quest_2_Tooltips }, Quest_2_TooltipsButtons.ToArray());

                    break;
                case 2:
                    GUIController.Instance.TutorialTextCache.SetTextForCaching(Quest_3_Tooltips);

                    TutorialManager.Instance.EndScene();
                    // The third step is started without button names.
                    TutorialManager.Instance.StartTooltips(new List<TutorialManager.TutorialInfo>[] { Quest_3_Tooltips }, null);
                    break;
            }
        }

        /// <summary>
        /// Handler for the end of the tutorial, which calls NewSkipPhase on the tutorial manager.
        /// </summary>
        public void Tutorial_EndEvent()
        {
            TutorialManager.Instance.NewSkipPhase();
        }
    }
}
