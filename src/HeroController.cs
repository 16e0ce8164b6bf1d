/*
 * Builds the hero party from inventory slots, keeps it in currentActiveHeroList with index 0 as
 * the leader that the others follow, and turns player input into buffered attack and jump
 * attempts. Each change to the party (a spawn, a death, a resurrection or a swap) rebuilds that
 * list and then reruns ResetPositionOfHeroes, ApplyHeroGlobalSettings on the new leader and
 * SetJumpingTargetList, so physics following, reserve-action targets and the camera stay in step.
 * heroInfoList holds the slot models, and NumberWhere maps a party position to its slot index.
 * Game over is reported to PhaseController from KillFromParty and from the per-frame
 * CheckAnyHeroDead.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using Telreto.FxR;

public class HeroController : MonoBehaviour
{
	public float interval = 80.0f;

	/// <summary>
	/// Slot models for the whole roster, replaced by GetSlotsToUse at start. Heroes are bound to
	/// entries by index, and the live party maps onto the tail of this list unless resurrected is
	/// set (see NumberWhere).
	/// </summary>
	[SerializeField]
	private List<SlotModel> heroInfoList = null;

	/// <summary>
	/// Per-party-index x and z targets for ResetPositionOfHeroes. The y value is never taken from
	/// here, and heroes past the end of this list keep their position.
	/// </summary>
	[SerializeField]
	private List<Vector3> postionsOfHeroes = null;	
	/// <summary>
	/// Live heroes with the leader first. AddToParty and KillFromParty replace this list with a
	/// newly built one instead of editing it, so anyone holding the old reference still sees the
	/// old order.
	/// </summary>
	[SerializeField]
	private List<ObjectActorInteractive> currentActiveHeroList = new List<ObjectActorInteractive>();

	/// <summary>
	/// While GenerateInitialHeroes spawns heroes this is min(Alive, slot count). Afterwards it is
	/// the full slot count, and resurrection fills the party up to it.
	/// </summary>
	private int currentMaxHeroesCount;
	/// <summary>
	/// Set by a booster resurrection through Resurrcted. It switches NumberWhere from the tail
	/// mapping to the reversed one.
	/// </summary>
	private bool resurrected;
	/// <summary>
	/// Index of the typical slot inside heroInfoList. It is shifted down for each earlier inventory
	/// slot that has no actor, because GetSlotsToUse leaves those slots out.
	/// </summary>
	private int heroInfoListTypicalIndex;

	/// <summary>
	/// Seconds an attack press stays pending while the leader cannot attack yet.
	/// </summary>
	[SerializeField]
	private float attemptBufferTimeForAttack = 0.1f;
	private float attemptBufferPassedForAttack;

	[SerializeField]
	private float attemptBufferTimeForJump = 0.1f;
	private float attemptBufferPassedForJump;

	/// <summary>
	/// Followers that JumpingTargetCoroutine makes jump one after another, aligned to the end of
	/// the array; see SetJumpingTargetList.
	/// </summary>
	private ObjectActorInteractive[] jumpingTargetList;

	[SerializeField]
	private CameraFollowingFirstCharacter cameraFollower;

	[SerializeField]
	private HeroEffect heroEffect;

	/// <summary>
	/// Cached by Instance and cleared in OnDestroy, so a later scene looks the object up again.
	/// </summary>
	private static HeroController instance;
	protected static string lookupName = "HeroController";

	/// <summary>
	/// Looks up the GameObject named lookupName and caches its component. Awake renames its own
	/// object to that name so the lookup finds it. When no such object exists it returns null and
	/// caches nothing.
	/// </summary>
	public static HeroController Instance {
		get {
			if (instance == null)
			{
				GameObject go = GameObject.Find(lookupName);
				if (go == null)
				{
					return null;
				}
				
				instance = go.GetComponent<HeroController>();
				return instance;
			}
			return instance;
		}
	}
	
	private void Awake() {
		gameObject.name = lookupName;
	}
	
	private void OnDestroy() {
		instance = null;
	}

	/// <summary>
	/// The party leader, or null when no hero is in the party.
	/// </summary>
	public ObjectActorInteractive FirstHero {
		get {
			if (ReferenceEquals(currentActiveHeroList, null)) {
				return null;
			}

			if (currentActiveHeroList.Count <= 0) {
				return null;
			}

			return currentActiveHeroList[0];
		}
	}

	/// <summary>
	/// Slot of the leader through NumberWhere(0). The guard repeats NumberWhere's own check, so the
	/// -1 result cannot reach the indexer here.
	/// </summary>
	public SlotModel FirstHeroSlotModel {
		get {
			if (ActiveHeroCount <= currentMaxHeroesCount && ActiveHeroCount > 0) {
				return heroInfoList[NumberWhere(0)];
			}
			return null;
		}
	}

	public SlotModel FirstSlotModel {
		get {
			return heroInfoList[0];
		}
	}
	
	/// <summary>
	/// Maps party position target to an index in heroInfoList. Normally the party fills the tail of
	/// the list: with max 4 and 2 alive, target 0 gives 4-2+0=2 and target 1 gives 3. After a
	/// booster resurrection it counts down from the active count: with 2 alive, target 0 gives 1
	/// and target 1 gives 0. It returns -1 when target is not below the active count or the party
	/// is larger than the max.
	/// </summary>
	private int NumberWhere(int target) {
		if (ActiveHeroCount <= currentMaxHeroesCount && ActiveHeroCount - target > 0) {
			if (resurrected) {
				return ActiveHeroCount - (target + 1);
			} else {
				return currentMaxHeroesCount - ActiveHeroCount + target;
			}
		}
		return -1;
	}

	public int ActiveHeroCount {
		get {
			if (ReferenceEquals(currentActiveHeroList, null)) {
				return 0;
			}

			return currentActiveHeroList.Count;
		}
	}

	/// <summary>
	/// true clears the flag and turns PlayAnimation on. false only sets
	/// ShouldSetDontPlayAfterLanding and leaves PlayAnimation as it is.
	/// </summary>
	public bool ShowHeroAnimation {
		set {
			foreach (ObjectActorInteractive hero in currentActiveHeroList) {
				if (value) {
					hero.ShouldSetDontPlayAfterLanding = false;
					hero.PlayAnimation = true;
				} else {
					hero.ShouldSetDontPlayAfterLanding = true;
				}
			}
		}
	}

	public int CurrentMaxHeroesCount {
		get {
			return this.currentMaxHeroesCount;
		}
	}

	public int OriginalMaxHeroesCount {
		get {
			return this.heroInfoList.Count;
		}
	}

	public bool Resurrcted {
		set {
			this.resurrected = value;
		}
	}

	public int HeroInfoListTypicalIndex {
		get {
			return this.heroInfoListTypicalIndex;
		}
		set {
			this.heroInfoListTypicalIndex = value;
		}
	}

	public float AttemptBufferTimeForJump {
		get {
			return this.attemptBufferTimeForJump;
		}
	}

	public HeroEffect HeroEffect {
		get {
			return this.heroEffect;
		}
	}

	/// <summary>
	/// When this holds, KillFromParty returns before touching any shield, evade or hero.
	/// </summary>
	public bool IsInvincible {
		get {
			if (heroEffect.ShouldBeInvincible || heroEffect.IsInvisible ||
					PhaseController.Instance.CurrentGamePhase == GamePhase.TIMEOVER ||
					PhaseController.Instance.CurrentGamePhase == GamePhase.TELEPORT ||
					PhaseController.Instance.CurrentGamePhase == GamePhase.FINAL) {
				return true;
			}
			return false;
		}
	}

	/// <summary>
	/// Does nothing while berserk is active. Otherwise it marks time as ended in SpeedController,
	/// stops effects, idles every hero and sets the stop-animation flag.
	/// </summary>
	public void StopHeroes() {
		if (!heroEffect.IsBerserk) {
			SpeedController.Instance.HasTimeEnd = true;
			heroEffect.StopEffects();
			Instance.BroadcastEffect(EventTypeForAction.IDLE);
			Instance.ShowHeroAnimation = false;
		}
	}

	public void MoveHeroes() {
		SpeedController.Instance.HasTimeEnd = false;
		Instance.ShowHeroAnimation = true;
	}

	/// <summary>
	/// Blinks in 0.25 s steps, so a duration of 1.0 gives 4 blinks and anything under 0.25 gives 0.
	/// Heroes without an ObjectBoneSystem are skipped.
	/// </summary>
	public void BlinkHeroes(float duration) {
		foreach (ObjectActorInteractive hero in currentActiveHeroList) {
			ObjectBoneSystem boneSystem = hero.GetComponentInChildren<ObjectBoneSystem>();
			if (boneSystem != null) {
				boneSystem.DoBlink(0.25f, (int)(duration / 0.25f));
			}
		}
	}
	
	public void CooltimeDecreaseHeroes(bool isCooltimeDecrease) {
		foreach (ObjectActorInteractive hero in currentActiveHeroList) {
			hero.CooltimeDecrease(isCooltimeDecrease);
		}
	}

	public void ChangedAlphaHeroes(float value) {
		foreach (ObjectActorInteractive hero in currentActiveHeroList) {
			ObjectBoneSystem boneSystem = hero.GetComponentInChildren<ObjectBoneSystem>();
			if (boneSystem != null) {
				boneSystem.DoChangedAlpah(value);
			}
		}
	}
	
	public void ChangedDieHeroes() {
		foreach (ObjectActorInteractive hero in currentActiveHeroList) {
			hero.BroadcastEvent(EventTypeForAction.DYING_BARRIER, true);
		}
	}
	
#region 게임 시작 

	/// <summary>
	/// Init is guarded, so another component may already have run it before Start. The time
	/// progress bar is hidden unless hell mode is active.
	/// </summary>
	private void Start() {
		Init();		
		if (!Telreto.FxR.ModelManager.Instance.SettingStorage.hellModeActive) {
			VisualizationController.Instance.HideTimeProgress();
		}
	}

	bool isInited = false;

	public void Init() {
		if (isInited) {
			return;
		}
		isInited = true;

		GenerateInitialHeroes();
		GenerateOutGameItem();
	}
	
	#endregion
	
	private void Update() {
		CheckAnyHeroDead();
	}
	
	/// <summary>
	/// Spawns the party in three passes: it creates every actor, binds each one to a slot, and then
	/// adds each one to the party. Because AddToParty prepends, the last actor added becomes the
	/// leader. Without revival use, actor i gets slot Count-i-1. With Alive 2 and 4 slots, actors 0
	/// and 1 get slots 3 and 2, actor 1 leads, and once the max becomes 4, NumberWhere(0) is
	/// 4-2+0=2, which matches the leader's slot.
	/// </summary>
	private void GenerateInitialHeroes() {
		
		List<ObjectActor> tempActorList = new List<ObjectActor>();
	
		heroInfoList = GetSlotsToUse();
		
		// Alive caps the starting party, so fewer heroes than slots can start.
		currentMaxHeroesCount = Mathf.Min(ScoreController.Instance.ScoreModel.Alive, heroInfoList.Count);
		
		for (int i = 0; i < currentMaxHeroesCount; i++) {
			ObjectActor heroActor = ObjectController.Instance.AddObjectActor("Hero");
			
			tempActorList.Add(heroActor);
		}
		
		for (int i = 0; i < currentMaxHeroesCount; i++) {
			ObjectActor heroActor = tempActorList[i];
			
			if (heroActor != null) {
				if (ScoreController.Instance.ScoreModel.RevivalUse != 0) {
					SetHeroObjectActor(heroInfoList, heroActor, i);
				} else {
					SetHeroObjectActor(heroInfoList, heroActor, heroInfoList.Count - i - 1);
				}
			}
		}
		
		for (int i = 0; i < currentMaxHeroesCount; i++) {
			if (tempActorList[i] != null) {
				ObjectActorInteractive actorInteractive = tempActorList[i] as ObjectActorInteractive;
				AddToParty(actorInteractive);
			}
		}
		
		SetJumpingTargetList();

		BroadcastEffect(EventTypeForAction.RESURRECT);
		BroadcastEffect(EventTypeForAction.EAT_RESURRECT_ITEM);
		
		// From here on, the heroes that were not spawned count as missing.
		// GenerateResurrectingHeroes can refill them, and NumberWhere maps the party onto the tail
		// of heroInfoList.
		currentMaxHeroesCount = heroInfoList.Count;
		
		// Starts the self-restarting party attack loop at position 1, the first follower.
		if (Telreto.FxR.ModelManager.Instance.PartyStorage.IsActivatedParty(Telreto.FxR.PartyStorage.PartyBonusType.PartyAttack)) {
			StartCoroutine(PartyAttackCoroutine(1));
		}

		HeroInfoListTypicalIndex = Telreto.FxR.ModelManager.Instance.UserDataStorage.Typical_Slot; 

		// Example: typical slot 3 with inventory slot 1 empty gives index 2.
		for (int i = 0; i < Telreto.FxR.ModelManager.Instance.InventoryStorage.SlotList.Count; i++) {
			if (i == Telreto.FxR.ModelManager.Instance.UserDataStorage.Typical_Slot) {
				break;
			}
			if (Telreto.FxR.ModelManager.Instance.InventoryStorage.SlotList[i].ActorModel == null) {
				HeroInfoListTypicalIndex--;
			}
		}
	}

	/// <summary>
	/// Applies item flags from GamePlayStorage through heroEffect. The three items are checked
	/// independently, so any combination can be active.
	/// </summary>
	private void GenerateOutGameItem() {
		if (Telreto.FxR.ModelManager.Instance.GamePlayStorage.MagnetItemApply) {
			heroEffect.ProcessStoreMagnet();
		}
		
		if (Telreto.FxR.ModelManager.Instance.GamePlayStorage.ShieldItemApply) {
			heroEffect.ProcessShield();
		}
		
		if (Telreto.FxR.ModelManager.Instance.GamePlayStorage.RubyplusItemApply) {
			heroEffect.ProcessRubyPlus();
		}
	}
	
	/// <summary>
	/// A booster resurrection first kills every hero without events, empties the list and sets
	/// resurrected, so the whole max count is refilled. Otherwise the number to create is the
	/// missing count plus the heroes still dying, capped by amount. A typical resurrection always
	/// creates one hero, and binds it to the typical slot when revival has been used. Other new
	/// actors get slot current-i-1: with max 4, 1 alive and amount 3, they get slots 2, 1 and 0,
	/// and the actor with slot 0 ends up leading.
	/// </summary>
	public void GenerateResurrectingHeroes(bool isBoosterResurrection, bool typicalResurrection, int amount) {
		if (isBoosterResurrection) {
			foreach (ObjectActorInteractive hero in currentActiveHeroList) {
				hero.DieWithOutEvents(); // currentActiveHeroList는 초기화되지 않음.
			}
			
			currentActiveHeroList.Clear();

			Resurrcted = true;
		}
		
		// 일어나는있는 중인 좀비를 모두 살림.
		int numberWillBeResurrected = currentMaxHeroesCount - ActiveHeroCount;
		// Dying heroes stay in the list, but each one also counts toward the number to create.
		foreach (ObjectActorInteractive hero in currentActiveHeroList) {
			if (hero.IsDying) {
				numberWillBeResurrected++;
			}
		}
		
		// With nothing to fill, no actor is created and no effect is broadcast.
		if (numberWillBeResurrected == 0) {
			return;
		}
		
		amount = Mathf.Min(numberWillBeResurrected, amount);
		if (typicalResurrection) {
			amount = 1;
		}
		
		List<ObjectActor> tempActorList = new List<ObjectActor>();
		
		int current = numberWillBeResurrected;
		
		for (int i = 0; i < amount; i++) {
			ObjectActor heroActor = ObjectController.Instance.AddObjectActor("Hero");
			
			tempActorList.Add(heroActor);
			
			if (ScoreController.Instance.ScoreModel.RevivalUse != 0) {
				if (typicalResurrection) {
					SetHeroObjectActor(heroInfoList, heroActor, HeroInfoListTypicalIndex);
				} else {
					SetHeroObjectActor(heroInfoList, heroActor, current - i - 1);
				}
			} else {
				SetHeroObjectActor(heroInfoList, heroActor, current - i - 1);
			}
		}
		
		for (int i = 0; i < amount; i++) {
			if (tempActorList[i] != null) {
				ObjectActorInteractive actorInteractive = tempActorList[i] as ObjectActorInteractive;
				AddToParty(actorInteractive);
			}
		}
		
		SetJumpingTargetList();
		
		// After prepending, the first amount entries are exactly the new heroes, and their master
		// clip is started.
		for (int i = 0; i < amount; i++) {
			ObjectBoneSystem boneSystem = currentActiveHeroList[i].GetComponentInChildren<ObjectBoneSystem>();
			boneSystem.PlayMasterClip();
		}
		
		BroadcastEffect(EventTypeForAction.RESURRECT);
		BroadcastEffect(EventTypeForAction.EAT_RESURRECT_ITEM);
		
		// Clears the hit-warning overlay with a fully transparent color after a booster
		// resurrection.
		if (isBoosterResurrection && VisualizationController.Instance != null) {
			VisualizationController.Instance.ShowHitWarning(false, new Color(0f, 0f, 0f, 0f));
		}
	}

	/// <summary>
	/// Ignores null and heroes already in the party. The new hero is moved onto the current leader,
	/// takes its vertical speed and jump count, and stops following, while the old leader starts
	/// following. The new hero's reserve actions target the old leader, because it becomes index 0
	/// and each hero's reserve actions target the one behind it.
	/// </summary>
	public void AddToParty(ObjectActorInteractive actor) {
		if (actor != null &&!currentActiveHeroList.Contains(actor)) {
			ObjectActorInteractive firstHero = FirstHero;
			
			if (firstHero != null) {
				actor.transform.position = firstHero.transform.position;
				
				ObjectPhysics currentPhysics = actor.GetComponent<ObjectPhysics>();
				ObjectPhysics firstHeroPhysics = firstHero.GetComponent<ObjectPhysics>();

				if (currentPhysics != null) {
					currentPhysics.IsFollowing = false;

					if (firstHeroPhysics != null) {
						currentPhysics.YSpeed = firstHeroPhysics.YSpeed;

						actor.JumpCount = firstHero.JumpCount;
					}
				}

				if (firstHeroPhysics != null) {
					firstHeroPhysics.IsFollowing = true;
				}
			}

			foreach (ActionJumpReserve actionJumpReserve in actor.GetComponentsInChildren<ActionJumpReserve>()) {
				actionJumpReserve.TargetActor = firstHero;
			}

			foreach (ActionAttackReserve actionAttackReserve in actor.GetComponentsInChildren<ActionAttackReserve>()) {
				actionAttackReserve.TargetActor = firstHero;
			}

			List<ObjectActorInteractive> newList = new List<ObjectActorInteractive>();
			newList.Add(actor);
			newList.AddRange(currentActiveHeroList);
			
			currentActiveHeroList = newList;

			// The new leader gets the global settings, in-game effects are stopped, and a short
			// invincibility follows.
			ResetPositionOfHeroes();
			if (currentActiveHeroList.Count != 0) {
				heroEffect.ApplyHeroGlobalSettings(currentActiveHeroList[0]);
			}
			heroEffect.StopEffects(HeroEffect.EffectType.IN_GAME_ALL);
			heroEffect.ProcessMiniInvincible();
		}
	}

	/// <summary>
	/// Reorders the party while positions, vertical speeds and jump counts stay tied to the party
	/// index rather than to the hero. The formation stays where it was and only who stands where
	/// changes. A plain swap exchanges the leader and the second hero, and a random one shuffles
	/// everyone. It does nothing with fewer than two heroes.
	/// </summary>
	public void ChangedPositionHeroes(bool isRandom) {
		if (ActiveHeroCount <= 1) {
			return;
		}

		Vector3[] orgPosition = new Vector3[ActiveHeroCount];
		float[] orgYSpeed = new float[ActiveHeroCount];
		int[] orgJumpCount = new int[ActiveHeroCount];
		for (int i = 0; i < ActiveHeroCount; i++) {
			orgPosition[i] = currentActiveHeroList[i].transform.position;
			orgJumpCount[i] = currentActiveHeroList[i].JumpCount;
			
			ObjectPhysics currentPhysics = currentActiveHeroList[i].GetComponent<ObjectPhysics>();
			currentPhysics.IsFollowing = false;
			orgYSpeed[i] = currentPhysics.YSpeed;

			foreach (ActionJumpReserve actionJumpReserve in currentActiveHeroList[i].GetComponentsInChildren<ActionJumpReserve>()) {
				actionJumpReserve.TargetActor = null;
			}
			
			foreach (ActionAttackReserve actionAttackReserve in currentActiveHeroList[i].GetComponentsInChildren<ActionAttackReserve>()) {
				actionAttackReserve.TargetActor = null;
			}
		}
		
		// The heroInfoList entries follow their heroes: orgSlots records each hero's slot before
		// the shuffle, and each new position gets the slot of whichever hero moved there, found by
		// that hero's index in orgOrder.
		if (isRandom) {
			List<ObjectActorInteractive> orgOrder = new List<ObjectActorInteractive>(currentActiveHeroList);
			SlotModel[] orgSlots = new SlotModel[ActiveHeroCount];
			for (int i = 0; i < ActiveHeroCount; i++) {
				orgSlots[i] = heroInfoList[NumberWhere(i)];
			}
			Shuffler.Shuffle(currentActiveHeroList);
			for (int i = 0; i < ActiveHeroCount; i++) {
				heroInfoList[NumberWhere(i)] = orgSlots[orgOrder.IndexOf(currentActiveHeroList[i])];
			}
		} else {
			ObjectActorInteractive temp = currentActiveHeroList[0];
			currentActiveHeroList[0] = currentActiveHeroList[1];
			currentActiveHeroList[1] = temp;
		
			// Only the first two active entries of heroInfoList are swapped for a plain swap; a
			// random shuffle reorders the slots above to follow the new party order.
			SlotModel slotTemp = heroInfoList[heroInfoList.Count - currentActiveHeroList.Count];
			// Count minus the active count is the leader's slot under the tail mapping. With 4
			// slots and 3 alive, entries 1 and 2 are exchanged.
			heroInfoList[heroInfoList.Count - currentActiveHeroList.Count] = heroInfoList[heroInfoList.Count - currentActiveHeroList.Count + 1];
			heroInfoList[heroInfoList.Count - currentActiveHeroList.Count + 1] = slotTemp;
		}
		
		// Every hero except the leader follows. Each hero's reserve actions target the hero behind
		// it at i+1, and the last hero's are left null.
		for (int i = 0; i < ActiveHeroCount; i++) {
			currentActiveHeroList[i].transform.position = orgPosition[i];
			currentActiveHeroList[i].JumpCount = orgJumpCount[i];

			ObjectPhysics currentPhysics = currentActiveHeroList[i].GetComponent<ObjectPhysics>();

			if (i != 0) {
				currentPhysics.IsFollowing = true;
			}

			currentPhysics.YSpeed = orgYSpeed[i];

			if (i != ActiveHeroCount - 1) {
				foreach (ActionJumpReserve actionJumpReserve in currentActiveHeroList[i].GetComponentsInChildren<ActionJumpReserve>()) {
					actionJumpReserve.TargetActor = currentActiveHeroList[i+1];
				}
				
				foreach (ActionAttackReserve actionAttackReserve in currentActiveHeroList[i].GetComponentsInChildren<ActionAttackReserve>()) {
					actionAttackReserve.TargetActor = currentActiveHeroList[i+1];
				}
			}
		}
		
		ResetPositionOfHeroes();

		heroEffect.ApplyHeroGlobalSettings(currentActiveHeroList[0]);
		heroEffect.StopEffects();
		heroEffect.ProcessMiniInvincible();
		
		SetJumpingTargetList();

		Instance.BroadcastEffect(EventTypeForAction.CHANGED_POSITION);
	}

	/// <summary>
	/// Damage is resolved in this order: invincibility ignores the hit, a shield absorbs it and
	/// breaks, and evade succeeds 10% of the time because Random.value*100 falls below 10 for a
	/// tenth of its range. Only if all of these fail does the leader die.
	/// </summary>
	public void KillFromParty(EventTypeForAction dieReason) {
		if (IsInvincible) {
			return;
		}
		
		if (heroEffect.IsShield) {
			heroEffect.ShieldBreak();
			return;
		}

		float random = UnityEngine.Random.value * 100;
		if (heroEffect.IsEvade && random < 10) {
			heroEffect.ShieldBreak();
			// A successful evade also calls ShieldBreak. Outside the PLAY phase it shows the
			// ignored HUD instead of the evade HUD.
			if (PhaseController.Instance.CurrentGamePhase != GamePhase.PLAY) {
				VisualizationController.Instance.ShowIgnoredHUD();
			} else {
				VisualizationController.Instance.ShowEvadeHUD();
			}
			
			return;
		}
		
		if (currentActiveHeroList.Count > 0) {
			BroadcastEffect(EventTypeForAction.BERSERK_END);
			
			// Passing false sets CanChangePlaying to true, so every bone system can switch clips
			// again.
			SetBoneAnimationPlayNewClipRestriction(false);
			
			ObjectActorInteractive firstHero = FirstHero;
			
			if (firstHero != null) {
				firstHero.Die(dieReason);
				// Self-explosion reacts only to barrier or attack deaths. Outside PLAY, or while
				// an explosion is already running, it only shows the ignored HUD.
				if (dieReason == EventTypeForAction.DYING_BARRIER || dieReason == EventTypeForAction.DYING_ATTACKED) {
					if (heroEffect.IsSelfExplosion) {
						if (PhaseController.Instance.CurrentGamePhase != GamePhase.PLAY ||
							Instance.HeroEffect.IsExplosion) {
							VisualizationController.Instance.ShowIgnoredHUD();
						} else {
							heroEffect.ProcessExplosion();
						}
					}
				}
			}
			
			// The second hero becomes the new leader, so it stops following, is put at the dead
			// leader's height, and drops its reserved actions.
			ObjectActorInteractive secondHero = null;
			if (currentActiveHeroList.Count > 1) {
				secondHero = currentActiveHeroList[1];
			}
			
			if (secondHero != null) {
				ObjectPhysics secondHeroPhysics = secondHero.GetComponent<ObjectPhysics>();
				
				if (secondHeroPhysics != null) {
					secondHeroPhysics.IsFollowing = false;
				}

				if (firstHero != null) {
					secondHero.transform.position = new Vector3(secondHero.transform.position.x, firstHero.transform.position.y, secondHero.transform.position.z);
				}				
				
				secondHero.AbortActions();
			}
			
			List<ObjectActorInteractive> newActiveList = new List<ObjectActorInteractive>();
			foreach (ObjectActorInteractive heroActor in currentActiveHeroList) {
				if (heroActor != firstHero) {
					newActiveList.Add(heroActor);
				}
			}
			
			currentActiveHeroList = newActiveList;

			// Each follower is put at the height of the hero ahead of it. The loop goes front to
			// back, so each one uses the y value that was just updated.
			for (int i = 1; i < currentActiveHeroList.Count; i++) {
				currentActiveHeroList[i].transform.position = new Vector3(currentActiveHeroList[i].transform.position.x, currentActiveHeroList[i-1].transform.position.y, currentActiveHeroList[i].transform.position.z);
				currentActiveHeroList[i].AbortActions();
			}

			ResetPositionOfHeroes();
			if (currentActiveHeroList.Count != 0) {
				heroEffect.ApplyHeroGlobalSettings(currentActiveHeroList[0]);
			}
			heroEffect.StopEffects();
			heroEffect.ProcessMiniInvincible();

			SetJumpingTargetList();
		}

		// Reached only when no protection applied, so the combo also stops when the party was
		// already empty.
		ScoreController.Instance.StopCombo();
		
		// An empty party ends the run with DIE_ALL, but only when PhaseController allows it. A
		// surviving party only plays the hit warning animation.
		if (currentActiveHeroList.Count == 0) {
			// 게임 오버 방지	
			if (PhaseController.Instance.IsNonPlayingStatusAvail) {
				PhaseController.Instance.endReason = EndReason.DIE_ALL;				
				PhaseController.Instance.SetGameOver();
				
				if (VisualizationController.Instance != null) {
					VisualizationController.Instance.ShowHitWarning(true, new Color(0.4f, 0.4f, 0.4f, 0.4f));
				}
			}
		} else {
			if (VisualizationController.Instance != null) {
				VisualizationController.Instance.ShowHitWarningAnimation(true);
			}
		}
	}
	
	/// <summary>
	/// Runs every frame. A hero that is dying or inactive in the hierarchy ends the run with
	/// DIE_FALL when PhaseController allows it. In hell mode, once score time is over and the hell
	/// phase is still NONE, berserk is stopped, tiles are changed and the hell-mode end runs.
	/// </summary>
	private void CheckAnyHeroDead() {
		foreach (ObjectActorInteractive hero in currentActiveHeroList) {
			if (hero.IsDying || !hero.gameObject.activeInHierarchy) {
				// 게임 오버 방지	
				if (PhaseController.Instance.IsNonPlayingStatusAvail) {
					PhaseController.Instance.endReason = EndReason.DIE_FALL;
					
					hero.BroadcastEvent(EventTypeForAction.DYING_ANYWAY, true);
					
					PhaseController.Instance.SetGameOver();
					
					if (VisualizationController.Instance != null) {
						VisualizationController.Instance.ShowHitWarning(true, new Color(0.4f, 0.4f, 0.4f, 0.4f));
					}
				}
			}
		}
		
		if (Telreto.FxR.ModelManager.Instance.SettingStorage.hellModeActive && ScoreController.Instance.IsTimeOver) {
			if (HellModeController.Instance.Phase == HellModeController.HellModePhase.NONE) {
				foreach (ObjectActorInteractive hero in currentActiveHeroList) {
					Instance.HeroEffect.StopBerserkNow();
					
					TileController.Instance.SetOnlyDecoNoHeightChange(true, false, 0f, true);

					PhaseController.Instance.endReason = EndReason.DIE_FALL;
					
					HellModeController.Instance.ProcessHellModeEnd();
				}
			}
		}
	}
	
	/// <summary>
	/// A null entry ends the method before the camera is retargeted.
	/// </summary>
	private void ResetPositionOfHeroes() {
		for (int i = 0; i < currentActiveHeroList.Count; i++) {
			if (currentActiveHeroList[i] == null) {
				return;
			}

			if (i < postionsOfHeroes.Count) {
				currentActiveHeroList[i].transform.position = new Vector3(postionsOfHeroes[i].x, currentActiveHeroList[i].transform.position.y, postionsOfHeroes[i].z);
			}
		}

		cameraFollower.ChangeTarget();
	}

	/// <summary>
	/// Leaves the actor unbound when it has no SlotToActor in its children or when the index is
	/// past the end of slotList.
	/// </summary>
	private void SetHeroObjectActor(List<SlotModel> slotList, ObjectActor heroActor, int index) {
		SlotToActor slotToActor = heroActor.gameObject.GetComponentInChildren<SlotToActor>();
		
		if (slotToActor != null) {
			if (index < slotList.Count)
			{
				slotToActor.ApplyModelInfo(slotList[index]);
			}
		}
	}
	
	#region  slot 가져오기
		
	/// <summary>
	/// An empty inventory yields the test hero list. Otherwise, inventory slots with an actor are
	/// kept, and any of them without a weapon is given the empty-slot weapon, which changes the
	/// inventory model itself. One friend slot is then appended as the last entry: the selected
	/// friend, else a random valid friend, else the instructor slot.
	/// </summary>
	public static List<SlotModel> GetSlotsToUse()
	{
		List<SlotModel> latestSlotList = null;
		
		List<SlotModel> modelSlotList = ModelManager.Instance.InventoryStorage.SlotList;

		if (modelSlotList.Count == 0) {
#region 비상시 영웅 생성
			latestSlotList = ResourceManager.Instance.LoadTestHeroModelList();
#endregion
		} else {
			latestSlotList = new List<SlotModel>();
#region 유저가 가지고 있는 슬롯 가져오기
			for (int i = 0; i < modelSlotList.Count; i++) {
				if (modelSlotList[i].ActorModel != null && modelSlotList[i].WeaponModel == null)
				{
					modelSlotList[i].WeaponModel = ResourceManager.Instance.LoadEmptySlotHeroModel().WeaponModel;
				}
				
				if (modelSlotList[i] != null
					&& modelSlotList[i].ActorModel != null
					&& modelSlotList[i].WeaponModel != null
					)
				{
					latestSlotList.Add(modelSlotList[i]);
				}
			}
#endregion

#region 친구 방문
			SlotModel friendSlot = null;
			
			FriendModel friend = null;
			if (Telreto.FxR.ModelManager.Instance.SettingStorage.SelectedFriend != null) {
				friend = Telreto.FxR.ModelManager.Instance.FriendsStorage[Telreto.FxR.ModelManager.Instance.SettingStorage.SelectedFriend];
			}
				
			if (friend != null) {
				friendSlot = friend.Slot;
			} else {
				IEnumerable<FriendModel> validFriends = Telreto.FxR.ModelManager.Instance.FriendsStorage.Friends.Where(n => n.IsValid);

				if (validFriends.Count() > 0) {
					friend = validFriends.ElementAt(Random.Range(0, validFriends.Count()));
					
					if (friend != null) {
						friendSlot = friend.Slot;
					}
				}
			}
			
			// The instructor slot is also used when the chosen friend has a null slot.
			if (friend == null || friend.Slot == null) {
				friendSlot = ResourceManager.Instance.LoadInstructorSlotHeroModel("B");
			}
			
			latestSlotList.Add(friendSlot);
		
#endregion
		}
		return latestSlotList;
	}
	
#endregion

#region 공격
	public void AttackInput() {
		if (currentActiveHeroList.Count <= 0) {
			return;
		}

		if (currentActiveHeroList[0] != null) {
			TryAttack();
		}
	}

	private void TryAttack() {
		StopCoroutine("TryAttackCoroutine");
		StartCoroutine(TryAttackCoroutine());
	}
	
	/// <summary>
	/// Checks every frame for up to attemptBufferTimeForAttack seconds, which is about 6 frames at
	/// 60 fps with the default 0.1. The leader attacks as soon as it can and berserk is off.
	/// Otherwise the press expires. It stops early if the party becomes empty.
	/// </summary>
	private IEnumerator TryAttackCoroutine() {
		attemptBufferPassedForAttack = 0f;
		
		while (attemptBufferPassedForAttack < attemptBufferTimeForAttack)
		{
			if (currentActiveHeroList.Count <= 0) {
				yield break;
			}
			
			if (currentActiveHeroList[0] != null && currentActiveHeroList[0].IsAttackAvail && !heroEffect.IsBerserk)
			{
				currentActiveHeroList[0].Attack();
				
				yield break;
			}
			
			attemptBufferPassedForAttack += Time.deltaTime;
			
			yield return 1;		// wait 1 frame...
		}
	} 

	public void OverrideAttack(ObjectActorInteractive actorToUse) {
		
	}

	/// <summary>
	/// Moves through the followers from start. Ranged heroes attack and are followed by a one-cycle
	/// wait, and melee heroes are skipped with no wait. While berserk, start does not advance but
	/// the wait still happens. When the position has no hero or a teleport is running, it waits a
	/// cycle and wraps start to 1 if it has run past the end. After the last follower it waits an
	/// extra cycle and wraps to 1. Each pass starts a new coroutine with the updated start.
	/// </summary>
	private IEnumerator PartyAttackCoroutine(int start) {
		if (NumberWhere(start) == -1 || PhaseController.Instance.CurrentGamePhase == GamePhase.TELEPORT) {	// 죽어있는 중이면
			yield return new WaitForSeconds(Telreto.FxR.ModelManager.Instance.PartyStorage.Cycle(Telreto.FxR.PartyStorage.PartyBonusType.PartyAttack));
			if (start >= currentActiveHeroList.Count) {
				start = 1;
			}
		} else { 
			if (heroInfoList[NumberWhere(start)].IsMeleeAttack) {	// 겁공인 경우
				// Skip
				start++;
			} else {	// 원거리인데
				if (!heroEffect.IsBerserk) {
					currentActiveHeroList[start].Attack();	
					start++;
				}
				yield return new WaitForSeconds(Telreto.FxR.ModelManager.Instance.PartyStorage.Cycle(Telreto.FxR.PartyStorage.PartyBonusType.PartyAttack));
			}
			
			if (start >= currentActiveHeroList.Count) {
				yield return new WaitForSeconds(Telreto.FxR.ModelManager.Instance.PartyStorage.Cycle(Telreto.FxR.PartyStorage.PartyBonusType.PartyAttack));
				start = 1;
			}
		}
		
		StartCoroutine(PartyAttackCoroutine(start));
	}
#endregion

#region 점프
	public void JumpInput() {
		if (currentActiveHeroList.Count <= 0) {
			return;
		}

		if (currentActiveHeroList[0] != null) {
			TryJump(0);
		}
	}
	
	private void TryJump(int target) {
		StopCoroutine("TryJumpCoroutine");
		StartCoroutine(TryJumpCoroutine(target));
	}
	
	/// <summary>
	/// The same buffer as the attack buffer, but for the hero at target and its IsJumpAvail. It
	/// stops early when the party has no hero at that index.
	/// </summary>
	private IEnumerator TryJumpCoroutine(int target) {
		attemptBufferPassedForJump = 0f;
		
		while (attemptBufferPassedForJump < attemptBufferTimeForJump)
		{
			if (currentActiveHeroList.Count <= target) {
				yield break;
			}

			if (currentActiveHeroList[target] != null && currentActiveHeroList[target].IsJumpAvail)
			{
				currentActiveHeroList[target].JumpOrDoubleJump();
				
				yield break;
			}
			
			attemptBufferPassedForJump += Time.deltaTime;
			
			yield return 1;		// wait 1 frame...
		}
	}
	
	/// <summary>
	/// Clears the array and then fills it from the end with the last heroes of the party, never
	/// including the leader. With max 4 (length 3) and party [L, A, B]: i=0 sets [2]=B, i=1 sets
	/// [1]=A, and at i=2 the party count 3 stops the loop, which leaves [null, A, B].
	/// </summary>
	private void SetJumpingTargetList() {
		if (jumpingTargetList == null || jumpingTargetList.Length != currentMaxHeroesCount - 1) {
			// Sized from the max, one entry per follower; a later change to the max count
			// resizes it.
			jumpingTargetList = new ObjectActorInteractive[currentMaxHeroesCount - 1];
		}
		
		for (int i = 0; i < jumpingTargetList.Length; i++) {
			jumpingTargetList[i] = null;
		}

		for (int i = 0; i < jumpingTargetList.Length; i++) {
			if (currentActiveHeroList.Count <= i + 1) {
				break;
			}
			jumpingTargetList[jumpingTargetList.Length - i - 1] = currentActiveHeroList[currentActiveHeroList.Count - i - 1];
		}
	}
	
	public void SetJumpingTarget(float delay) {
		StartCoroutine("JumpingTargetCoroutine", delay);
	}
	
	/// <summary>
	/// Walks the array front to back and waits delay before each follower that is not null. With
	/// [null, A, B] and a delay of 0.1, A jumps at 0.1 s and B at 0.2 s. The array can be refilled
	/// by SetJumpingTargetList during a wait, so each entry is checked again after the wait.
	/// </summary>
	private IEnumerator JumpingTargetCoroutine(float delay) {
		for (int i = 0; i < jumpingTargetList.Length; i++) {
			if (jumpingTargetList[i] != null) {
				yield return new WaitForSeconds(delay);
				if (jumpingTargetList[i] != null) {
					jumpingTargetList[i].JumpOrDoubleJump();
				}
			}
		}
	}
#endregion

#region 광폭화
	public void BerserkInput() {
		// Needs a berserk item left and no berserk use so far in this run's score model.
		if (ModelManager.Instance.GamePlayStorage.BerserkItmeLeft > 0 && ScoreController.Instance.ScoreModel.BerserkUse == 0) {
			ScoreController.Instance.UseStartBerserk();
			Instance.HeroEffect.ProcessBerserk();
		}
	}
#endregion
	
#region 순간이동
	public void TeleportInput() {
		// The cost is added to the money already spent this run, ScoreModel.MoneyUse, before it is
		// compared with the user's money. A cost of int.MaxValue blocks the teleport.
		if (PhaseController.Instance.CurrentGamePhase == GamePhase.PLAY && ModelManager.Instance.UserDataStorage.Money >= ScoreController.Instance.MoneyForTeleport + ScoreController.Instance.ScoreModel.MoneyUse && ScoreController.Instance.MoneyForTeleport != int.MaxValue) {
			ScoreController.Instance.UseMoneyForTeleport();
			PhaseController.Instance.SetTeleport();
		}
	}
	
	public void TeleportJumpStageInput() {
		// Allowed only in PLAY, while the current stage is below the best recorded stage and
		// crystals cover the cost, with the same int.MaxValue block as TeleportInput.
		if (PhaseController.Instance.CurrentGamePhase == GamePhase.PLAY &&
				ScoreController.Instance.ScoreModel.Stage < ModelManager.Instance.SettingStorage.UserRecord.BestStage &&
				OfflineManager.Instance.Crystal >= ScoreController.Instance.MoneyForBestTeleport &&
				ScoreController.Instance.MoneyForBestTeleport != int.MaxValue) {
			// A purchase and a use of best_teleport_jump are recorded through TDGAItem only when
			// CPIManager reports its init state as true.
			if (CPIManager.Instance.GetTalkingDataInitState()) {
				TDGAItem.OnPurchase("best_teleport_jump", 1, ScoreController.Instance.MoneyForBestTeleport);
				TDGAItem.OnUse("best_teleport_jump", 1);
			}
			ScoreController.Instance.UseMoneyForTeleportJumpStage();
			PhaseController.Instance.SetTeleportBestStage();
		}
	}	
#endregion

#region 보너스 특수효과 브로드캐스팅
	/// <summary>
	/// Passing true stops every hero's bone system from changing clips, and passing false allows it
	/// again.
	/// </summary>
	public void SetBoneAnimationPlayNewClipRestriction(bool to) {
		foreach (ObjectActorInteractive hero in currentActiveHeroList) {
			ObjectBoneSystem boneSystem = hero.GetComponentInChildren<ObjectBoneSystem>();
			if (boneSystem != null) {
				boneSystem.CanChangePlaying = !to;
			}
		}
	}
	
	/// <summary>
	/// Some events go only to the leader (magnet start, attack raise start, cooltime start, shield
	/// start, end and break, time item), and the rest go to every hero. An event in neither group
	/// does nothing. Magnet, attack raise and cooltime start only on the leader but end on every
	/// hero.
	/// </summary>
	public void BroadcastEffect(EventTypeForAction eventType) {
		if (FirstHero != null) {
			if (eventType == EventTypeForAction.MAGNET_START) {
				FirstHero.OnMagnetStart();
			} else if (eventType == EventTypeForAction.ATTACK_RAISE_START) {
				FirstHero.OnAttackRaiseStart();
			} else if (eventType == EventTypeForAction.COOL_TIME_DECREASE_START) {
				FirstHero.OnCooltimeDecreaseStart();
			} else if (eventType == EventTypeForAction.SHIELD_START) {
				FirstHero.OnShieldStart();
			} else if (eventType == EventTypeForAction.EAT_TIME_ITEM) {
				FirstHero.BroadcastEvent(EventTypeForAction.EAT_TIME_ITEM, false);
			} else if (eventType == EventTypeForAction.SHIELD_END) {
				FirstHero.OnShieldEnd();
			} else if (eventType == EventTypeForAction.SHIELD_BREAK) {
				FirstHero.OnShieldBreak();
			}
		}
		
		foreach (ObjectActorInteractive hero in currentActiveHeroList) {
			if (eventType == EventTypeForAction.BERSERK_START) {
				hero.OnBerserkStart();
			} else if (eventType == EventTypeForAction.BERSERK_END) {
				hero.OnBerserkEnd();
			} else if (eventType == EventTypeForAction.MAGNET_END) {
				hero.OnMagnetEnd();
			} else if (eventType == EventTypeForAction.IDLE) {
				hero.BecomeIdle();
			} else if (eventType == EventTypeForAction.RESURRECT) {
				hero.OnResurrect();
			} else if (eventType == EventTypeForAction.EAT_RESURRECT_ITEM) {
				hero.BroadcastEvent(EventTypeForAction.EAT_RESURRECT_ITEM, false);
			} else if (eventType == EventTypeForAction.ATTACK_RAISE_END) {
				hero.OnAttackRaiseEnd();
			} else if (eventType == EventTypeForAction.COOL_TIME_DECREASE_END) {
				hero.OnCooltimeDecreaseEnd();
			} else if (eventType == EventTypeForAction.LIGHTNING) {
				hero.OnLightning();
			} else if (eventType == EventTypeForAction.CHANGED_POSITION) {
				hero.OnChangedPosition();
			} else if (eventType == EventTypeForAction.EXPLOSION) {
				hero.OnExplosion();
			}
		}
	}
#endregion
}
