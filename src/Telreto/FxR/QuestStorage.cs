/*
 * Keeps quest and achievement records in memory, keyed by quest id, and saves each one's progress
 * as an FxRPlayerPrefs string in the layout "value;completed;rewarded". Init subscribes to API
 * cache changes and then builds the model. Achievements come from local data, and one daily quest
 * per difficulty is either drawn at random or reloaded from the saved list while the saved day is
 * still today. Gameplay reports objective values through StoreQuestObject, which updates
 * activated, unrewarded quests and saves them. Completing a daily quest raises alarms and picks
 * the next active one. Server changes can mark a reward, swap one daily quest, or rebuild the
 * whole daily list.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Telreto;
using Telreto.FxR;
using Telreto.FxR.Util;
using Telreto.FxR.Api;
using Telreto.FxR.GUI;

namespace Telreto.FxR
{
    /// <summary>
    /// Nearly every method reads or changes questStorage, the sorted id-to-container map that holds
    /// both the achievements and the current daily quests.
    /// </summary>
    public class QuestStorage : StorageBase
    {
        /// <summary>
        /// Raised with (true, false) after a full daily rebuild and with (false, false) after a
        /// single daily quest is swapped.
        /// </summary>
        public delegate void EventQuestListChanged(bool isVisibleIndexChanged, bool isEnter);
        public EventQuestListChanged QuestListChanged;

        public enum QuestSaveData { Value, Success, Reward }
        [SerializeField]
        bool isDeleteQuest = false;
        [SerializeField]
        bool isDeleteAchievement = false;

        /// <summary>
        /// Holds today's local-midnight ticks as a string; IsDailyUpdateChecker compares it with
        /// the current day to decide whether the daily list is stale.
        /// </summary>
        readonly string QUEST_DATE_TIME_KEY = "QuestDateTime";
        /// <summary>
        /// Holds a JSON object whose "QuestList" array lists the current daily quest ids.
        /// </summary>
        readonly string QUEST_LIST_KEY = "QuestListData";
        readonly string QUEST_SAVE_KEY = "QuestData";
        readonly string QUEST_ACTIVE_ID = "QuestActiveID";

        /// <summary>
        /// Starting progress string: value 0, not completed, not rewarded, in the same layout
        /// SaveQuestProgressData writes.
        /// </summary>
        readonly string QUEST_PROGRESS_TEMPLATE_DATA = "0;False;False";

        /// <summary>
        /// Midnight after the saved quest day; UpdateQuestList measures against it, and each daily
        /// container gets it as its due date.
        /// </summary>
        DateTime questTomorrowDateTime;

        /// <summary>
        /// Daily quest ids, one per difficulty after a fresh draw; entries read back from JSON are
        /// objects, so callers convert them with ToString.
        /// </summary>
        ArrayList dailyQuestList = new ArrayList();
        /// <summary>
        /// Maps each difficulty to all daily quest ids of that difficulty; it is filled once, on
        /// the first MakeDailyQuestModel.
        /// </summary>
        Dictionary<int, List<string>> allDailyQeustDifficult = new Dictionary<int, List<string>>();
        /// <summary>
        /// Sorted by id string, so every enumeration below, including the index
        /// GetStandbyPayFirstIndex returns, follows id order.
        /// </summary>
        SortedDictionary<string, QuestContainer> questStorage = new SortedDictionary<string, QuestContainer>();
        public SortedDictionary<string, QuestContainer> QuestDictionary { get { return questStorage; } }

        /// <summary>
        /// Builds a new one-entry dictionary on each read, holding the active daily quest, or null
        /// when no unfinished daily quest exists; passing false leaves activation flags untouched.
        /// </summary>
        public Dictionary<string, QuestContainer> ActivatedQuestDictionary
        {
            get
            {
                var questIndex = GetActiveQuestId(false);
                if (questIndex == null)
                {
                    return null;
                }
                var activatedquest = new Dictionary<string, QuestContainer>();
                activatedquest.Add(questIndex, questStorage[questIndex]);

                return activatedquest;
            }
        }

        List<string> questList = new List<string>();
        public List<string> QuestList { get { return questList; } }

        int daily_quest_progress = 0;
        public int DailyQuestProgress { get { return daily_quest_progress; } }

        double questRefreshTimer = 9999;
        double _lastUpdatedTime = 0;

        public event System.Action QuestProgressBarChanged;

        public event System.Action QuestRefreshTimeChanged;
        /// <summary>
        /// Set by OnQuestRefreshChanged to the timer value current when listeners were last called.
        /// </summary>
        double QuestTimeWhenCallbacked = -1;

        /// <summary>
        /// Ids queued for the delayed save in StoreQuestProgressToServer; MakeSendServerList adds
        /// each id at most once.
        /// </summary>
        List<string> call_server = new List<string>();

        public override void Init()
        {
            // Register event
            var apiMgr = ApiManager.Instance;
            var cache = apiMgr.Cache;
            // One handler covers all three keys; RefreshDailyQuest decides what to do from which
            // keys are present in the changed table.
            cache.Register(this.OnApiDailyQuestChanged, "QuestIndexRefresh", "QuestAllRefresh", "IsReward");

            // Subscribes before the model is built.
            MakeQuestModel();
        }

        public void OnDestroy()
        {
            // Unregisters only when both the manager and its cache still exist.
            var apiMgr = ApiManager.Instance;
            if (apiMgr != null && apiMgr.Cache != null)
            {
                apiMgr.Cache.Unregister(this.OnApiDailyQuestChanged);
            }
        }

        private void OnApiDailyQuestChanged(System.Collections.Hashtable previous, System.Collections.Hashtable changed)
        {
            RefreshDailyQuest(changed.ContainsKey("QuestIndexRefresh"), changed.ContainsKey("QuestAllRefresh"), changed);
        }

        /// <summary>
        /// The reward, single-swap and full-refresh steps are checked independently, so one change
        /// can trigger several of them, in this order.
        /// </summary>
        private void RefreshDailyQuest(bool isQuestIndexRefresh, bool isQuestAllRefresh, System.Collections.Hashtable changed)
        {
            if (changed.Contains("IsReward"))
            {
                // Needs "QuestId" in the same change table and that id in questStorage. The saved
                // string takes its value and completed flag from the container before the flags
                // below are set, with rewarded written as true.
                SaveGetReward(changed["QuestId"].ToString());
                var container = questStorage[changed["QuestId"].ToString()];
                container.ProgressCompleted = true;
                container.QuestSucceed = true;
                container.IsPaidReward = true;
            }
            if (isQuestIndexRefresh)
            {
                // The value under "QuestIndexRefresh" is the id of the daily quest to replace.
                ChangeDailyQuest(changed["QuestIndexRefresh"].ToString());
            }

            if (isQuestAllRefresh)
            {
                // A full refresh waits for the result screen and rebuilds the daily model only
                // after the player dismisses the alert.
                StartCoroutine(StartCoroutineShopAlertPopup());
            }
        }

        /// <summary>
        /// Polls once per frame until the GUI focuses the result screen, then shows the alert; the
        /// loop ends only when the popup callback has rebuilt the daily model.
        /// </summary>
        IEnumerator StartCoroutineShopAlertPopup()
        {
            bool isLoop = true;
            bool isShowPopup = false;
            while (isLoop)
            {
                if (GUIController.Instance != null)
                {
                    if (GUIController.Instance.IsFocusing == GUIController.FocusTo.Result)
                    {
                        // Stops the popup from reopening on later frames while the first one is
                        // still open.
                        if (isShowPopup == false)
                        {
                            isShowPopup = true;
                            PopupUtil.ShowAlertPopupTextKey("Quest.QuestTimeStampFailed", () =>
                            {
                                MakeDailyQuestModel();
                                isLoop = false;
                            });
                        }
                    }
                }
                // A plain non-null value makes Unity resume the coroutine on the next frame.
                yield return 1;
            }
        }

        /// <summary>
        /// value.ToString means bools arrive as "True"/"False", which BoolCheck turns into 1/0.
        /// </summary>
        public void StoreQuestObject(QuestObjectiveType type, object value)
        {
            Dictionary<QuestObjectiveType, string> questObject;
            questObject = new Dictionary<QuestObjectiveType, string> { { type, value.ToString() } };
            StoreQuestObject(questObject);
        }

        /// <summary>
        /// Matching ids are gathered in a first pass and updated in a second, so StoreProgress
        /// never runs while questStorage is being enumerated.
        /// </summary>
        public void StoreQuestObject(Dictionary<QuestObjectiveType, string> questObject)
        {
            var keyList = new List<string>();

            foreach (var data in questStorage)
            {
                
                // Only activated quests with an unpaid reward that track at least one of the
                // reported objective types are updated.
                if (data.Value.QuestActivated && !data.Value.IsPaidReward)
                {
                    var intersectObjects = questObject.Keys.Intersect(data.Value.QuestProgress.Keys);
                    if ((intersectObjects != null) && (intersectObjects.Count() != 0))
                    {
                        keyList.Add(data.Key);
                    }
				}
            }

            foreach (var itemKey in keyList)
            {
                StoreProgress(itemKey, questStorage[itemKey], questObject);
            }

			// After every report, quests tracking the count of cleared unique quests get the new
			// count.
			AllClearAchievementChecker ();
        }

		/// <summary>
		/// Reports the number of succeeded Unique quests as the unique_number objective; with 3
		/// succeeded, "3" is stored. Unlike StoreQuestObject, quests whose reward is already paid
		/// are not skipped here.
		/// </summary>
		private void AllClearAchievementChecker()
		{
			var succeedCount = GetSucceedCount (QuestType.Unique);

			var questObject = new Dictionary<QuestObjectiveType, string> {
				{ QuestObjectiveType.unique_number, succeedCount.ToString() }
			};

			foreach (var data in questStorage)
			{
				if (data.Value.QuestActivated)
				{
					var intersectObjects = questObject.Keys.Intersect(data.Value.QuestProgress.Keys);
					if ((intersectObjects != null) && (intersectObjects.Count() != 0))
					{
						StoreProgress(data.Key, questStorage[data.Key], questObject);
					}
				}
			}
		}

        /// <summary>
        /// Same check for one quest; targetQuestKey must exist in questStorage, or the indexer
        /// throws KeyNotFoundException.
        /// </summary>
        public void StoreQuestObject(Dictionary<QuestObjectiveType, string> questObject, string targetQuestKey)
        {
            if (questStorage[targetQuestKey].QuestActivated)
            {
                var intersectObjects = questObject.Keys.Intersect(questStorage[targetQuestKey].QuestProgress.Keys);
                if ((intersectObjects != null) && (intersectObjects.Count() != 0))
				{
					StoreProgress(targetQuestKey, questStorage[targetQuestKey], questObject);
                }
            }
        }

        /// <summary>
        /// Queues the quest when its progress check passes and it has not succeeded yet. Otherwise
        /// it is queued only if it tracks a reported type, has not succeeded, and has at least one
        /// objective with DontResetAfterGameOver.
        /// </summary>
        void MakeSendServerList(string itemKey, QuestContainer targetQuest, Dictionary<QuestObjectiveType, string> questObject)
        {
            if(targetQuest.CheckProgress(targetQuest.QuestProgress))
            {
                if (!call_server.Contains(itemKey) && !targetQuest.QuestSucceed)
                {
                    call_server.Add(itemKey);
                }
            }else
            {
                var intersectObjects = questObject.Keys.Intersect(questStorage[itemKey].QuestProgress.Keys);
                if ((intersectObjects != null) && (intersectObjects.Count() != 0))
                {
                    if (!questStorage[itemKey].QuestSucceed)
                    {
                        bool isNeedOver = false;
                        foreach (var objective in questStorage[itemKey].Objective.Values)
                        {
                            if (objective.DontResetAfterGameOver)
                            {
                                isNeedOver = true;
                                break;
                            }
                        }

                        if (isNeedOver && !call_server.Contains(itemKey))
                        {
                            call_server.Add(itemKey);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// For each reported type the quest tracks, and only while its progress is not completed,
        /// accumulating objectives add the number and the others overwrite it. A value of 2 gives 7
        /// on an accumulating objective at 5, and 2 on a plain one.
        /// </summary>
        void StoreProgress(string itemKey, QuestContainer targetQuest, Dictionary<QuestObjectiveType, string> questObject)
        {
            foreach (var obj in questObject)
            {
                int boolToNumber = BoolCheck(obj.Value);

                if (targetQuest.QuestProgress.ContainsKey(obj.Key) && !questStorage[itemKey].ProgressCompleted)
                {
                    if(targetQuest.Objective[obj.Key].DontResetAfterGameOver)
                    {
                        targetQuest.QuestProgress[obj.Key].Value = targetQuest.QuestProgress[obj.Key].Value + boolToNumber;
					}else
                    {
                        targetQuest.QuestProgress[obj.Key].Value = boolToNumber;
                    }
				}
            }

            // Runs once per call for the quest, even when no entry matched.
            CheckAndSaveProgressData(targetQuest);
        }

        /// <summary>
        /// "true"/"false" in any letter case give 1/0, otherwise the text is parsed as an int;
        /// anything else, such as null or "1.5", gives 0.
        /// </summary>
        int BoolCheck(string value)
        {
            bool isOutResult = false;
            int result = 0;
            if (bool.TryParse(value, out isOutResult))
            {
                result = isOutResult ? 1 : 0;
                return result;
            }
            
            if(int.TryParse(value, out result))
            {
                return result;
            }

            return 0;
        }

        public void Update()
        {
            // The day rollover is only checked while no in-game scene is loaded.
            if (SceneLoadManager.Instance.IsInGameLoaded)
            {
                return;
            }
            UpdateQuestList();
        }

        void UpdateQuestList()
        {
            // The span from TimeUtil.TimeNowByDate for the stored tomorrow ticks is treated as
            // stale when it is negative or longer than one day.
            var currentTomorrowTimeSpan = TimeUtil.TimeNowByDate(questTomorrowDateTime.Ticks);

            if(!onChangeQuest)
            {
                if (currentTomorrowTimeSpan.TotalDays > 1 || currentTomorrowTimeSpan.TotalSeconds < 0)
                {
                    // The popup appears only while the quest screen has focus; onChangeQuest
                    // blocks repeats until its callback clears the flag and rebuilds the daily
                    // model.
                    if (GUIController.Instance.IsFocusing == GUIController.FocusTo.Quest)
                    {
                        onChangeQuest = true;
                        PopupUtil.ShowAlertPopupTextKey("Quest.QuestTimeStampFailed", () =>
                        {
                            onChangeQuest = false;
                            MakeDailyQuestModel();
                        });
                    }
                }
            }
        }

        bool onChangeQuest = false;

        /// <summary>
        /// Calls listeners first and then records the timer value at the moment of the call.
        /// </summary>
        protected virtual void OnQuestRefreshChanged()
        {
            if (QuestRefreshTimeChanged != null)
            {
                QuestRefreshTimeChanged();
            }

            QuestTimeWhenCallbacked = questRefreshTimer;
        }

        /// <summary>
        /// Refreshes the secure values held by each objective, each additional objective (when that
        /// table exists) and each progress entry of every stored quest.
        /// </summary>
        void UpdateSecureInt()
        {
            foreach (var data in questStorage)
            {
                foreach (var objective in data.Value.Objective)
                {
                    objective.Value.UpdateTargetValue();
                }

                if (data.Value.Additional != null)
                {
                    foreach (var objective in data.Value.Additional)
                    {
                        objective.Value.UpdateTargetValue();
                    }
                }

                foreach (var progress in data.Value.QuestProgress)
                {
                    progress.Value.Update();
                }
            }
        }

        IEnumerator StoreQuestProgressToServer()
        {
            // Yielding a float also resumes on the next frame.
            yield return 1f;

            if (call_server.Count > 0)
            {
                Hashtable quest_progress = new Hashtable();

                Hashtable req = new Hashtable();
                req.Add("quest_progress", quest_progress);

                // Each queued quest goes through CheckAndSaveProgressData again, which saves it to
                // FxRPlayerPrefs.
                foreach (var key in call_server)
                {
                    CheckAndSaveProgressData(questStorage[key]);
                }
            }

            // The queue is emptied whether or not anything was queued.
            call_server.Clear();
        }

        /// <summary>
        /// Gives space-separated type/value pairs with a trailing space; a single entry of type T
        /// at 3 gives "T 3 ".
        /// </summary>
        string ProgressToString(Dictionary<QuestObjectiveType, SecureInt> questProgress)
        {
            string saveStr = string.Empty;

            foreach (var item in questProgress)
            {
                saveStr += item.Key.ToString() + " " + item.Value.Value + " ";
            }

            return saveStr;
        }

        #region QuestModel
        /// <summary>
        /// Clears questStorage entirely and rebuilds it, so any daily containers are dropped too
        /// and are re-added by MakeDailyQuestModel at the end.
        /// </summary>
        public void MakeQuestModel()
        {
            Hashtable achievementHash = ModelManager.Instance.LocalDataStorage.GetAchievementInfo("achievements");
            questStorage.Clear();

            foreach (DictionaryEntry achievementInfo in achievementHash)
            {
                string quest_id = achievementInfo.Key.ToString();

                // Seeds a template progress string for achievements seen for the first time, so
                // GetProgressData never returns null for them.
                if (!FxRPlayerPrefs.HasKey(quest_id))
                {
                    FxRPlayerPrefs.SetString(quest_id, QUEST_PROGRESS_TEMPLATE_DATA);
                }
                questStorage.Add(quest_id, new QuestContainer(quest_id, achievementInfo.Value as Hashtable, GetProgressData(quest_id)));
            }

            MakeDailyQuestModel();
        }

        /// <summary>
        /// Takes one of three paths. On a new day it draws a fresh list. On the same day it loads
        /// the saved list, and it redraws when that list is unreadable or when a listed quest has
        /// no saved progress. It then adds a container for each daily id.
        /// </summary>
        private void MakeDailyQuestModel()
        {
            Hashtable questHash = ModelManager.Instance.LocalDataStorage.GetQuestInfo("quests");

            // The difficulty index is built only once; later rebuilds reuse it.
            if (allDailyQeustDifficult.Count == 0)
            {
                foreach (DictionaryEntry questInfo in questHash)
                {
                    Hashtable questInfoHash = questInfo.Value as Hashtable;
                    int difficulty = Convert.ToInt32(questInfoHash["difficulty"]);

                    if (!allDailyQeustDifficult.ContainsKey(difficulty))
                    {
                        allDailyQeustDifficult.Add(difficulty, new List<string>() { questInfo.Key.ToString() });
                    }
                    else
                    {
                        allDailyQeustDifficult[difficulty].Add(questInfo.Key.ToString());
                    }
                }
            }

            if (IsDailyUpdateChecker())
            {
                SaveDateTime();
                MakeDailyQuestList();

                // Removes the previous list's progress keys and containers before the new list is
                // written.
                if (FxRPlayerPrefs.HasKey(QUEST_LIST_KEY))
                {
                    DeleteDailyQuestList();
                }

                // Also resets each new daily id's progress to the template, so a fresh draw always
                // starts at zero.
                SaveDailyQuestList();
            }
            else
            {
                // Only reached when the date key exists and equals today, so the parse has a value
                // to read.
                LoadDateTime();

                if (!LoadDailyQuestList())
                {
                    SaveDateTime();
                    MakeDailyQuestList();

                    if (FxRPlayerPrefs.HasKey(QUEST_LIST_KEY))
                    {
                        DeleteDailyQuestList();
                    }

                    SaveDailyQuestList();
                }

                // A listed quest with no saved progress means the saved state is incomplete; the
                // whole list is redrawn once and the loop stops.
                foreach (string dailyQuest in dailyQuestList)
                {
                    string questValue = GetProgressData(dailyQuest);

                    if (questValue == null)
                    {
                        SaveDateTime();
                        MakeDailyQuestList();

                        if (FxRPlayerPrefs.HasKey(QUEST_LIST_KEY))
                        {
                            DeleteDailyQuestList();
                        }

                        SaveDailyQuestList();
                        break;
                    }
                }
            }

            foreach (var dailyQuestInfo in dailyQuestList)
            {
                // questStorage.Add throws on an id that is already present; LoadDailyQuestList and
                // DeleteDailyQuestList remove those ids beforehand.
                questStorage.Add(dailyQuestInfo.ToString(), new QuestContainer(dailyQuestInfo.ToString(), questHash[dailyQuestInfo] as Hashtable, GetProgressData(dailyQuestInfo.ToString())));
                questStorage[dailyQuestInfo.ToString()].timeStampDuedate = TimeUtil.UnixTimeNow(questTomorrowDateTime);
            }

            // Recomputes which daily quest is active now that the dailies are in place.
            SetActivatedQuest();

            if (QuestListChanged != null)
            {
                QuestListChanged(true, false);
            }
        }

        /// <summary>
        /// Picks one id per difficulty; Random.Range with int bounds excludes the upper bound, so
        /// every index from 0 to Count-1 can be chosen.
        /// </summary>
        void MakeDailyQuestList()
        {
            dailyQuestList.Clear();
            foreach (var dailyQuest in allDailyQeustDifficult)
            {
                dailyQuestList.Add(dailyQuest.Value[UnityEngine.Random.Range(0, dailyQuest.Value.Count)]);
            }
        }

        /// <summary>
        /// index is the id of the daily quest being replaced and must be in questStorage. The
        /// replacement has the same difficulty and due date, and only the list key is rewritten, so
        /// the other dailies keep their progress.
        /// </summary>
        void ChangeDailyQuest(string index)
        {
            dailyQuestList.Remove(index);

            // Deleting the key first means that if the same id is drawn again, it is reseeded with
            // the template below and restarts from zero.
            if (FxRPlayerPrefs.HasKey(index))
            {
                FxRPlayerPrefs.DeleteKey(index);
            }

            // Draws again until the id differs from the one replaced; with only one quest at that
            // difficulty the same id is kept.
            var data = allDailyQeustDifficult[questStorage[index].Difficulty];
            string newQuestID = index;
            while(index == newQuestID && data.Count > 1)
            {
                newQuestID = data[UnityEngine.Random.Range(0, data.Count)];
            }

            // Removal happens after the difficulty has been read from the old container.
            questStorage.Remove(index);
            Hashtable questHash = ModelManager.Instance.LocalDataStorage.GetQuestInfo("quests");
            dailyQuestList.Add(newQuestID);

            if (!FxRPlayerPrefs.HasKey(newQuestID))
            {
                FxRPlayerPrefs.SetString(newQuestID, QUEST_PROGRESS_TEMPLATE_DATA, false, false);
            }
            else
            {
            }

            // When only one quest has that difficulty, this re-adds the id that was just removed.
            questStorage.Add(newQuestID, new QuestContainer(newQuestID, questHash[newQuestID] as Hashtable, GetProgressData(newQuestID)));
            questStorage[newQuestID].timeStampDuedate = TimeUtil.UnixTimeNow(questTomorrowDateTime);

            // Recomputes which daily quest is active after the swap.
            SetActivatedQuest();
            SaveDailyQuestListKey();

            if (QuestListChanged != null)
            {
                QuestListChanged(false, false);
            }
        }

        /// <summary>
        /// Returns false when the saved string does not decode to a JSON object. Otherwise it
        /// refills the list and drops containers with the same ids, so MakeDailyQuestModel can add
        /// them again without a duplicate-key error.
        /// </summary>
        bool LoadDailyQuestList()
        {
            dailyQuestList.Clear();
            var questList = MiniJSON.jsonDecode(FxRPlayerPrefs.GetString(QUEST_LIST_KEY)) as Hashtable;
            if (questList == null)
            {
                return false;
            }

            var questInfo = questList["QuestList"] as ArrayList;

            foreach (var quest in questInfo)
            {
                dailyQuestList.Add(quest);

                if (questStorage.ContainsKey(quest.ToString()))
                {
                    questStorage.Remove(quest.ToString());
                }
            }

            return true;
        }

        /// <summary>
        /// When the saved list cannot be read, clears the progress key and container of every quest
        /// in the quest table; otherwise it clears only the listed ids. The list key is deleted in
        /// both cases.
        /// </summary>
        void DeleteDailyQuestList()
        {
            var deleteQuestList = MiniJSON.jsonDecode(FxRPlayerPrefs.GetString(QUEST_LIST_KEY)) as Hashtable;

            if (deleteQuestList == null)
            {
                var questHash = ModelManager.Instance.LocalDataStorage.GetQuestInfo("quests");
                foreach (var questInfo in questHash.Keys)
                {
                    var key = questInfo.ToString();
                    if (FxRPlayerPrefs.HasKey(key))
                    {
                        FxRPlayerPrefs.DeleteKey(key);
                    }

                    if (questStorage.ContainsKey(key))
                    {
                        questStorage.Remove(key);
                    }
                }
            }
            else
            {
                var questInfoList = deleteQuestList["QuestList"] as ArrayList;
                foreach (var quest in questInfoList)
                {
                    var key = quest.ToString();
                    if (FxRPlayerPrefs.HasKey(key))
                    {
                        FxRPlayerPrefs.DeleteKey(key);
                    }

                    if (questStorage.ContainsKey(key))
                    {
                        questStorage.Remove(key);
                    }
                }
            }

            FxRPlayerPrefs.DeleteKey(QUEST_LIST_KEY);
        }

        /// <summary>
        /// Writes only the list key and leaves each quest's progress string as it is.
        /// </summary>
        private void SaveDailyQuestListKey()
        {
            var listJson = new Hashtable
            {
                {"QuestList", dailyQuestList},
            };

            FxRPlayerPrefs.SetString(QUEST_LIST_KEY, MiniJSON.jsonEncode(listJson), false, false);
        }

        /// <summary>
        /// Writes the list and then overwrites every listed id's progress with the template.
        /// </summary>
        void SaveDailyQuestList()
        {
            var listJson = new Hashtable
            {
                {"QuestList", dailyQuestList},
            };

            FxRPlayerPrefs.SetString(QUEST_LIST_KEY, MiniJSON.jsonEncode(listJson), false, false);

            foreach (var dailyQuestInfo in dailyQuestList)
            {
                FxRPlayerPrefs.SetString(dailyQuestInfo.ToString(), QUEST_PROGRESS_TEMPLATE_DATA, false, false);
            }
        }

        /// <summary>
        /// Returns true when no day has been saved or the saved day's ticks differ from today's
        /// local midnight, so moving the clock back a day also counts as a new day.
        /// </summary>
        public bool IsDailyUpdateChecker()
        {
            if (!FxRPlayerPrefs.HasKey(QUEST_DATE_TIME_KEY))
            {
                return true;
            }

            long dailyQuestTimeKey = Convert.ToInt64(FxRPlayerPrefs.GetString(QUEST_DATE_TIME_KEY));
            long todayTime = MakeTodayDateTime();

            if (dailyQuestTimeKey != todayTime)
            {
                
                return true;
            }

            return false;
        }

        /// <summary>
        /// Today's local date at 00:00, in ticks.
        /// </summary>
        private long MakeTodayDateTime()
        {
            return (new DateTime(System.DateTime.Now.Year, System.DateTime.Now.Month, System.DateTime.Now.Day)).Ticks;
        }

        /// <summary>
        /// Adds one calendar day to the given ticks.
        /// </summary>
        private long MakeTomorrowDateTime(long ticks)
        {
            return (new DateTime(ticks).AddDays(1).Ticks);
        }

        /// <summary>
        /// Called before every fresh draw: it sets the due time to the next midnight and saves
        /// today's ticks.
        /// </summary>
        private void SaveDateTime()
        {
            questTomorrowDateTime = new DateTime(MakeTomorrowDateTime(MakeTodayDateTime()));
            FxRPlayerPrefs.SetString(QUEST_DATE_TIME_KEY, MakeTodayDateTime().ToString(), false, false);
        }

        /// <summary>
        /// Rebuilds the due time from the saved day rather than the current one.
        /// </summary>
        private void LoadDateTime()
        {
            var ticks = Convert.ToInt64(FxRPlayerPrefs.GetString(QUEST_DATE_TIME_KEY));
            questTomorrowDateTime = new DateTime(MakeTomorrowDateTime(ticks));
        }
        #endregion

        /// <summary>
        /// Clears the activation flag on every daily quest and then activates at most one, the
        /// choice made by GetActiveQuestId.
        /// </summary>
        void SetActivatedQuest()
        {
            var questKey = GetActiveQuestId(true);
            if (questKey != null)
            {
                questStorage[questKey].QuestActivated = true;
            }
        }

        /// <summary>
        /// Among unfinished daily quests, returns the id with the lowest difficulty. If unfinished
        /// difficulties are 2 and 3, the difficulty-2 id wins. A second quest with an equal
        /// difficulty makes Add throw; the exception is only logged, and the earlier id in id order
        /// is kept.
        /// </summary>
        string GetActiveQuestId(bool isQuestActivateInitialize)
        {
            SortedDictionary<int, string> questIdByDifficulty = new SortedDictionary<int, string>();
            foreach (var questData in questStorage)
            {
                if (questData.Value.Type == QuestType.Quest)
                {
                    // With true, every daily quest, completed or not, is deactivated here before
                    // SetActivatedQuest sets the chosen one.
                    if (isQuestActivateInitialize)
                    {
                        questData.Value.QuestActivated = false;
                    }
                    if (!questData.Value.ProgressCompleted)
                    {
                        try
                        {
                            questIdByDifficulty.Add(questData.Value.Difficulty, questData.Value.Quest_id);
                        }
                        catch (Exception e)
                        {
                            Debug.Log(e);
                        }
                    }
                }
            }
            if (questIdByDifficulty.Count == 0)
            {
                return null;
            }

            return questIdByDifficulty.First().Value;
        }

        //^ 현재 퀘스트의 상태가 성공한 퀘스트의 갯수
        public int GetSucceedCount(QuestType type)
        {
            int succeedCount = 0;

            foreach (var questData in questStorage)
            {
                if (questData.Value.Type == type)
                {
                    if (questData.Value.QuestSucceed)
                    {
                        succeedCount++;
                    }
                }
            }

            return succeedCount;
        }

        /// <summary>
        /// Counts quests that succeeded but have an unpaid reward; QuestType.All counts them across
        /// every type.
        /// </summary>
        public int GetStandbyPay(QuestType type)
        {
            int StandbyPay = 0;

            if (type == QuestType.All)
            {
                foreach (var questData in questStorage)
                {
                    if (questData.Value.QuestSucceed)
                    {
                        if (!questData.Value.IsPaidReward)
                        {
                            StandbyPay++;
                        }
                    }
                }
            }
            else
            {
                foreach (var questData in questStorage)
                {
                    if (questData.Value.Type == type)
                    {
                        if (questData.Value.QuestSucceed)
                        {
                            if (!questData.Value.IsPaidReward)
                            {
                                StandbyPay++;
                            }
                        }
                    }
                }
            }

            return StandbyPay;
        }

        // 보상을 받을 수 있는 퀘스트를 찾을 시 현재 탭의 인덱스를 리턴해 주며, 보상을 받을 수 있는 퀘스트가 없을 시 탭은 변경 하지 않음( 리턴 값은 0)
        public int GetStandbyPayFirstIndex(QuestType type)
        {
            // Counts quests of the type that come before the first succeeded, unpaid one in id
            // order; a match in third place returns 2, and a match in first place also returns 0.
            int StandbyPayIndex = 0;
            bool isFind = false;

            foreach (var questData in questStorage)
            {
                if (questData.Value.Type == type)
                {
                    if (questData.Value.QuestSucceed)
                    {
                        if (!questData.Value.IsPaidReward)
                        {
                            isFind = true;
                            break;
                        }
                    }

                    StandbyPayIndex++;
                }
            }

            return isFind ? StandbyPayIndex : 0;
        }

        /// <summary>
        /// Returns the first succeeded, unpaid quest of the type in id order, or null.
        /// </summary>
        public string GetStandbyPayFirstId(QuestType type)
        {
            foreach (var questData in questStorage)
            {
                if (questData.Value.Type == type)
                {
                    if (questData.Value.QuestSucceed)
                    {
                        if (!questData.Value.IsPaidReward)
                        {
                            return questData.Key;
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Counts quests of the type whose reward has been paid.
        /// </summary>
        public int GetRewardCount(QuestType type)
        {
            int rewardCount = 0;

            foreach (var questData in questStorage)
            {
                if (questData.Value.Type == type)
                {
                    if (questData.Value.IsPaidReward)
                    {
                        rewardCount++;
                    }
                }
            }

            return rewardCount;
        }

        /// <summary>
        /// Counts the stored quests of the given type.
        /// </summary>
        public int GetListCount(QuestType type)
        {
            int listCount = 0;

            foreach (var questData in questStorage)
            {
                if (questData.Value.Type == type)
                {
                    listCount++;
                }
            }

            return listCount;
        }

        public bool IsAllCompleted(QuestType type)
        {
            // Returns false as soon as any stored quest of the given type is unfinished.
            bool isAllCompleted = true;

            foreach (var questData in questStorage)
            {
                if (questData.Value.Type == type && !questData.Value.ProgressCompleted)
                {
                    isAllCompleted = false;
                    break;
                }
            }

            // Returns true when no quest of the type is stored.
            return isAllCompleted;
        }

        /// <summary>
        /// Reads the saved list as a set of tables and, for entries with "QuestSpecIdx", removes
        /// the matching container and its progress key. It then clears questList and leaves the
        /// list key as an empty string.
        /// </summary>
        void RemoveQuestListData()
        {
            var deleteQuestList = MiniJSON.jsonDecode(FxRPlayerPrefs.GetString(QUEST_LIST_KEY)) as Hashtable;

            if (deleteQuestList != null)
            {
                questList.Clear();
                ArrayList savedQuestList = deleteQuestList["QuestList"] as ArrayList;

                foreach (Hashtable obj in savedQuestList)
                {
                    if (obj.Contains("QuestSpecIdx"))
                    {
                        string questSpecIdx = obj["QuestSpecIdx"] as string;

                        if (questStorage.ContainsKey(questSpecIdx))
                        {
                            questStorage.Remove(questSpecIdx);
                            FxRPlayerPrefs.DeleteKey(questSpecIdx);
                        }
                    }
                }
            }

            FxRPlayerPrefs.SetString(QUEST_LIST_KEY, string.Empty, false, false);
        }

        /// <summary>
        /// When ReCheckProgress fails and the first objective does not accumulate, the first
        /// progress value is reset to 0 and nothing is saved. Otherwise completion raises the quest
        /// or achievement alarm, shows the bottom-bar notice, and for daily quests moves activation
        /// on, before saving.
        /// </summary>
        void CheckAndSaveProgressData(QuestContainer questContainer)
        {
            if(!questContainer.ReCheckProgress() && !questContainer.QuestObjectFirstValue.DontResetAfterGameOver)
            {
                questContainer.ProgressFirstValue = 0;
                return;
            }

            if (questContainer.ProgressCompleted)
            {
                if(questContainer.Type == QuestType.Quest)
                {
                    ModelManager.Instance.AlramStorage.setQuestAlram();
                }else
                {
                    ModelManager.Instance.AlramStorage.setAchievementAlram();
                }
                
                // GameObject.Find looks the bar up by name each time; the notice is shown only
                // while it is active.
                GameObject bottomBar = GameObject.Find("BottomBar");
                if(bottomBar != null && bottomBar.activeSelf)
                {
                    BottomBarController bottomBarController = bottomBar.GetComponent<BottomBarController>();
                    bottomBarController.ShowQuestNotification();
                }
                
                if(questContainer.Type == QuestType.Quest)
                {
                    // Completing a daily quest passes activation to the lowest-difficulty quest
                    // still unfinished.
                    SetActivatedQuest();
                }
            }

            SaveQuestProgressData(questContainer);
        }

        /// <summary>
        /// Uses the container's own paid flag as the reward value.
        /// </summary>
        void SaveQuestProgressData(QuestContainer questContainer)
        {
            SaveQuestProgressData(questContainer, questContainer.IsPaidReward);
        }

        /// <summary>
        /// A daily quest with value 3, completed and unpaid, is written as "3;True;False". Daily
        /// quests and other types differ only in the two extra arguments passed to SetString.
        /// </summary>
        void SaveQuestProgressData(QuestContainer questContainer, bool isReward)
        {
            var saveString = new StringBuilder();
            // The reward flag is written from the argument.
            saveString.AppendFormat("{0};{1};{2}", questContainer.ProgressFirstValue, questContainer.ProgressCompleted, isReward.ToString());

            if (questContainer.Type == QuestType.Quest)
            {
                FxRPlayerPrefs.SetString(questContainer.Quest_id, saveString.ToString(), false, false);
                if (CPIManager.Instance.GetTalkingDataInitState())
                {
                    // Completion is reported with the quest description only when CPIManager says
                    // its tracking is initialized.
                    if (questContainer.ProgressCompleted)
                        TDGAMission.OnCompleted(questContainer.Description);
                }
            }
            else
            {
                FxRPlayerPrefs.SetString(questContainer.Quest_id, saveString.ToString());
                if (CPIManager.Instance.GetTalkingDataInitState())
                {
                    if(questContainer.ProgressCompleted)
                        TDGAMission.OnCompleted(questContainer.Description);
                }
            }
        }

        /// <summary>
        /// Writes the reward as paid, keeping the container's current value and completed flag.
        /// </summary>
        void SaveGetReward(string id)
        {
            SaveQuestProgressData(questStorage[id], true);
        }

        /// <summary>
        /// Returns null when no progress key exists; MakeDailyQuestModel treats that as incomplete
        /// state.
        /// </summary>
        string GetProgressData(string questId)
        {
            if (FxRPlayerPrefs.HasKey(questId))
            {
                return FxRPlayerPrefs.GetString(questId);
            }
            return null;
        }
    }
}
