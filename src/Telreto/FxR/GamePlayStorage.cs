/*
 * Holds the state for one run of play: item counts and flags copied from ItemStorage, the stage
 * order, the live ScoreModel, and the two most recent results. Init calls base.Init, registers
 * OnApiDataChanged for "ScoreInfo", and calls PrepareForGameplay. PrepareForGameplay reloads the
 * item values and restarts the stage order. Each "ScoreInfo" change promotes the current result to
 * previous, destroying the older one, and builds a new result from the server values plus the
 * local ScoreModel. Stage names "Stage1" to "Stage7" are rebuilt, and shuffled after the first
 * build, whenever the stage index passes its maximum.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Telreto.FileSystem;
using Telreto.FxR.Api;
using Telreto.FxR.Common;

namespace Telreto.FxR
{
    /// <summary> 게임 내 소유 헬퍼 Asset 의 래퍼 저장소
    /// </summary>
    public class GamePlayStorage : StorageBase
    {
        /// <summary> 게임 플레이 번호 </summary>
        [SerializeField]
        private long _gameId = 0L;
        public long GameId
        {
            get { return _gameId; }
        }

        [SerializeField]
        private int resurrectionItemLeft = 99;
        public int ResurrectionItemLeft
        {
            get { return resurrectionItemLeft; }
        }

        [SerializeField]
        private int berserkItemLeft = 99;
        public int BerserkItmeLeft
        {
            get { return berserkItemLeft; }
        }

        [SerializeField]
        private bool shieldItemApply = false;
        public bool ShieldItemApply
        {
            get { return shieldItemApply; }
            set { shieldItemApply = value; }
        }

        /// <summary>
        /// 루비 플러스 보너스 적용 여부
        /// </summary>
        [SerializeField]
        private bool rubyplusItemApply = false;
        public bool RubyplusItemApply
        {
            get { return rubyplusItemApply; }
            set { rubyplusItemApply = value; }
        }

        /// <summary>
        /// 자석
        /// </summary>
        [SerializeField]
        private bool magnetItemApply = false;
        public bool MagnetItemApply
        {
            get { return magnetItemApply; }
            set { magnetItemApply = value; }
        }


        /// <summary>
        /// 튜토리얼 보상
        /// </summary>
        [SerializeField]
        private WorldAwardModel worldAward;
        public WorldAwardModel TutorialAward
        {
            get { return worldAward; }
            set { worldAward = value; }
        }

        /// <summary> 통합 스테이지 관리 </summary>
        #region Stage
        private readonly List<string> stageNameList = new List<string>();

        [SerializeField]
        private string overrideStageName = string.Empty;
        // 스테이지 번호 컨트롤
        private int stageIndexMax = 6;
        private int currentStageIndex = 6;

        public int Stage
        {
            // Returns the highest stage index, not the current one.
            get { return this.stageIndexMax; }
        }

        public string StageName
        {
            get
            {
                if (overrideStageName.Length != 0)
                {
                    return overrideStageName;
                }
                // Indexes the list directly, so this throws if it is read before FindNextStage has
                // filled the list; Init fills it through PrepareForGameplay.
                return stageNameList[currentStageIndex];
            }
        }

        public string NextStageName
        {
            get
            {
                if (overrideStageName.Length != 0)
                {
                    return overrideStageName;
                }
                else
                {
                    return stageNameList[currentStageIndex];
                }
            }
        }

        /// <summary>
        /// The first build keeps "Stage1".."Stage7" in order; every later build is shuffled.
        /// </summary>
        private bool isFirstlyAskedShuffle = true;

        /// <summary>
        /// Advances the index while it is below the maximum. At the maximum it rebuilds and, after
        /// the first time, shuffles the names, then restarts at 0. If the shuffle puts the stage
        /// just played first, it swaps that stage with the last slot. For example, last stage
        /// "Stage4" and a shuffle of [Stage4, …, Stage2] become [Stage2, …, Stage4].
        /// </summary>
        public void FindNextStage()
        {
            if (this.currentStageIndex < this.stageIndexMax)
            {
                this.currentStageIndex++;
                return;
            }

            string lastStageName = null;
            // The stage just played is read before Clear; it stays null on the first build because
            // the list is still empty.
            if ((this.stageNameList != null) && (this.stageNameList.Count > this.currentStageIndex))
            {
                lastStageName = this.stageNameList[this.currentStageIndex];
            }
            this.stageNameList.Clear();
            for (int i = 0; i < this.stageIndexMax + 1; i++)
            {
                this.stageNameList.Add("Stage" + (i + 1).ToString());
            }

            if (this.isFirstlyAskedShuffle)
            {
                this.isFirstlyAskedShuffle = false;
            }
            else
            {
                Shuffler.Shuffle(this.stageNameList);
                if (this.stageNameList[0].Equals(lastStageName))
                {
                    string tempStr = this.stageNameList[0];
                    this.stageNameList[0] = this.stageNameList[this.stageIndexMax];
                    this.stageNameList[this.stageIndexMax] = tempStr;
                }
            }

            this.currentStageIndex = 0;
        }
        #endregion Stage

        /// <summary> 이전 및 현재 점수 정보 </summary>
        [SerializeField]
        private ScoreModel scoreModel = null;
        /// <summary> 플레이어 사망 원인, 사망 처리하는 클래스에서 설정해줌 </summary>
        public EndReason endReason;
        public ScoreModel ScoreModel
        {
            get { return scoreModel; }
            set { scoreModel = value; }
        }

        [SerializeField]
        private GameResultModel previousGameResult = null;
        public GameResultModel PreviousGameModel
        {
            get { return previousGameResult; }
        }

        /// <summary> 직전 결과 화면에서 표시한 결과 정보 입니다. </summary>
        [SerializeField]
        private GameResultModel currentGameResult = null;
        public GameResultModel CurrentGameResult
        {
            get { return currentGameResult; }
        }

        [SerializeField]
        private GameObject gameModelParent = null;

        public override void Init()
        {
            base.Init();

            MemoryKeyValueCache cachedData = ApiManager.Instance.Cache;

            cachedData.Register(OnApiDataChanged, "ScoreInfo");

            this.PrepareForGameplay();
        }

        public void PrepareForGameplay()
        {
            // Forcing the index to the maximum makes FindNextStage rebuild the list and start at
            // 0, so each call restarts the stage order.
            this.currentStageIndex = this.stageIndexMax;
            this.FindNextStage();

            if (ModelManager.Instance.ItemStorage != null)
                this.berserkItemLeft = ModelManager.Instance.ItemStorage.BerserkCount;
            if (ModelManager.Instance.ItemStorage != null)
                this.resurrectionItemLeft = ModelManager.Instance.ItemStorage.RevivalCount;
            if (ModelManager.Instance.ItemStorage != null)
                this.shieldItemApply = ModelManager.Instance.ItemStorage.ShieldApply;
            if (ModelManager.Instance.ItemStorage != null)
                this.rubyplusItemApply = ModelManager.Instance.ItemStorage.RubyplusApply;
            if (ModelManager.Instance.ItemStorage != null)
                this.magnetItemApply = ModelManager.Instance.ItemStorage.MagnetApply; // 자석
        }

        public void RemoveTrialGameplay()
        {
            // Requires a non-null scoreModel; a null one throws on the gameObject access.
            UnityEngine.Object.DestroyImmediate(this.scoreModel.gameObject);
            this.scoreModel=null;
        }

        public void OnDestroy()
        {
            ApiManager apiManger = ApiManager.Instance;
            if (apiManger != null && apiManger.Cache != null)
            {
                apiManger.Cache.Unregister(this.OnApiDataChanged);
            }
        }

        /// <summary>
        /// Rotates results on each "ScoreInfo" change. The old previous result is destroyed, the
        /// current one is renamed and becomes previous, and a new current result is filled from the
        /// changed table rather than from the cache.
        /// </summary>
        public void OnApiDataChanged(Hashtable previous, Hashtable changed)
        {
            MemoryKeyValueCache cachedData = ApiManager.Instance.Cache;

            if (changed.ContainsKey("ScoreInfo"))
            {
                if (this.previousGameResult != null)
                {
                    UnityEngine.Object.DestroyImmediate(this.previousGameResult.gameObject);
                    this.previousGameResult = null;
                }

                if (this.currentGameResult != null)
                {
                    this.previousGameResult = this.currentGameResult;
                    this.previousGameResult.gameObject.name = "Previous ResultScoreModel";
                    this.currentGameResult = null;
                }

                this.currentGameResult = new GameObject("Current ResultScoreModel").AddComponent<GameResultModel>();
                // Parenting under this storage keeps the result objects grouped with it in the
                // scene hierarchy.
                this.currentGameResult.transform.parent = base.transform;

                //DistanceScore
                Hashtable scoreInfo = changed["ScoreInfo"] as Hashtable;
                // Values are parsed through ToString, so a whole JSON number such as 1234 works. A
                // fractional value such as 1234.5 makes long.Parse throw FormatException, and a
                // missing key throws on ToString.
                this.currentGameResult.totalScore = long.Parse(scoreInfo["RaceTotalScore"].ToString());
                this.currentGameResult.distanceScore = long.Parse(scoreInfo["DistanceScore"].ToString());
                this.currentGameResult.distance = long.Parse(scoreInfo["Distance"].ToString());
                this.currentGameResult.comboScore = long.Parse(scoreInfo["ComboScore"].ToString());
                // Kill and ruby scores come from the local ScoreModel, not the server, and keep
                // their defaults when no ScoreModel is set.
                if (this.scoreModel != null)
                {
                    this.currentGameResult.killScore = this.scoreModel.Score;
                    this.currentGameResult.rubyScore = this.scoreModel.Golds;
                }
            }
        }
    }
}
