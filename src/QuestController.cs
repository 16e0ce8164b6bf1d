/*
 * Tracks how often each in-game objective type happens during one play, mirrors those counts into
 * the score model, and checks them against one active quest and against unfinished unique quests.
 * Setup is lazy: the first public call runs PrepareQuestInfo to read quest storage, then
 * UpdateQuestInfo to draw the starting quest text. AddCount and SetCount share the same stage
 * gate, then update the counter, the score model, the shown quest and the tracked achievements, in
 * that order. Each success is queued, and a single coroutine shows the alerts one at a time.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Telreto.FxR;

/// <summary>
/// Quest and achievement controller (FxRunner).
/// </summary>
public class QuestController : MonoBehaviour {

	private static QuestController instance;
	private bool isInited;
	/// <summary>
	/// Counts gathered during this play, keyed by objective type. A type gets an entry only on its
	/// first AddCount or SetCount, which lets CountOfQuestTypeForThisPlay tell "never counted" (-1)
	/// apart from zero.
	/// </summary>
	private Dictionary<QuestObjectiveType, int> questTypesCounter = new Dictionary<QuestObjectiveType, int>();
	private string questDescription = null;
	private bool isQuestAvail = false;
	private QuestObjectiveType questObjectiveType = QuestObjectiveType.Unknown;
	/// <summary>
	/// Stays -1 until PrepareQuestInfo finds an activated quest; it is shown as the target next to
	/// the live count.
	/// </summary>
	private long questObjectiveTarget = -1;
	private QuestContainer.QuestObjectOrder questObjectiveOrder = QuestContainer.QuestObjectOrder.Unknown;
	/// <summary>
	/// Stored progress carried into this play; stays 0 unless the objective keeps its progress
	/// after game over.
	/// </summary>
	private long previousQuestProgress = 0;
	private QuestContainer questContainer = null;
	/// <summary>
	/// -1 means no stage gate. Otherwise it holds the quest's stage TargetValue plus one, so it
	/// compares directly with ScoreModel.Stage+1; a TargetValue of 4 is stored as 5.
	/// </summary>
	private long stageLimitation = -1L;
	private QuestContainer.QuestObjectOrder stageLimitationOrder = QuestContainer.QuestObjectOrder.Unknown;
	private string shortQuestString = string.Empty;
	/// <summary>
	/// True while the alert coroutine is draining achievementSuccessQueue, so a new success only
	/// enqueues instead of starting a second coroutine.
	/// </summary>
	private bool isShowachievementSuccessMessage = false;

	/// <summary>
	/// Unfinished unique quests grouped by in-game objective type. Each entry keeps its own
	/// starting progress and is removed once it succeeds, so each success is reported once.
	/// </summary>
	private Dictionary<QuestObjectiveType, List<AchievementStatusData>> achievementStatusDataContainer
								= new Dictionary<QuestObjectiveType, List<AchievementStatusData>>();

	/// <summary>
	/// Tracking entry for one quest; previousValue is the saved progress that is added to this
	/// play's counter when checking success.
	/// </summary>
	private struct AchievementStatusData {
		public long previousValue;
		public QuestContainer questContainer;
		public bool isSuccess;

		public AchievementStatusData (long previousValue, QuestContainer questContainer) {
			this.previousValue = previousValue; this.questContainer = questContainer; this.isSuccess = false;
		}
	}

	/// <summary>
	/// Quests waiting to show their success alert, in order of completion.
	/// </summary>
	private Queue<QuestContainer> achievementSuccessQueue = new Queue<QuestContainer>();



	// Singleton stuff

	protected static string lookupName = "QuestController";
	/// <summary>
	/// Finds the component through the GameObject that Awake renamed to lookupName and caches it.
	/// Returns null while no such object exists, so callers need one in the scene.
	/// </summary>
	public static QuestController Instance {
		get {
			if (instance == null) {
				GameObject go = GameObject.Find(QuestController.lookupName);
				if (go == null) {
					return null;
				}
				instance = go.GetComponent<QuestController>();
				return instance;
			}
			return instance;
		}
	}

	void Awake () {
		// Renaming lets GameObject.Find in Instance locate this object by lookupName.
		gameObject.name = lookupName;
	}

	void OnDestroy () {
		// Clears the cached reference so the next Instance lookup searches again instead of
		// returning a destroyed component.
		instance = null;
	}

	// Initialize

	private void Init () {
		// Setup runs once, on the first IsQuestAvail, AddCount or SetCount; ModelManager's quest
		// storage and the VisualizationController must exist by then.
		if (isInited) {
			return;
		}
		isInited = true;
		PrepareQuestInfo();
		// Passing Unknown with isFirst draws the starting short text and the long description even
		// though nothing has been counted yet.
		UpdateQuestInfo(QuestObjectiveType.Unknown, true);
	}

	/// <summary>
	/// Determines whether the quest type avilable for ingame set.
	/// </summary>
	/// <value><c>true</c> if this instance is quest avail; otherwise, <c>false</c>.</value>
	public bool IsQuestAvail {
		get {
			Init ();
			return this.isQuestAvail;
		}
	}

	/// <summary>
	/// Adds the count of target quest type. This method increase the count.
	/// </summary>
	/// <param name="questToAdd">Quest to add.</param>
	public void AddCount (QuestObjectiveType questToAdd, int amount) {
		Init();
		// Stage gate: counts are dropped while the one-based stage is outside the quest's stage
		// condition. With a limitation of 5, Equal counts only at Stage 4, Less only while Stage+1
		// is at most 5, and More only while Stage+1 is at least 5.
		if (this.stageLimitation != -1L) {
			if (this.stageLimitationOrder == QuestContainer.QuestObjectOrder.Equal
				&& this.stageLimitation != ScoreController.Instance.ScoreModel.Stage+1) {
				return;
			} else if (this.stageLimitationOrder == QuestContainer.QuestObjectOrder.Less
				&& this.stageLimitation < ScoreController.Instance.ScoreModel.Stage+1) {
				return;
			} else if (this.stageLimitationOrder == QuestContainer.QuestObjectOrder.More
				&& this.stageLimitation > ScoreController.Instance.ScoreModel.Stage+1) {
				return;
			}
		}
		if (!this.questTypesCounter.ContainsKey(questToAdd)) {
			this.questTypesCounter.Add(questToAdd, 0);
		}
		// Adds to the running total for this play; the quest and achievement checks below see the
		// total, not just this amount.
		this.questTypesCounter[questToAdd] += amount;
		// Order matters: the score model, then the active quest, then the achievements all read
		// the counter that was just updated.
		this.AdjustScoreModelValue(questToAdd, this.questTypesCounter[questToAdd]);
		this.UpdateQuestInfo(questToAdd, false);
		this.UpdateAchievenmentInfo(questToAdd);
	}

	/// <summary>
	/// Sets the count of target quest type. This method simply update to the value.
	/// </summary>
	/// <param name="questToSet">Quest to set.</param>
	/// <param name="value">Value.</param>
	public void SetCount (QuestObjectiveType questToSet, int value) {
		Init();
		if (this.stageLimitation != -1L) {
			if (this.stageLimitationOrder == QuestContainer.QuestObjectOrder.Equal
			    && this.stageLimitation != ScoreController.Instance.ScoreModel.Stage+1) {
				return;
			} else if (this.stageLimitationOrder == QuestContainer.QuestObjectOrder.Less
			           && this.stageLimitation < ScoreController.Instance.ScoreModel.Stage+1) {
				return;
			} else if (this.stageLimitationOrder == QuestContainer.QuestObjectOrder.More
			           && this.stageLimitation > ScoreController.Instance.ScoreModel.Stage+1) {
				return;
			}
		}
		if (!this.questTypesCounter.ContainsKey(questToSet)) {
			this.questTypesCounter.Add(questToSet, 0);
		}
		// Replaces the count instead of adding, for values reported as absolute figures such as
		// distance or max combo. It uses the same gate and update chain as AddCount.
		this.questTypesCounter[questToSet] = value;
		this.AdjustScoreModelValue(questToSet, this.questTypesCounter[questToSet]);
		this.UpdateQuestInfo(questToSet, false);
		this.UpdateAchievenmentInfo(questToSet);
	}

	/// <summary>
	/// Mirrors the counter for this type into the matching ScoreModel field. Types without a case,
	/// such as distance, combo, money or last_stage, are left unchanged here.
	/// </summary>
	private void AdjustScoreModelValue (QuestObjectiveType questToAdd, int amount) {
		switch (questToAdd) {
		case QuestObjectiveType.destroyed_air:
			ScoreController.Instance.ScoreModel.DestroyedAir = amount;
			break;
		case QuestObjectiveType.destroyed_bat:
			ScoreController.Instance.ScoreModel.DestroyedBat = amount;
			break;
		case QuestObjectiveType.destroyed_barrier:
			ScoreController.Instance.ScoreModel.DestroyedBarrier = amount;
			break;
		case QuestObjectiveType.destroyed_box:
			ScoreController.Instance.ScoreModel.DestroyedBox = amount;
			break;
		case QuestObjectiveType.destroyed_champion:
			ScoreController.Instance.ScoreModel.DestroyedChampion = amount;
			break;
		case QuestObjectiveType.destroyed_minion:
			ScoreController.Instance.ScoreModel.DestroyedMinion = amount;
			break;
		case QuestObjectiveType.destroyed_multileg:
			ScoreController.Instance.ScoreModel.DestroyedMultileg = amount;
			break;
		case QuestObjectiveType.destroyed_slime:
			ScoreController.Instance.ScoreModel.DestroyedSlime = amount;
			break;
		case QuestObjectiveType.jumped:
			ScoreController.Instance.ScoreModel.Jumped = amount;
			break;
		case QuestObjectiveType.double_jumped:
			ScoreController.Instance.ScoreModel.DoubleJumped = amount;
			break;
		case QuestObjectiveType.get_attackpowerUP:
			ScoreController.Instance.ScoreModel.GotAttackPowerUp = amount;
			break;
		case QuestObjectiveType.get_attackspeedUP:
			ScoreController.Instance.ScoreModel.GotAttackSpeedUp = amount;
			break;
		case QuestObjectiveType.get_berserk:
			ScoreController.Instance.ScoreModel.GotBerserk = amount;
			break;
		case QuestObjectiveType.get_lightning:
			ScoreController.Instance.ScoreModel.GotLighting = amount;
			break;
		case QuestObjectiveType.get_magnet:
			ScoreController.Instance.ScoreModel.GotMagnet = amount;
			break;
		case QuestObjectiveType.get_revival:
			ScoreController.Instance.ScoreModel.GotRevival = amount;
			break;
		case QuestObjectiveType.buy_revival:
			ScoreController.Instance.ScoreModel.RevivalUse = amount;
			break;
		case QuestObjectiveType.used_berserk:
			ScoreController.Instance.ScoreModel.BerserkUse = amount;
			break;
		default:
			break;
		}
	}

	/// <summary>
	/// Reads quest storage once per play. Every in-game objective of a unique quest that has not
	/// yet succeeded is registered as an achievement to track. Then the first in-game objective of
	/// the first activated quest becomes the single quest shown during play.
	/// </summary>
	private void PrepareQuestInfo () {
		// Prepare
		foreach (KeyValuePair<string, QuestContainer> kv in ModelManager.Instance.QuestStorage.QuestDictionary) {
			if (kv.Value.Type == QuestType.Unique) {
				if (kv.Value.QuestSucceed) {
					continue;
				}
				foreach (KeyValuePair<QuestObjectiveType, QuestContainer.QuestObjective> kv2 in kv.Value.Objective) {
					if (QuestContainer.IsForIngame(kv2.Key)) {
						long previousValue = 0L;
						// Saved progress is carried over only for objectives flagged to keep it
						// after game over; all others restart from 0 each play.
						if (kv.Value.QuestProgress.ContainsKey(kv2.Key) && kv2.Value.DontResetAfterGameOver) {
							previousValue = kv.Value.QuestProgress[kv2.Key].Value;
						}
						// Several quests can share one objective type, so each type holds a list.
						if (!this.achievementStatusDataContainer.ContainsKey(kv2.Key)) {
							this.achievementStatusDataContainer.Add(kv2.Key, new List<AchievementStatusData>{new AchievementStatusData(previousValue, kv.Value)});
						} else {
							this.achievementStatusDataContainer[kv2.Key].Add(new AchievementStatusData(previousValue, kv.Value));
						}
					}
				}
			}
		}
		Dictionary<string, QuestContainer> activatedQuestDictionary = ModelManager.Instance.QuestStorage.ActivatedQuestDictionary;
		if (activatedQuestDictionary != null) {
			foreach (KeyValuePair<string, QuestContainer> kv in activatedQuestDictionary) {
				foreach (KeyValuePair<QuestObjectiveType, QuestContainer.QuestObjective> kv2 in kv.Value.Objective) {
					if (QuestContainer.IsForIngame(kv2.Key)) {
						this.questDescription = kv.Value.Description;
						this.questObjectiveType = kv2.Key;
						this.questObjectiveTarget = kv2.Value.TargetValue;
						this.questObjectiveOrder = kv2.Value.order_type;
						if (kv.Value.QuestProgress.ContainsKey(questObjectiveType) && kv2.Value.DontResetAfterGameOver) {
							previousQuestProgress = kv.Value.QuestProgress[questObjectiveType].Value;
						}
						this.questContainer = kv.Value;
						if (kv.Value.Additional != null
						    && kv.Value.Additional.ContainsKey(QuestObjectiveType.stage)) {
							// Adding one converts the stage TargetValue to the one-based form that
							// is compared against ScoreModel.Stage+1 and shown in the stage-limit
							// text.
							this.stageLimitation = kv.Value.Additional[QuestObjectiveType.stage].TargetValue + 1L;
							this.stageLimitationOrder = kv.Value.Additional[QuestObjectiveType.stage].order_type;
						}
						this.shortQuestString = TextManager.Instance["Ingame.Quest.ObjectType." + this.questObjectiveType.ToString()];
						this.isQuestAvail = true;
						// Stops at the first match, so later objectives or activated quests are
						// never shown. If nothing matches, isQuestAvail stays false.
						return;
					}
				}
			}
		}
	}

	/// <summary>
	/// Acts only for the shown quest's objective type, or on the first call. The displayed value is
	/// the carried progress plus this play's count; for example, 30 carried and 12 counted shows 42
	/// against the target.
	/// </summary>
	private void UpdateQuestInfo (QuestObjectiveType typeToUpdate, bool isFirst) {
		if (typeToUpdate == this.questObjectiveType || isFirst) {
			if (this.isQuestAvail && this.questContainer != null) {
				long value = this.previousQuestProgress;
				if (this.questTypesCounter.ContainsKey(this.questObjectiveType)) {
					value += this.questTypesCounter[this.questObjectiveType];
				}
				string questString = this.shortQuestString;
				// Puts the stage condition, formatted with the one-based stage limit, in front of
				// the short text.
				if (stageLimitation != -1L) {
					if (this.stageLimitationOrder == QuestContainer.QuestObjectOrder.Equal) {
						questString = string.Format(TextManager.Instance["Ingame.Quest.StageLimitEqual"], this.stageLimitation) + " "
						+ questString ;
					} else if (this.stageLimitationOrder == QuestContainer.QuestObjectOrder.Less) {
						questString = string.Format(TextManager.Instance["Ingame.Quest.StageLimitLess"], this.stageLimitation) + " "
							+ questString ;
					} else if (this.stageLimitationOrder == QuestContainer.QuestObjectOrder.More) {
						questString = string.Format(TextManager.Instance["Ingame.Quest.StageLimitMore"], this.stageLimitation) + " "
							+ questString ;
					}
				}
				bool isSuccess = this.questContainer.CheckSucceed(this.questObjectiveType, value);
				VisualizationController.Instance.SetShortQuestText(questString, value, this.questObjectiveTarget, isSuccess);
				if (isSuccess) {
					AddAchievenmentSuccessMessage(this.questContainer);
					// Clearing isQuestAvail stops later updates from checking again and queuing
					// the same success alert twice.
					this.isQuestAvail = false;
				}
			}
		}
		if (isFirst) {
			// The long description is set once at init; it is null when no activated quest was
			// found.
			VisualizationController.Instance.SetLongQuestText(questDescription);
		}
	}

	private void UpdateAchievenmentInfo (QuestObjectiveType typeToUpdate) {
		if (this.achievementStatusDataContainer.ContainsKey(typeToUpdate)) {
			// For each tracked quest of this type, adds its saved progress to this play's count
			// and checks for success.
			foreach (AchievementStatusData data in this.achievementStatusDataContainer[typeToUpdate]) {
				long value = data.previousValue;
				if (this.questTypesCounter.ContainsKey(typeToUpdate)) {
					value += this.questTypesCounter[typeToUpdate];
				}
				if (data.questContainer.CheckSucceed(typeToUpdate, value)) {
					AddAchievenmentSuccessMessage(data.questContainer);
					// Removing an item while iterating invalidates the enumerator, so the loop
					// breaks right after. At most one quest of this type completes per call; the
					// others are checked on the next count.
					this.achievementStatusDataContainer[typeToUpdate].Remove(data);
					break;
				}
			}
		}
	}

	/// <summary>
	/// Queues the quest and starts the display coroutine only if none is running; a running
	/// coroutine picks up the new item in its loop.
	/// </summary>
	private void AddAchievenmentSuccessMessage (QuestContainer questContainer) {
		this.achievementSuccessQueue.Enqueue(questContainer);
		if (!this.isShowachievementSuccessMessage) {
			this.isShowachievementSuccessMessage = true;
			StartCoroutine(StartCoroutineAchievenmentSuccessMessage());
		}
	}

	/// <summary>
	/// Shows each queued alert for 3.2 seconds in turn. Items added in the meantime are shown
	/// before the flag is cleared.
	/// </summary>
	private IEnumerator StartCoroutineAchievenmentSuccessMessage () {
		while (achievementSuccessQueue.Count != 0) {
			QuestContainer questContainer = achievementSuccessQueue.Dequeue();
			VisualizationController.Instance.SetAlertVisibility (questContainer);
			yield return new WaitForSeconds(3.2f);
		}
		this.isShowachievementSuccessMessage = false;
	}

	/// <summary>
	/// Counts of quest type for this play.
	/// </summary>
	/// <returns>The of quest type for this play.</returns>
	/// <param name="questTypeToCheck">Quest type to check.</param>
	public int CountOfQuestTypeForThisPlay (QuestObjectiveType questTypeToCheck) {
		// -1 means the type was never counted this play, which is different from a count of 0.
		// Unlike the other public members, this does not call Init.
		if (!this.questTypesCounter.ContainsKey(questTypeToCheck)) {
			return -1;
		}
		return this.questTypesCounter[questTypeToCheck];
	}

}
