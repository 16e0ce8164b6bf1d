/*
 * Holds one quest's definition and its saved state. The constructor reads a definition Hashtable
 * and a semicolon-separated save string, then derives the success and completion flags. The
 * definition gives type, difficulty, description, reward, objective, additional conditions and
 * product id. Progress is kept per objective type. CheckProgress and ReCheckProgress compare it
 * with the objective targets through CheckSucceed and record each result in progress_check. They
 * report completion only when every tracked objective is met. GetStageRange and
 * IsContainStageDependObject read the additional stage condition to limit which stages count.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Collections;
using System.Linq;

namespace Telreto.FxR
{
    public class QuestContainer
    {
        public double timeStampDuedate;

        //== 부가 정보
        QuestObjectiveType firstObjectiveType = QuestObjectiveType.Unknown;

        //== 기본 정보 ==
        string quest_id;                // id
        string originalDescription;     // _Quest.json 에서 불러오는 값
        QuestType type;                 // 퀘스트 유형 (1 : 오늘의, 2 : 신규, 3 : 계약, 4 : 패키지, 5 : 돌발)
        int difficulty;                 // 난이도
        string productId;

        //== 보상 정보 ==
        Dictionary<RewardData, string> rewards = new Dictionary<RewardData, string>();

        //== 퀘스트 완료 조건 ==       
        Dictionary<QuestObjectiveType, QuestObjective> objective = new Dictionary<QuestObjectiveType, QuestObjective>();
        /// <summary>
        /// Extra conditions, such as the stage limit read by GetStageRange. They are never added to
        /// progress_check, so they do not count toward completion.
        /// </summary>
        Dictionary<QuestObjectiveType, QuestObjective> additional = new Dictionary<QuestObjectiveType, QuestObjective>();

        //== 진행도 ==
        Dictionary<QuestObjectiveType, SecureInt64> progress = new Dictionary<QuestObjectiveType, SecureInt64>();
        /// <summary>
        /// Gets one false entry per objective key in the constructor. CheckProgress and
        /// ReCheckProgress only update keys that already exist and never add new ones.
        /// </summary>
        Dictionary<QuestObjectiveType, bool> progress_check = new Dictionary<QuestObjectiveType, bool>();

        //== 진행 완료 시간 ==
        int quest_seriality;            // 퀘스트 생성 순번

        bool progress_completed;        // 완료여부에 대한 체킹 변수
        bool succeed;                   // 퀘스트 완료 여부
        bool isPaidReward;              // 보상 수령 완료
        bool activated;                 // 퀘스트 활성여부

        /// <summary>
        /// When data is null, every field keeps its default and saveData is not parsed. Otherwise
        /// saveData needs at least three ';'-separated parts: progress as a 64-bit integer, a
        /// succeed flag and a paid flag, e.g. "15;False;False". Fewer parts or unparsable text
        /// throws.
        /// </summary>
        public QuestContainer(string id, Hashtable data, string saveData)
        {
            if (data != null)
            {
                quest_id = id;
                
                // The objective type is given once at the top level. It keys both the main
                // objective and the loaded progress value.
                if (data.ContainsKey("objectiveType")) firstObjectiveType = (QuestObjectiveType)Convert.ToInt32(data["objectiveType"]);
                if (data.ContainsKey("type"))
                {
                    type = (QuestType)int.Parse(data["type"].ToString());
                    // Unique quests start activated. Other quests stay inactive until
                    // QuestActivated is set, and Description hides their text until then.
                    if (type == QuestType.Unique) activated = true;
                }
                // Unboxed as double, so the number must arrive as a boxed double; any other boxed
                // type throws InvalidCastException.
                if (data.ContainsKey("difficulty")) difficulty = (int)(double)data["difficulty"];
                if (data.ContainsKey("description")) originalDescription = data["description"] as string;
                if (data.ContainsKey("reward")) rewards = GetQuestRewards(data["reward"] as Hashtable);
                // The two-argument overload keys the single objective by firstObjectiveType
                // instead of reading a param field.
                if (data.ContainsKey("objective")) objective = GetQuestObjects(data["objective"] as Hashtable, firstObjectiveType);
                // The one-argument overload takes the key from the param field. It returns null
                // when param is missing, which leaves Additional null.
                if (data.ContainsKey("additional")) additional = GetQuestObjects(data["additional"] as Hashtable);
                if (data.ContainsKey("productId")) productId = data["productId"] as string;

                // Every objective key starts unmet, so completion stays false until progress is
                // checked against it.
                if (objective != null)
                {
                    foreach (KeyValuePair<QuestObjectiveType, QuestObjective> pair in objective)
                    {
                        progress_check.Add(pair.Key, false);
                    }
                }

                string[] dataArr = saveData.Split(';');
                // Progress always holds exactly one entry, under firstObjectiveType, even when
                // that type is Unknown.
                progress = GetQuestProgress(Convert.ToInt64(dataArr[0]), firstObjectiveType);
                succeed = bool.Parse(dataArr[1]);

                isPaidReward = bool.Parse(dataArr[2]);
                // A paid quest counts as completed and succeeded without checking progress.
                // Otherwise both flags come from CheckProgress; e.g. progress 15 against a More
                // target of 10 gives true.
                succeed = ProgressCompleted = isPaidReward ? isPaidReward : CheckProgress(progress);
            }
        }

        #region 기본 정보 반환
        public QuestObjectiveType FirstObjectiveType
        {
            get { return firstObjectiveType; }
        }

        public string Quest_id
        {
            get { return quest_id; }
        }
        public string Description
        {
            // Until the quest succeeds or is activated, it shows the localized Quest.LockQuest
            // text in place of its own description.
            get { return (succeed || activated) ? originalDescription : TextManager.Instance["Quest.LockQuest"]; }
        }
        public QuestType Type
        {
            get { return type; }
        }
        public int Difficulty
        {
            get { return difficulty; }
        }
        public string ProductId
        {
            get { return productId; }
        }
        #endregion

        #region 보상
        public Dictionary<QuestContainer.RewardData, string> Rewards
        {
            get { return rewards; }
        }
        #endregion

        #region 퀘스트 정보
        public Dictionary<QuestObjectiveType, QuestObjective> Objective
        {
            get { return objective; }
        }
        #endregion

        #region 부가 퀘스트 정보
        public Dictionary<QuestObjectiveType, QuestObjective> Additional
        {
            get { return additional; }
        }
        #endregion

        #region 진행도
        public Dictionary<QuestObjectiveType, SecureInt64> QuestProgress
        {
            get { return progress; }
        }

        public long ProgressFirstValue
        {
            get
            {
                // Returns -1 when there is no first objective type. Otherwise the key is indexed
                // directly; the constructor always adds it to progress.
                return (firstObjectiveType != QuestObjectiveType.Unknown) ? progress[firstObjectiveType].Value : -1;
            }
            set
            {
                // Writes into the existing SecureInt64 without rechecking completion;
                // ReCheckProgress recomputes the flags from the new value.
                if (firstObjectiveType != QuestObjectiveType.Unknown) progress[firstObjectiveType].Value = value;
            }
        }

        public QuestObjective QuestObjectFirstValue
        {
            get
            {
                // Returns null for Unknown. For any other type it indexes objective directly and
                // throws KeyNotFoundException if that objective was not loaded.
                return (firstObjectiveType != QuestObjectiveType.Unknown) ? objective[firstObjectiveType] : null;
            }
        }

        /// <summary>
        /// 완료 여부 체크
        /// True(완료), False(미완료)
        /// </summary>
        public bool ProgressCompleted
        {
            get { return progress_completed; }
            set { progress_completed = value; }
        }
        #endregion

        #region Quest Flags
        /// <summary>
        /// 퀘스트 성공 여부 체크
        /// True(성공), False(미성공)
        /// 
        /// 비고 - 보상 지급이 아닌 퀘스트 달성 여부만 확인하기 위한 함수
        /// </summary>
        public bool QuestSucceed
        {
            get { return succeed; }
            set { succeed = value; }
        }

        /// <summary>
        /// 보상 수령 완료 체크
        /// True(수령 완료), False(미수령)
        /// </summary>
        public bool IsPaidReward
        {
            get { return isPaidReward; }
            set { isPaidReward = value; }
        }

        /// <summary>
        /// 퀘스트 활성화 체크
        /// True(활성), False(미활성)
        /// </summary>
        public bool QuestActivated
        {
            get { return activated; }
            set { activated = value; }
        }
        #endregion

        /// <summary>
        /// Evaluates the progress passed in rather than the stored one. It updates progress_check
        /// as a side effect but leaves ProgressCompleted and succeed alone. Keys absent from
        /// progress_check are ignored; e.g. {kills: 5} against a More target of 10 stores false and
        /// returns false.
        /// </summary>
        public bool CheckProgress(Dictionary<QuestObjectiveType, SecureInt64> questProgress)
        {
            foreach (QuestObjectiveType type in questProgress.Keys)
            {
                if (progress_check.ContainsKey(type))
                {
                    progress_check[type] = CheckSucceed(type, questProgress[type].Value);
                }
            }

            // An empty progress_check fails here, since All returns true for an empty
            // collection.
            if (progress_check != null && progress_check.Count > 0)
            {
                return progress_check.Values.All(val => val);
            }

            return false;
        }

        /// <summary>
        /// Runs the same check on the stored progress, stores the result in ProgressCompleted and
        /// sets succeed once the quest is met. succeed is never cleared here, so a quest stays
        /// succeeded even if its progress later drops.
        /// </summary>
        public bool ReCheckProgress()
        {
            foreach (QuestObjectiveType type in progress.Keys)
            {
                if (progress_check.ContainsKey(type)) progress_check[type] = CheckSucceed(type, progress[type].Value);
            }

            if (progress_check != null && progress_check.Count > 0) ProgressCompleted = progress_check.Values.All(val => val);
            else ProgressCompleted = false;

            if (ProgressCompleted) succeed = true;
            return ProgressCompleted;
        }

        /// <summary>
        /// Looks up the stored progress for type; a type with no progress counts as not succeeded.
        /// </summary>
        bool CheckSucceed(QuestObjectiveType type)
        {
            if (QuestProgress.ContainsKey(type)) return CheckSucceed(type, QuestProgress[type].Value);
            return false;
        }

        public bool CheckSucceed(QuestObjectiveType type, long value)
        {
            return CheckSucceed(type, objective, value);
        }

        public bool CheckAdditionalSucceed(QuestObjectiveType type, long value)
        {
            return CheckSucceed(type, additional, value);
        }

        /// <summary>
        /// Comparisons include the target: Less means at most the target and More means at least.
        /// For example, a More target of 10 accepts 10 and 11 but not 9. An Unknown order or a type
        /// missing from the table always fails.
        /// </summary>
        bool CheckSucceed(QuestObjectiveType type, Dictionary<QuestObjectiveType, QuestObjective> questObject, long value)
        {
            if (questObject.ContainsKey(type))
            {
                long tValue = questObject[type].TargetValue;
                switch (questObject[type].order_type)
                {
                    case QuestObjectOrder.Equal:
                        return value == tValue;
                    case QuestObjectOrder.Less:
                        return value <= tValue;
                    case QuestObjectOrder.More:
                        return value >= tValue;
                    default:
                        return false;
                }
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Parsed by name from the order string, with Unknown passed as the fallback; CheckSucceed
        /// treats Unknown as never met.
        /// </summary>
        public enum QuestObjectOrder
        {
            Unknown = -1,
            More,
            Equal,
            Less
        }

        /// <summary>
        /// Builds at most one reward entry. A null input returns null, and a table without type
        /// returns an empty dictionary. For item rewards, index1 is the inventory type number.
        /// index2 is then a useable item name for useable inventory, or an item id otherwise;
        /// without both indexes no entry is added. The value field must be present, or ToString on
        /// null throws.
        /// </summary>
        Dictionary<RewardData, string> GetQuestRewards(Hashtable rewardHash)
        {
            Dictionary<RewardData, string> rewardResult = new Dictionary<RewardData, string>();
            if (rewardHash != null)
            {
                if (rewardHash.Contains("type"))
                {
                    // When parsing yields none, the default branch still adds an entry with no
                    // inventory data.
                    RewardType rewardType = EnumParser.Parse(rewardHash["type"].ToString(), RewardType.none);
                    switch (rewardType)
                    {
                        case RewardType.item:
                            if (rewardHash.Contains("index1"))
                            {
                                InventoryType inventoryType = (InventoryType)(int.Parse(rewardHash["index1"].ToString()));
                                if (rewardHash.Contains("index2"))
                                {
                                    if (inventoryType == InventoryType.useable)
                                        rewardResult.Add(new RewardData(rewardType, inventoryType, EnumParser.Parse(rewardHash["index2"].ToString(), UseableItemType.none), null), rewardHash["value"].ToString());
                                    else
                                        rewardResult.Add(new RewardData(rewardType, inventoryType, UseableItemType.none, rewardHash["index2"].ToString()), rewardHash["value"].ToString());
                                }
                            }
                            break;
                        default:
                            rewardResult.Add(new RewardData(rewardType, InventoryType.none, UseableItemType.none, null), rewardHash["value"].ToString());
                            break;
                    }
                }
                return rewardResult;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Reads a single objective keyed by the numeric param field. order, value and increasing
        /// are optional and default to an empty order string, 0 and false. Returns null when the
        /// table or param is null.
        /// </summary>
        Dictionary<QuestObjectiveType, QuestObjective> GetQuestObjects(Hashtable questObjectHash)
        {
            var questObject = new Dictionary<QuestObjectiveType, QuestObjective>();
            if (questObjectHash != null)
            {
                if (questObjectHash["param"] != null)
                {
                    string orderType = string.Empty;
                    long targetValue = 0;
                    bool increasing = false;

                    if (questObjectHash["order"] != null) orderType = questObjectHash["order"] as string;
                    if (questObjectHash["value"] != null) targetValue = Convert.ToInt64(questObjectHash["value"]);
                    // When present, increasing must be a boxed bool; any other type throws on the
                    // cast.
                    if (questObjectHash["increasing"] != null) increasing = (bool)questObjectHash["increasing"];

                    questObject.Add((QuestObjectiveType)Convert.ToInt32(questObjectHash["param"]), new QuestObjective(orderType, targetValue, increasing));

                    return questObject;
                }
                else
                {
                    return null;
                }
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Reads the same fields as the other overload, but the caller supplies the key, so param
        /// is ignored. A null table is the only case that returns null.
        /// </summary>
        Dictionary<QuestObjectiveType, QuestObjective> GetQuestObjects(Hashtable questObjectHash, QuestObjectiveType type)
        {
            Dictionary<QuestObjectiveType, QuestObjective> questObject = new Dictionary<QuestObjectiveType, QuestObjective>();
            if (questObjectHash != null)
            {
                string orderType = string.Empty;
                long targetValue = 0;
                bool increasing = false;

                if (questObjectHash["order"] != null) orderType = questObjectHash["order"] as string;
                if (questObjectHash["value"] != null) targetValue = Convert.ToInt64(questObjectHash["value"]);
                if (questObjectHash["increasing"] != null) increasing = (bool)questObjectHash["increasing"];

                questObject.Add(type, new QuestObjective(orderType, targetValue, increasing));

                return questObject;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Builds progress from a table keyed by objective names. Each entry holds a value number,
        /// unboxed as double and truncated to int. Names are parsed with Unknown as the fallback.
        /// When two names give the same type, the later one overwrites the earlier.
        /// </summary>
        Dictionary<QuestObjectiveType, SecureInt> GetQuestProgress(Hashtable questProgressHash)
        {
            Dictionary<QuestObjectiveType, SecureInt> questProgress = new Dictionary<QuestObjectiveType, SecureInt>();
            if (questProgressHash != null)
            {
                foreach (object key in questProgressHash.Keys)
                {
                    QuestObjectiveType type = EnumParser.Parse(key as string, QuestObjectiveType.Unknown);
                    int value = (int)(double)(questProgressHash[key] as Hashtable)["value"];
                    SecureInt sec = new SecureInt(value);
                    if (questProgress.ContainsKey(type))
                        questProgress[type] = sec;
                    else
                        questProgress.Add(type, sec);
                }
                return questProgress;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Wraps one value in a SecureInt64 under type; e.g. 15 with kills gives {kills: 15}. The
        /// result always has exactly one entry.
        /// </summary>
        Dictionary<QuestObjectiveType, SecureInt64> GetQuestProgress(long value, QuestObjectiveType type)
        {
            Dictionary<QuestObjectiveType, SecureInt64> questProgress = new Dictionary<QuestObjectiveType, SecureInt64>();

            QuestObjectiveType t = type;
            SecureInt64 sec = new SecureInt64(value);
            if (questProgress.ContainsKey(t))
                questProgress[t] = sec;
            else
                questProgress.Add(t, sec);

            return questProgress;
        }

        /// <summary>
        /// Used as a dictionary key, so two rewards with the same four fields compare equal by
        /// struct value equality and cannot both be added.
        /// </summary>
        public struct RewardData
        {
            public RewardType rewardType;
            public InventoryType inventoryType;
            public UseableItemType useableItemType;
            public string itemId;

            public RewardData(RewardType rType, InventoryType iType, UseableItemType uType, string id)
            {
                rewardType = rType;
                inventoryType = iType;
                useableItemType = uType;
                itemId = id;
            }
        }

        /// <summary>
        /// Quest의 세부 내역(완료 조건)에 대한 값을 갖는 객체.
        /// QuestObjectOrder와 TargetValue을 갖는다.
        /// </summary>
        public class QuestObjective
        {
            public QuestObjectOrder order_type;
            bool isIncreasing;
            bool isInited;
            /// <summary>
            /// Created lazily by Init on the first access through TargetValue or UpdateTargetValue.
            /// </summary>
            SecureInt64 target_value;

            public QuestObjective(string order_type, long target_value, bool isIncreasing)
            {
                this.order_type = EnumParser.Parse(order_type, QuestObjectOrder.Unknown);
                this.TargetValue = target_value;
                // The increasing flag from the data is stored under the DontResetAfterGameOver
                // name.
                this.DontResetAfterGameOver = isIncreasing;
            }

            /// <summary>
            /// True일 경우 게임오버 시 key, progress 의 값을 초기화 하지 않는다.
            /// False일 경우 게임에서 해당 퀘스트를 감지할 경우 progress의 값을 초기화한다.
            /// </summary>
            public bool DontResetAfterGameOver
            {
                get { return isIncreasing; }
                set { isIncreasing = value; }
            }

            /// <summary>
            /// 완료 조건에 대한 값.
            /// </summary>
            public long TargetValue
            {
                get
                {
                    Init();
                    return target_value.Value;
                }
                set
                {
                    Init();
                    target_value.Value = value;
                }
            }

            public void UpdateTargetValue()
            {
                Init();
                target_value.Update();
            }

            void Init()
            {
                // Creates the holder with 0 only once. The constructor's setter then overwrites
                // that 0, so its target survives later reads.
                if (isInited == false && target_value == null)
                {
                    this.target_value = new SecureInt64(0);
                    this.isInited = true;
                }
            }

            public override string ToString()
            {
                // Produces text such as "[QuestObject Type : More, Value : 10]". The text holds no
                // braces, so string.Format with an empty argument array returns it unchanged.
                return string.Format(string.Concat("[QuestObject Type : " + this.order_type.ToString() + ", Value : " + this.TargetValue.ToString(), "]"), new object[] { });
            }
        }

        /// <summary>
        /// Returns true for exactly these 26 objective types and false for all others, including
        /// stage and Unknown.
        /// </summary>
        public static bool IsForIngame(QuestObjectiveType type)
        {
            switch (type)
            {
                case QuestObjectiveType.destroyed_minion:
                case QuestObjectiveType.destroyed_slime:
                case QuestObjectiveType.destroyed_multileg:
                case QuestObjectiveType.destroyed_champion:
                case QuestObjectiveType.destroyed_air:
                case QuestObjectiveType.destroyed_barrier:
                case QuestObjectiveType.destroyed_box:
                case QuestObjectiveType.destroyed_bat:
                case QuestObjectiveType.kills:
                case QuestObjectiveType.money:
                case QuestObjectiveType.distance:
                case QuestObjectiveType.combo:
                case QuestObjectiveType.jumped:
                case QuestObjectiveType.double_jumped:
                case QuestObjectiveType.score_kill:
                case QuestObjectiveType.last_stage:
                case QuestObjectiveType.used_berserk:
                case QuestObjectiveType.buy_revival:
                case QuestObjectiveType.normal_play:
                case QuestObjectiveType.hell_play:
                case QuestObjectiveType.get_berserk:
                case QuestObjectiveType.get_revival:
                case QuestObjectiveType.get_attackspeedUP:
                case QuestObjectiveType.get_attackpowerUP:
                case QuestObjectiveType.get_lightning:
                case QuestObjectiveType.get_magnet:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Narrows 0..end by the additional stage objective. With end 30: More with 10 gives start
        /// 10 and end 30; Less with 10 gives 0..10; Equal with 40 gives start 40 and end 30.
        /// Returns false and the full 0..end range when there is no stage objective.
        /// </summary>
        public bool GetStageRange(long end, out long startStage, out long endStage)
        {
            startStage = 0;
            endStage = end;

            if (additional.ContainsKey(QuestObjectiveType.stage))
            {
                var temp = additional[QuestObjectiveType.stage];
                var stageValue = temp.TargetValue;
                // An Unknown order keeps the full 0..end range yet still returns true, because a
                // stage condition exists.
                switch (temp.order_type)
                {
                    case QuestObjectOrder.Equal:
                        startStage = stageValue;
                        endStage = stageValue > end ? end : stageValue;
                        break;
                    case QuestObjectOrder.More:
                        startStage = stageValue;
                        endStage = end;
                        break;
                    case QuestObjectOrder.Less:
                        startStage = 0;
                        endStage = stageValue > end ? end : stageValue;
                        break;
                }
                return true;
            }
            return false;
        }


        /// <summary>
        /// 해당 퀘스트가 진행 중일 때, 
        /// </summary>
        public bool IsContainStageDependObject()
        {
            // Only an activated quest that has not yet succeeded reports a stage condition. Locked
            // or finished quests return false even when one is defined.
            if (QuestActivated && !QuestSucceed)
            {
                return (additional != null && additional.ContainsKey(QuestObjectiveType.stage)) ? true : false;
            }
            return false;
        }
    }
}
