/*
 * Tracks one run's counters (stage, golds, kills, distance, combos, jumps, items used and picked
 * up, enemies and obstacles destroyed) in SecureInt and SecureFloat wrappers, and exposes them as
 * plain int and float properties. Each assignment to Stage, and each AddLast call, copies the
 * current totals into a LockedScoreModel appended to cumulatedScore, so that list holds cumulative
 * snapshots in the order they were taken. GetStageValue reads one snapshot by index, and
 * GetRangedValue subtracts two snapshots to get what was gained over a span. Kills and Score also
 * forward every new total to QuestController. Update ticks the secured wrappers once per frame.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace Telreto.FxR
{
    public class ScoreModel : ModelBase
    {
        /// <summary>
        /// Constant cap of 5, read only through RevivalMax.
        /// </summary>
        private readonly int revivalMax = 5;
        /// <summary>
        /// SerializeField lets Unity serialize these private wrappers; the got* counters further
        /// down lack it and so are not serialized by Unity.
        /// </summary>
        [SerializeField]
        private SecureInt stage = new SecureInt(0);
        [SerializeField]
        private SecureInt alive = new SecureInt(4);
        [SerializeField]
        private SecureInt golds = new SecureInt(0);
        [SerializeField]
        private SecureInt kills = new SecureInt(0);
        [SerializeField]
        private SecureInt score = new SecureInt(0);
        [SerializeField]
        private SecureInt target = new SecureInt(0);
        [SerializeField]
        private SecureFloat distance = new SecureFloat(0.0f);
        /// <summary>
        /// Plain public float; neither Update nor the stage snapshots read it.
        /// </summary>
        public float time;
        [SerializeField]
        private SecureInt combo = new SecureInt(0);
        [SerializeField]
        private SecureInt maxCombo = new SecureInt(0);
        [SerializeField]
        private SecureInt damageGiven = new SecureInt(0);
        [SerializeField]
        private SecureInt berserkUse = new SecureInt(0);
        [SerializeField]
        private SecureInt revivalUse = new SecureInt(0);
        [SerializeField]
        private SecureInt moneyUse = new SecureInt(0);
        [SerializeField]
        private SecureInt jumped = new SecureInt(0);
        [SerializeField]
        private SecureInt doubleJumped = new SecureInt(0);
        [SerializeField]
        private SecureInt crashedMinion = new SecureInt(0);
        [SerializeField]
        private SecureInt crashedSlime = new SecureInt(0);
        [SerializeField]
        private SecureInt crashedMultileg = new SecureInt(0);
        [SerializeField]
        private SecureInt crashedChampion = new SecureInt(0);
        [SerializeField]
        private SecureInt crashedAir = new SecureInt(0);
        [SerializeField]
        private SecureInt crashedBat = new SecureInt(0);
        [SerializeField]
        private SecureInt crashedBarrier = new SecureInt(0);
        [SerializeField]
        private SecureInt crashedBox = new SecureInt(0);
        /// <summary>
        /// Pickup counters, wrapped like the others but without SerializeField.
        /// </summary>
        private SecureInt gotBerserk = new SecureInt(0);
        private SecureInt gotRevival = new SecureInt(0);
        private SecureInt gotMagnet = new SecureInt(0);
        private SecureInt gotAttackPowerUp = new SecureInt(0);
        private SecureInt gotAttackSpeedUp = new SecureInt(0);
        private SecureInt gotLighting = new SecureInt(0);

        /// <summary>
        /// Unwrapped public value that the snapshots do not capture.
        /// </summary>
        public float totalPlayTime;

        /// <summary>
        /// The previousStage values are public and unwrapped; callers set them, and no snapshot
        /// reads them.
        /// </summary>
        public int previousStageGolds;
        public float previousStageDistance;

        /// <summary>
        /// Snapshots in the order they were taken. Index k is the k-th snapshot, not necessarily
        /// stage k. Each one holds running totals, which is why GetRangedValue subtracts two of
        /// them to get a span.
        /// </summary>
        private List<LockedScoreModel> cumulatedScore = new List<LockedScoreModel>();

        #region Variable	
        public int RevivalMax
        {
            get
            {
                return revivalMax;
            }
        }
        public int Stage
        {
            get
            {
                return this.stage.Value;
            }
            // The new stage is stored first and then every tracked counter is snapshotted, so the
            // snapshot's stage entry already holds the new number. Counters meant for the stage
            // that just ended must be updated before Stage is set. Assigning the same stage twice
            // still adds a second snapshot.
            set
            {
                this.stage.Value = value;
                if (cumulatedScore != null)
                {
                    cumulatedScore.Add(new LockedScoreModel(this));
                }
            }
        }
        public int Alive
        {
            get
            {
                return alive.Value;
            }
            set
            {
                alive.Value = value;
            }
        }
        public int Golds
        {
            get
            {
                return golds.Value;
            }
            set
            {
                golds.Value = value;
            }
        }
        public int Kills
        {
            get
            {
                return kills.Value;
            }
            // Every assignment forwards the new total, not the increment, to the quest controller
            // under the kills objective.
            set
            {
                kills.Value = value;
                QuestController.Instance.SetCount(QuestObjectiveType.kills, value);
            }
        }
        public int Score
        {
            get
            {
                return score.Value;
            }
            // The score total is reported under the score_kill objective on every assignment.
            set
            {
                score.Value = value;
                QuestController.Instance.SetCount(QuestObjectiveType.score_kill, value);
            }
        }
        public int Target
        {
            get
            {
                return target.Value;
            }
            set
            {
                target.Value = value;
            }
        }
        /// <summary>
        /// Kept as a float here, but snapshots store only its integer part.
        /// </summary>
        public float Distance
        {
            get
            {
                return distance.Value;
            }
            set
            {
                distance.Value = value;
            }
        }
        public int Combo
        {
            get
            {
                return combo.Value;
            }
            set
            {
                combo.Value = value;
            }
        }
        /// <summary>
        /// Set only by callers; this class never derives it from Combo.
        /// </summary>
        public int MaxCombo
        {
            get
            {
                return maxCombo.Value;
            }
            set
            {
                maxCombo.Value = value;
            }
        }
        public int DamageGiven
        {
            get
            {
                return damageGiven.Value;
            }
            set
            {
                damageGiven.Value = value;
            }
        }
        public int BerserkUse
        {
            get
            {
                return berserkUse.Value;
            }
            set
            {
                berserkUse.Value = value;
            }
        }
        public int RevivalUse
        {
            get
            {
                return revivalUse.Value;
            }
            set
            {
                revivalUse.Value = value;
            }
        }
        public int MoneyUse
        {
            get
            {
                return moneyUse.Value;
            }
            set
            {
                moneyUse.Value = value;
            }
        }
        public int Jumped
        {
            get
            {
                return jumped.Value;
            }
            set
            {
                jumped.Value = value;
            }
        }
        public int DoubleJumped
        {
            get
            {
                return this.doubleJumped.Value;
            }
            set
            {
                doubleJumped.Value = value;
            }
        }
        /// <summary>
        /// The Destroyed* properties read and write the crashed* fields.
        /// </summary>
        public int DestroyedMinion
        {
            get
            {
                return crashedMinion.Value;
            }
            set
            {
                crashedMinion.Value = value;
            }
        }
        public int DestroyedSlime
        {
            get
            {
                return crashedSlime.Value;
            }
            set
            {
                crashedSlime.Value = value;
            }
        }
        public int DestroyedMultileg
        {
            get
            {
                return this.crashedMultileg.Value;
            }
            set
            {
                this.crashedMultileg.Value = value;
            }
        }
        public int DestroyedChampion
        {
            get
            {
                return crashedChampion.Value;
            }
            set
            {
                crashedChampion.Value = value;
            }
        }
        public int DestroyedAir
        {
            get
            {
                return crashedAir.Value;
            }
            set
            {
                crashedAir.Value = value;
            }
        }
        public int DestroyedBat
        {
            get
            {
                return this.crashedBat.Value;
            }
            set
            {
                this.crashedBat.Value = value;
            }
        }
        public int DestroyedBarrier
        {
            get
            {
                return this.crashedBarrier.Value;
            }
            set
            {
                this.crashedBarrier.Value = value;
            }
        }
        public int DestroyedBox
        {
            get
            {
                return crashedBox.Value;
            }
            set
            {
                crashedBox.Value = value;
            }
        }
        /// <summary>
        /// Got* properties expose the pickup counters that the snapshots record under the get_*
        /// objectives.
        /// </summary>
        public int GotBerserk
        {
            get
            {
                return this.gotBerserk.Value;
            }
            set
            {
                gotBerserk.Value = value;
            }
        }
        public int GotRevival
        {
            get
            {
                return this.gotRevival.Value;
            }
            set
            {
                gotRevival.Value = value;
            }
        }
        public int GotMagnet
        {
            get
            {
                return this.gotMagnet.Value;
            }
            set
            {
                gotMagnet.Value = value;
            }
        }
        public int GotAttackPowerUp
        {
            get
            {
                return gotAttackPowerUp.Value;
            }
            set
            {
                gotAttackPowerUp.Value = value;
            }
        }
        public int GotAttackSpeedUp
        {
            get
            {
                return gotAttackSpeedUp.Value;
            }
            set
            {
                gotAttackSpeedUp.Value = value;
            }
        }
        public int GotLighting
        {
            get
            {
                return gotLighting.Value;
            }
            set
            {
                gotLighting.Value = value;
            }
        }

        #endregion

        /// <summary>
        /// Unity calls this once per frame; it calls Update on each wrapper listed here, in this
        /// order.
        /// </summary>
        void Update()
        {
            stage.Update();
            alive.Update();
            golds.Update();
            kills.Update();
            score.Update();
            target.Update();
            distance.Update();
            combo.Update();
            maxCombo.Update();
            damageGiven.Update();
            berserkUse.Update();
            revivalUse.Update();
            jumped.Update();
            doubleJumped.Update();
            crashedMinion.Update();
            crashedSlime.Update();
            crashedMultileg.Update();
            crashedChampion.Update();
            crashedAir.Update();
            crashedBat.Update();
            crashedBarrier.Update();
            crashedBox.Update();
            gotBerserk.Update();
            gotRevival.Update();
            gotMagnet.Update();
            gotAttackPowerUp.Update();
            gotAttackSpeedUp.Update();
            gotLighting.Update();
        }

        #region LockedScore
        /// <summary>
        /// Returns the objective's value from snapshot number stage. It returns 0 when the index is
        /// negative or past the last snapshot, and also for objective types a snapshot does not
        /// store.
        /// </summary>
        public long GetStageValue(QuestObjectiveType type, long stage)
        {
            // The long index is cast to int only after this range check, so the cast cannot
            // overflow.
            if (stage < cumulatedScore.Count && stage >= 0L)
            {
                return cumulatedScore[(int)stage].GetTargetValue(type);
            }
            else
            {
                return 0L;
            }
        }
        /// <summary>
        /// Gain over snapshots startStage through endStage inclusive, found as the endStage
        /// snapshot minus the one just before startStage. Example: if golds are 30 in snapshot 1
        /// and 100 in snapshot 3, GetRangedValue(money, 2, 3) gives 100 - 30 = 70, and with
        /// startStage 0 it returns the full 100.
        /// </summary>
        public long GetRangedValue(QuestObjectiveType type, long startStage, long endStage)
        {
            // Only the lower bound of startStage and the upper bound of endStage are checked here;
            // any other bad index reaches GetStageValue, which returns 0 for it.
            if (startStage >= 0L && endStage < cumulatedScore.Count)
            {
                long start = startStage;
                // At start 0 there is no earlier snapshot to subtract, so the running total is
                // returned as is.
                if (start > 0L)
                {
                    return GetStageValue(type, endStage) - GetStageValue(type, start - 1);
                }
                else
                {
                    return GetStageValue(type, endStage);
                }
            }
            return 0L;
        }
        /// <summary>
        /// Appends a snapshot of the current totals without changing Stage, so progress made after
        /// the last stage change can be read at index Count - 1.
        /// </summary>
        public void AddLast()
        {
            cumulatedScore.Add(new LockedScoreModel(this));
        }

        /// <summary>
        /// Copy of the counter values at one moment, keyed by quest objective type; after
        /// construction it only offers reads.
        /// </summary>
        [Serializable]
        private class LockedScoreModel
        {
            Dictionary<QuestObjectiveType, SecureInt> ValueStorage = new Dictionary<QuestObjectiveType, SecureInt>();

            /// <summary>
            /// Each value is read once through the outer properties and copied into a new
            /// SecureInt, so later changes to the ScoreModel leave this snapshot unchanged. Every
            /// key is added once, so Dictionary.Add meets no duplicate.
            /// </summary>
            public LockedScoreModel(ScoreModel scoreModel)
            {
                ValueStorage.Add(QuestObjectiveType.used_berserk, SecuredValue(scoreModel.BerserkUse));
                ValueStorage.Add(QuestObjectiveType.destroyed_barrier, SecuredValue(scoreModel.DestroyedBarrier));
                // Distance is a float and goes through the float overload, which truncates toward
                // zero; 12.9 is stored as 12.
                ValueStorage.Add(QuestObjectiveType.distance, SecuredValue(scoreModel.Distance));
                ValueStorage.Add(QuestObjectiveType.double_jumped, SecuredValue(scoreModel.DoubleJumped));
                ValueStorage.Add(QuestObjectiveType.money, SecuredValue(scoreModel.Golds));
                ValueStorage.Add(QuestObjectiveType.jumped, SecuredValue(scoreModel.Jumped));
                ValueStorage.Add(QuestObjectiveType.used_revival, SecuredValue(scoreModel.RevivalUse));
                ValueStorage.Add(QuestObjectiveType.stage, SecuredValue(scoreModel.Stage));
                ValueStorage.Add(QuestObjectiveType.destroyed_air, SecuredValue(scoreModel.DestroyedAir));
                ValueStorage.Add(QuestObjectiveType.destroyed_bat, SecuredValue(scoreModel.DestroyedBat));
                ValueStorage.Add(QuestObjectiveType.destroyed_box, SecuredValue(scoreModel.DestroyedBox));
                ValueStorage.Add(QuestObjectiveType.destroyed_champion, SecuredValue(scoreModel.DestroyedChampion));
                ValueStorage.Add(QuestObjectiveType.destroyed_minion, SecuredValue(scoreModel.DestroyedMinion));
                ValueStorage.Add(QuestObjectiveType.destroyed_multileg, SecuredValue(scoreModel.DestroyedMultileg));
                ValueStorage.Add(QuestObjectiveType.destroyed_slime, SecuredValue(scoreModel.DestroyedSlime));
                ValueStorage.Add(QuestObjectiveType.get_berserk, SecuredValue(scoreModel.GotBerserk));
                ValueStorage.Add(QuestObjectiveType.get_revival, SecuredValue(scoreModel.GotRevival));
                ValueStorage.Add(QuestObjectiveType.get_attackspeedUP, SecuredValue(scoreModel.GotAttackSpeedUp));
                ValueStorage.Add(QuestObjectiveType.get_attackpowerUP, SecuredValue(scoreModel.GotAttackPowerUp));
                ValueStorage.Add(QuestObjectiveType.get_lightning, SecuredValue(scoreModel.GotLighting));
                ValueStorage.Add(QuestObjectiveType.get_magnet, SecuredValue(scoreModel.GotMagnet));
            }
            /// <summary>
            /// Types that are not stored, such as kills or score_kill, return 0 instead of
            /// throwing.
            /// </summary>
            public long GetTargetValue(QuestObjectiveType type)
            {
                if (ValueStorage.ContainsKey(type))
                {
                    return GetValue(ValueStorage[type]);
                }
                else
                {
                    return 0L;
                }
            }

            private int GetValue(SecureInt value)
            {
                return value.Value;
            }

            private SecureInt SecuredValue(int value)
            {
                SecureInt secure = new SecureInt(value);

                return secure;
            }
            private SecureInt SecuredValue(float value)
            {
                // The cast truncates toward zero, e.g. -3.7 becomes -3.
                int intValue = (int)value;

                return SecuredValue(intValue);
            }
        }

        #endregion
    }
}
