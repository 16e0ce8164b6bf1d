/*
 * Holds the run's score model. Init, called from Awake or from any accessor, creates a fresh
 * ScoreModel, computes play time from upgrade data, and loads the stage target and teleport price
 * tables from JSON. Each frame, Update advances distance and time, or requests a teleport once the
 * stage target is reached. The Add methods change the model only in allowed game phases, and
 * several of them forward counts to QuestController so quests stay in step. Stage changes
 * recompute the target and notify the tile selector.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Telreto;
using Telreto.FxR;

/// <summary>
/// Score controller. (FxRunner)
/// </summary>
public class ScoreController : MonoBehaviour {
	private static ScoreController instance;
	/// <summary>
	/// Serialized, but Init replaces it with a ScoreModel on a new GameObject.
	/// </summary>
	[SerializeField] private ScoreModel scoreModel;
	[SerializeField] private float comboTime = 5;
	[SerializeField] private float stagePlayTime = 0;
	/// <summary>
	/// Defaults to 60 until Init recomputes it from upgrade data.
	/// </summary>
	private float playTime = 60;
	[SerializeField] private float hellModeMultipleValue = 1;
	[SerializeField] private float timeItem = 10;
	
	private bool isInited = false;
	/// <summary>
	/// Name of the coroutine that StopCombo stops; StopCoroutine by string affects only coroutines
	/// started under that same name.
	/// </summary>
	private string StopComboAfterCoroutineString = "StopComboAfterCoroutine";
	/// <summary>
	/// Integer distance seen last frame, so the distance quest is updated only when the whole
	/// number changes.
	/// </summary>
	private int previousDistance = 0;
	/// <summary>
	/// Per-stage target scores from Leveling.json, indexed by zero-based stage.
	/// </summary>
	private List<int> targetList = new List<int>();
	/// <summary>
	/// Per-stage teleport prices, indexed by zero-based stage.
	/// </summary>
	private List<int> teleportMoneyList = new List<int>();
	private List<int> bestTeleportMoneyList = new List<int>();

	// Singleton stuff

	protected static string lookupName = "ScoreController";
	public static ScoreController Instance {
		get {
			if (instance == null) {
				GameObject go = GameObject.Find(ScoreController.lookupName);
				if (go == null) {
					return null;
				}
				instance = go.GetComponent<ScoreController>();
				return instance;
			}
			return instance;
		}
	}

	void Awake () {
		gameObject.name = lookupName;
		Init ();
	}

	void OnDestroy () {
		instance = null;
	}
	
	// Setter / Getter

	public ScoreModel ScoreModel {
		get {
			Init();
			return this.scoreModel;
		}
	}
	public float StagePlayTime {
		get {
			return this.stagePlayTime;
		}
	}
	public float PlayTime {
		get {
			return playTime;
		}
	}
	public float HellModeMultipleValue {
		get {
			return hellModeMultipleValue;
		}
	}
	/// <summary>
	/// Gets the passed time. 0 to 1
	/// </summary>
	/// <value>The time passed.</value>
	public float TimePassed {
		get {
			Init ();
			// A fraction from 0 to 1, because AddTime clamps time to the range 0 to PlayTime; 30
			// seconds of 60 gives 0.5.
			return this.scoreModel.time / this.PlayTime;
		}
	}
	/// <summary>
	/// Gets a value indicating whether this instance is time over.
	/// </summary>
	/// <value><c>true</c> if this instance is time over; otherwise, <c>false</c>.</value>
	public bool IsTimeOver {
		get {
			Init ();
			if (this.scoreModel.time < PlayTime) {
				return false;
			} else {
				return true;
			}
		}
	}

	public float PartyTimeItem {
		get {
			return this.timeItem;
		}
	}
	
	/// <summary>
	/// Gets a value indicating whether this instance is stage cleared.
	/// </summary>
	/// <value><c>true</c> if this instance is stage cleared; otherwise, <c>false</c>.</value>
	public bool IsStageCleared {
		get {
			Init();
			// The stage counts as cleared once Score reaches Target; Update checks this every
			// frame to trigger the teleport.
			if (this.scoreModel.Target <= this.scoreModel.Score) {
				return true;
			}
			return false;
		}
	}

	public int MoneyForTeleport {
		get {
			Init();
			// int.MaxValue marks the teleport as unavailable, either beyond the price table or at
			// or past the best stage reached, so no gold balance can match it.
			if (instance.scoreModel.Stage >= teleportMoneyList.Count
				|| instance.scoreModel.Stage >= ModelManager.Instance.SettingStorage.UserRecord.BestStage) {
				return int.MaxValue;
			}
			if (HeroController.Instance.HeroEffect.IsStageSales) {
				// Stage sales halve the price, rounded to the nearest integer; 300 becomes 150.
				int result = Mathf.RoundToInt(teleportMoneyList[instance.scoreModel.Stage] * 0.5f);
				return result;
			}
			return teleportMoneyList[instance.scoreModel.Stage];
		}
	}

	public int MoneyForBestTeleport {
		get {
			Init();

			// Indexes by best stage, clamped to the last entry when the best stage is past the
			// table; with 5 prices and a best stage of 7, the index is 4.
			int index = bestTeleportMoneyList.Count <= ModelManager.Instance.SettingStorage.UserRecord.BestStage ? (bestTeleportMoneyList.Count-1) : ModelManager.Instance.SettingStorage.UserRecord.BestStage;
			return bestTeleportMoneyList[index];
		}
	}

	/// <summary>
	/// Runs once. Awake calls it, and accessors call it too, so use before Awake still finds a
	/// ready model.
	/// </summary>
	private void Init () {
		if (isInited) {
			return;
		}
		isInited = true;
		this.scoreModel = new GameObject("ScoreModel").AddComponent<ScoreModel>();
		// Play time is the base value plus the upgrade-level increase plus the achievement
		// increase.
		playTime = (float)ModelManager.Instance.LocalDataStorage.GetUpgradeBase("Time");
		playTime += (float)ModelManager.Instance.LocalDataStorage.GetUpgradeIncreaseByLevel("Time", ModelManager.Instance.SettingStorage.UserRecord.UpgradeLevelTime);
		playTime += ModelManager.Instance.LocalDataStorage.GetUpgradeIncreaseByAchievement("Time");

		scoreModel.MaxCombo = 0;
		scoreModel.Combo = 0;
		scoreModel.Distance = 0;
		scoreModel.Golds = 0;
		scoreModel.Score = 0;
		scoreModel.Kills = 0;
		scoreModel.DamageGiven = 0;
		scoreModel.RevivalUse = 0;
		scoreModel.BerserkUse = 0;
		scoreModel.GotBerserk = 0;
		scoreModel.GotRevival = 0;
		scoreModel.GotAttackPowerUp = 0;
		scoreModel.GotAttackSpeedUp = 0;
		scoreModel.GotMagnet = 0;
		scoreModel.GotLighting = 0;
		scoreModel.time = 0;

		// Stage baselines start at the zeroed totals.
		scoreModel.previousStageDistance = scoreModel.Distance;
		scoreModel.previousStageGolds = scoreModel.Golds;

		// The target table must be loaded before MakeTarget reads it.
		LoadTargetData();
		scoreModel.Target = MakeTarget(scoreModel.Stage);

		LoadTeleportPriceData();
		LoadBestTeleportPriceData();
	}	
	
	private void LoadTargetData() {
		string dataJSON = ResourceManager.Instance.LoadDataTextResource("Leveling.json", ModelManager.Instance.SettingStorage.IsUsingOverrideTileData);
		
		Hashtable levelingTable = MiniJSON.jsonDecode(dataJSON) as Hashtable;
		
		// JSON numbers decode as double, so each one is cast through double to int; only the
		// "Target" key is kept.
		foreach (DictionaryEntry pair in levelingTable) {
			string key = pair.Key as string;
			ArrayList value = pair.Value as ArrayList;
			
			List<int> result = new List<int>();
			foreach (object str in value) {
				result.Add((int)((double)str));
			}
			if (key.Equals("Target")) {
				targetList = result;
			}
		}
	}

	private void LoadTeleportPriceData () {
		string dataJSON = ResourceManager.Instance.LoadDataTextResource("Teleport.json");
		
		Hashtable tpTable = MiniJSON.jsonDecode(dataJSON) as Hashtable;

		ArrayList array = tpTable["Price"] as ArrayList;
		
		foreach (object value in array) {
 			// Uses the same double-to-int conversion for each price.
 			teleportMoneyList.Add((int)((double)value));
		}
	}

	private void LoadBestTeleportPriceData () {
		string dataJSON = ResourceManager.Instance.LoadDataTextResource("BestTeleport.json");
		
		Hashtable tpTable = MiniJSON.jsonDecode(dataJSON) as Hashtable;
		
		ArrayList array = tpTable["Price"] as ArrayList;
		
		foreach (object value in array) {
			bestTeleportMoneyList.Add((int)((double)value));
		}
	}

	/// <summary>
	/// Uses the table while the stage is inside it. Past the table, the last target is multiplied
	/// by 2^(stage+2-count)-1: with 3 entries ending in 1000, stage 3 gives 1000*3 = 3000 and stage
	/// 4 gives 1000*7 = 7000.
	/// </summary>
	private int MakeTarget(int stage) {
		int result = 0;
		float index = 2; //Exponential

		if (stage < targetList.Count) {
			result = targetList[stage];
		} else {
			int original = targetList[targetList.Count-1];
			result = original * (int)((Mathf.Pow(index, stage+2-targetList.Count)-1)/(index-1));
		}

		return result;
	}

	/// <summary>
	/// Increments the stage(if stage score above targeted score)
	/// </summary>
	public void IncrementStage () {
		// Records distance and gold at the moment of the stage change as the new stage baselines,
		// then computes the next target.
		Init ();
		scoreModel.Stage += 1;
		scoreModel.previousStageDistance = scoreModel.Distance;
		scoreModel.previousStageGolds = scoreModel.Golds;
		scoreModel.Target = this.MakeTarget (scoreModel.Stage);
		TileController.Instance.TileGroupSelector.ProcessWhenStageUp ();
		QuestController.Instance.AddCount(QuestObjectiveType.last_stage, 1);
	}

	public void JumpBestStage () {
		Init();
		scoreModel.Stage = ModelManager.Instance.SettingStorage.UserRecord.BestStage;
		scoreModel.previousStageDistance = scoreModel.Distance;
		scoreModel.previousStageGolds = scoreModel.Golds;
		// Starts the score at half of the previous stage's target; if that target is 2000, the
		// score becomes 1000.
		scoreModel.Score = MakeTarget (scoreModel.Stage - 1)/2;
		scoreModel.Target = this.MakeTarget (scoreModel.Stage);
		TileController.Instance.TileGroupSelector.ProcessWhenStageUp ();
		// Counts the full stage number in one call so last_stage reflects the jump.
		QuestController.Instance.AddCount(QuestObjectiveType.last_stage, scoreModel.Stage);
	}

	void Update () {
		Init ();
		// Outside hell mode, a cleared stage asks for a teleport and freezes distance and time.
		// Otherwise distance grows by half the tile speed times the frame time.
		if (!ModelManager.Instance.SettingStorage.hellModeActive && IsStageCleared) {
			PhaseController.Instance.SetTeleport ();
		} else {
			AddDistance ((TileController.Instance.TileResultSpeed * Time.deltaTime / 2));
			AddTime(Time.deltaTime);

			if (PhaseController.Instance.CurrentGamePhase == GamePhase.PLAY) {
				this.stagePlayTime += Time.deltaTime;
			}
		}
		// Pushing the distance quest only when the integer part changes avoids a quest update
		// every frame.
		if ((int)this.scoreModel.Distance != this.previousDistance) {
			QuestController.Instance.SetCount(QuestObjectiveType.distance, (int)this.scoreModel.Distance);
		}
		this.previousDistance = (int)this.scoreModel.Distance;
	}

	public void ReportForStage () {
		// Adds this stage's accumulated play time to the total.
		scoreModel.totalPlayTime += stagePlayTime;

		if (HeroController.Instance.FirstHeroSlotModel != null) {
		}
	}

	public void ReportForInGame () {
		scoreModel.totalPlayTime += stagePlayTime;
		
		if (HeroController.Instance.FirstSlotModel != null) {
		}
    }

	public void AddCombo () {
		Init();
		// Combos count in PLAY or during final berserk. The quest receives MaxCombo through
		// SetCount, so it tracks the best chain rather than every hit.
		if (PhaseController.Instance.CurrentGamePhase != GamePhase.PLAY && PhaseController.Instance.IsInFinalBerserk == false) {
			return;
		}
		this.scoreModel.Combo += 1;
		this.scoreModel.MaxCombo = Mathf.Max(this.scoreModel.Combo, this.scoreModel.MaxCombo);
		QuestController.Instance.SetCount(QuestObjectiveType.combo, this.scoreModel.MaxCombo);
	}

	public void StopCombo () {
		// Resets the current chain but keeps MaxCombo.
		scoreModel.Combo = 0;
		StopCoroutine (StopComboAfterCoroutineString);
	}

	public void AddGold (int amount) {
		Init();
		// Gold is accepted in PLAY, TELEPORT or final berserk, and the quest counter adds the same
		// amount.
		if (PhaseController.Instance.CurrentGamePhase != GamePhase.PLAY 
		    && PhaseController.Instance.CurrentGamePhase != GamePhase.TELEPORT
		    && PhaseController.Instance.IsInFinalBerserk == false) {
			return;
		}
		this.scoreModel.Golds += amount;
		QuestController.Instance.AddCount(QuestObjectiveType.money, amount);
	}
	
	public void AddDistance (float amount) {
		Init();
		if (PhaseController.Instance.CurrentGamePhase != GamePhase.PLAY
		    && PhaseController.Instance.IsInFinalBerserk == false) {
			return;
		}
		this.scoreModel.Distance += amount;
		// Negative amounts can reduce distance, but never below zero.
		if (this.scoreModel.Distance < 0) {
			this.scoreModel.Distance = 0;
		}
	}
	
	public void AddTime (float deltaTime) {
		Init();
		// Time moves only in PLAY, and negative changes are ignored during final berserk.
		if (PhaseController.Instance.CurrentGamePhase != GamePhase.PLAY) {
			return;
		}
		if (PhaseController.Instance.IsInFinalBerserk == true && deltaTime < 0) {
			return;
		}

		if (ModelManager.Instance.SettingStorage.hellModeActive) {
			// In hell mode, the first tick switches READY to GAUGE_UPDATE and still adds time;
			// later ticks return for as long as the gauge update phase lasts.
			if (HellModeController.Instance.StartPhase == HellModeController.HellModeStartPhase.READY) {
				HellModeController.Instance.StartPhase = HellModeController.HellModeStartPhase.GAUGE_UPDATE;
				VisualizationController.Instance.SetGaugeUpdateProgress (2f);
			} else if (HellModeController.Instance.StartPhase == HellModeController.HellModeStartPhase.GAUGE_UPDATE) {
				return;
			}
		}
		this.scoreModel.time += deltaTime;
		
		// Clamps time to 0..PlayTime, which keeps TimePassed within 0..1 and makes IsTimeOver true
		// once time reaches the limit.
		if (this.scoreModel.time < 0) {
			this.scoreModel.time = 0;
		}
		if (this.scoreModel.time > PlayTime) {
			this.scoreModel.time = PlayTime;
		}
		if (ModelManager.Instance.SettingStorage.hellModeActive) {
			VisualizationController.Instance.SetTimeProgress (this.TimePassed);
		}
	}
	
	public void AddScore (int amount) {
		this.AddScore (amount, false);
	}
	
	public void AddScore (int amount, bool isBouns) {
		Init();
		if (PhaseController.Instance.CurrentGamePhase != GamePhase.PLAY
		    && PhaseController.Instance.CurrentGamePhase != GamePhase.TELEPORT
		    && PhaseController.Instance.IsInFinalBerserk == false) {
			return;
		}

		// Non-bonus scores count as a kill and extend the combo; bonus scores only add points.
		// Scoring is accepted in PLAY, TELEPORT or final berserk.
		if (!isBouns) {
			this.scoreModel.Kills++;
			this.AddCombo();
		}
		// In the normal in-game tutorial phase, each score is fixed at 10 whatever the amount.
		if (TutorialController.Instance.IsTutorial &&
		    TutorialManager.Instance.currenPhaseType == TutorialManager.PhaseType.IN_GAME_NORMAL) {
			this.scoreModel.Score += 10;
		} else {
			this.scoreModel.Score += amount;
		}
	}
	
	public void AddGivenDamage (int amount) {
		Init();
		if (PhaseController.Instance.CurrentGamePhase != GamePhase.PLAY
		    && PhaseController.Instance.IsInFinalBerserk == false) {
			return;
		}
		this.scoreModel.DamageGiven += amount;
	}

	public void UseStartBerserk () {
		Init ();
		QuestController.Instance.AddCount(QuestObjectiveType.used_berserk, 1);
	}

	public void UseResurrection () {
		Init ();
		// Skipped in the normal tutorial phase; otherwise the purchase is stored in quest storage
		// and counted for this play.
		if (TutorialController.Instance.IsTutorial &&
		    TutorialManager.Instance.currenPhaseType == TutorialManager.PhaseType.IN_GAME_NORMAL) {
			return;
		}
		ModelManager.Instance.QuestStorage.StoreQuestObject(QuestObjectiveType.buy_revival, "1");
		QuestController.Instance.AddCount(QuestObjectiveType.buy_revival, 1);
	}
	
	public void AddBererk () {
		Init();
		this.scoreModel.GotBerserk ++;
	}
	
	public void AddRivival () {
		Init();
		this.scoreModel.GotRevival ++;
	}

	public void AddAttackPowerUp () {
		Init();
		this.scoreModel.GotAttackPowerUp ++;
	}

	public void AddAttackSpeedUp () {
		Init();
		this.scoreModel.GotAttackSpeedUp ++;
	}

	public void AddMagnet () {
		Init();
		this.scoreModel.GotMagnet ++;
	}
	
	public void AddLighting () {
		Init();
		this.scoreModel.GotLighting ++;
	}

	public void UseMoneyForTeleport () {
		Init();
		scoreModel.MoneyUse += MoneyForTeleport;
	}

	public void UseMoneyForTeleportJumpStage () {
		Init ();
		// Deducts the best-teleport price from crystals without going below zero; 50 crystals
		// against a price of 80 leaves 0.
		int result = Mathf.Max (0, OfflineManager.Instance.Crystal - MoneyForBestTeleport);
		OfflineManager.Instance.Crystal = result;
	}

	public void CopyScoreToModelManager () {
		// Hands this model to the game-play storage and reparents its GameObject under the
		// storage's transform.
		ModelManager.Instance.GamePlayStorage.ScoreModel = this.scoreModel;
		ModelManager.Instance.GamePlayStorage.ScoreModel.gameObject.transform.parent = ModelManager.Instance.GamePlayStorage.transform;
	}
}
