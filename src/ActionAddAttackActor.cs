/*
 * Spawns attack projectiles configured from a hero's weapon data. LoadSettings reads prefab,
 * effect, damage, critical, range and cooldown from a SlotToActor and picks a speed, lifetime and
 * collision shape for the prefab. ApplyLocalOption then turns the weapon and actor option lists,
 * plus party bonuses, into flags. When the action fires, ProcessApplying swaps in the multishot
 * and burst overrides only for the hero in first position. ApplySettingsForSubGameObjects copies
 * damage and flags onto every ActionGiveDamage of each spawned actor.
 */
using UnityEngine;
using System.Collections.Generic;
using Telreto.FxR;

public class ActionAddAttackActor : ActionAddActor
{
	//intermediate value
	[SerializeField]
	private int multishotOverrideWhenFirstPosition = -1;
	
	//intermediate value
	[SerializeField]
	private int burstOverrideWhenFirstPosition = -1;

	//intermediate value
	[SerializeField]
	private bool shouldConsiderBoneAnimation = false;
	[SerializeField]
	private ObjectBoneSystem boneSystem = null;
	
	/// <summary>
	/// Scale applied to the spawned actors' collision bounds and visuals; LoadSettings sets it per
	/// prefab.
	/// </summary>
	private Vector3 collisionScale = new Vector3(0, 0, 0);
	private bool isRightAlign = true;
	
	[SerializeField]
	private int damageOfAttack = 0;
	
	[SerializeField]
	private float critical = 0f;

	[SerializeField]
	private bool isPenetrating = false;

	[SerializeField]
	private bool isBarrier = false;

	[SerializeField]
	private bool isSuperKnockBack = false;

	[SerializeField]
	private bool isVanguard = false;
	//intermediate value
	private bool checkVanguard = false;

	[SerializeField]
	private bool isComboDamageBonus = false;

	[SerializeField]
	private bool isOneTurnKill = false;

	[SerializeField]
	private bool isCritical = false;

	[SerializeField]
	private List<string> strongerAgainstList = new List<string>();

	[SerializeField]
	private List<NameIntPair> killBonusList = new List<NameIntPair>();

	/// <summary>
	/// Extra cooldown seconds added when the weapon has the Burst option.
	/// </summary>
	private readonly float BURST_DELAY = 0.25f;
	
	public int DamageOfAttack
	{
		get { return this.damageOfAttack; }
		set { this.damageOfAttack = value; }
	}
	
	public override void LoadSettings (SlotToActor slotToActor)
	{
		base.LoadSettings (slotToActor);
		if (slotToActor != null) {
			string targetPrefabName = slotToActor.GetDictionaryString ("Weapon/PrefabName");
			
			// A missing or empty name keeps the current prefab.
			if (targetPrefabName != null && targetPrefabName != string.Empty) {
				this.targetPrefabName = targetPrefabName;
			}

			string additionalVisualPath = slotToActor.GetDictionaryString ("Weapon/AttackEffectName");
			
			if (additionalVisualPath != null && additionalVisualPath != string.Empty) {
				this.additionalVisualPath = additionalVisualPath;
			}
			
			this.damageOfAttack = (int)slotToActor.GetDictionaryFloat("Actor+Weapon/Attack");

			bool useBurst = false;
			List<string> optionList = slotToActor.GetDictionaryList ("Weapon/OptionList");
			// Find returns null when no entry matches, so useBurst is true only when "Burst" is
			// listed.
			if(optionList.Find(delegate(string param) {
				return param.Equals("Burst");
			}) != null) {
				useBurst = true;
			}

			// Cooldown is (base + burst delay) divided by Actor/Speed as a fraction of 100, then
			// clamped to 0.3..100; e.g. base 1.0 with Burst at speed 125 gives 1.25 / 1.25 = 1.0.
			float reCoolTime = ( slotToActor.GetDictionaryFloat("Weapon/Cooltime") + ( useBurst ? BURST_DELAY : 0f ) ) / ( slotToActor.GetDictionaryFloat("Actor/Speed") / 100 );
			this.CoolTime = Mathf.Clamp( reCoolTime , 0.3f, 100f );

			critical = slotToActor.GetDictionaryFloat("Weapon/Critical");

			float originRange = slotToActor.GetDictionaryFloat("Weapon/Range");
			float range = slotToActor.GetDictionaryFloat("Weapon/Range");
			// Range is scaled by the party multiplier when the RangeIncrease bonus is active;
			// originRange keeps the unscaled value.
			if(ModelManager.Instance.PartyStorage.IsActivatedParty(PartyStorage.PartyBonusType.RangeIncrease)) {
				range *= ModelManager.Instance.PartyStorage.Multiplied(PartyStorage.PartyBonusType.RangeIncrease);
			}
			
			// Attack_Gravity gets a 1 s lifetime and a launch velocity of (4 × range, 20); e.g.
			// range 5 gives (20, 20).
			if (this.targetPrefabName == "Attack_Gravity") {
				List<Vector2> speed = new List<Vector2>();
				speed.Clear();
				
				life = 1f;
				speed.Add(new Vector2( (range / life) * 4, (life * 5) * 4));
				
				this.speedModifiers = speed;
				
				collisionScale = new Vector3(1, 1, 1);
				isRightAlign = false;
			} else if(this.targetPrefabName == "Attack_Near") {
				
				// Attack_Near gets no velocity, a 0.3 s lifetime and a right-aligned hitbox
				// stretched along x to the range.
				List<Vector2> speed = new List<Vector2>();
				speed.Clear();
				
				life = 0.3f;
				
				this.speedModifiers = speed;
				
				collisionScale = new Vector3(range, 1, 1);
				isRightAlign = true;
			} else if(this.targetPrefabName == "Attack_Trace") {
				
				// Attack_Trace gets a fixed velocity of (2, 0.5) and a 2 s lifetime.
				List<Vector2> speed = new List<Vector2>();
				speed.Clear();
				
				life = 2;
				speed.Add(new Vector2( 2, 0.5f));
				
				this.speedModifiers = speed;
				
				collisionScale = new Vector3(1, 1, 1);
				isRightAlign = false;
			} else {
				
				// Other prefabs fly straight at 20 units/s, or at 30 when Weapon/DoubleSpeed is
				// exactly 1, and live for range divided by speed so they vanish at the range; e.g.
				// range 10 at 20 gives 0.5 s.
				List<Vector2> speed = new List<Vector2>();
				bool shouldDoubleSpeed = false;
				float isDoubleSpeed = slotToActor.GetDictionaryFloat("Weapon/DoubleSpeed");
				if(isDoubleSpeed == 1f) {
					shouldDoubleSpeed = true;
				}
				
				speed.Clear();
				if(shouldDoubleSpeed) {
					life = (range/30);
					speed.Add(new Vector2(30, 0));
				} else {
					life = (range/20);
					speed.Add(new Vector2(20, 0));
				}
				
				this.speedModifiers = speed;
				
				collisionScale = new Vector3(1, 1, 1);
				isRightAlign = false;
			}
			
			ApplyLocalOption(slotToActor);
		}
	}

	public void ApplyLocalOption(SlotToActor slotToActor) {
		// Every flag and list is reset first, so reloading a slot drops options from an earlier
		// weapon. The defaults of multishot 1 and burst 0 still fire one shot, because the base
		// fires once for any burst below 2.
		this.isPenetrating = false;
		this.burstOverrideWhenFirstPosition = 0;
		this.multishotOverrideWhenFirstPosition = 1;
		this.isBarrier = false;
		this.checkVanguard = false;
		this.isComboDamageBonus = false;
		this.isOneTurnKill = false;
		this.isSuperKnockBack = false;
		this.isCritical = false;
		strongerAgainstList.Clear();
		killBonusList.Clear();

		List<string> optionArr = new List<string>();

		if (slotToActor != null) {
			List<string> weaponOptionArr = slotToActor.GetDictionaryList("Weapon/OptionList");
			if (weaponOptionArr != null) {
				foreach (string addOption in weaponOptionArr) {
					// Both lists are prefixed with "Option_" and merged, so an option has the same
					// effect whether it comes from the weapon or the actor.
					optionArr.Add("Option_" + addOption);
				}
			}

			weaponOptionArr = slotToActor.GetDictionaryList("Actor/OptionList");
			if (weaponOptionArr != null) {
				foreach (string addOption in weaponOptionArr) {
					optionArr.Add("Option_" + addOption);
				}
			}
		}

		bool isInstaSkill = false;
		// Attack_Near ignores Multishot and Burst and always penetrates.
		if(this.targetPrefabName == "Attack_Near") {
			isInstaSkill = true;
		}

		foreach (string option in optionArr) {			
			if(option == "Option_Multishot" && !isInstaSkill) {
				multishotOverrideWhenFirstPosition = 3;

				// Adds two modifiers at 1.1x and 1.2x of the first, truncated to int before
				// scaling; e.g. (20, 0) adds (22, 0) and (24, 0), so three shots fly at different
				// speeds. This needs speedModifiers to already hold an entry from LoadSettings.
				speedModifiers.Add(new Vector2(((int)speedModifiers[0].x * 1.1f), ((int)speedModifiers[0].y * 1.1f)));            
				speedModifiers.Add(new Vector2(((int)speedModifiers[0].x * 1.2f), ((int)speedModifiers[0].y * 1.2f)));  

				//set Burst
			} else if(option == "Option_Burst" && !isInstaSkill) {
				
				burstOverrideWhenFirstPosition = 3;
			} else if(option == "Option_Penetration" || isInstaSkill) {
				this.isPenetrating = true;
			}
			
			// This chain is checked apart from the one above. Pickpocket and Recycle add kill
			// bonuses, and the four monster-type options add entries to strongerAgainstList.
			if(option == "Option_Barrier") {
				this.isBarrier = true;
			} else if(option == "Option_Pickpocket") {
				NameIntPair nameIntPair = new NameIntPair();
				nameIntPair.name = "Ruby";
				nameIntPair.value = 1;
				killBonusList.Add(nameIntPair);
			} else if(option == "Option_Recycle") {
				NameIntPair nameIntPair = new NameIntPair();
				nameIntPair.name = "RubyIfBarrier";
				nameIntPair.value = 10;
				killBonusList.Add(nameIntPair);
			} else if(option == "Option_Minion") {
				strongerAgainstList.Add("Option_Minion");
			} else if(option == "Option_Slime") {
				strongerAgainstList.Add("Option_Slime");
			} else if(option == "Option_Multileg") {
				strongerAgainstList.Add("Option_Multileg");
			} else if(option == "Option_Champion") {
				strongerAgainstList.Add("Option_Champion");
			} else if(option == "Option_Vanguard") {
				// Only a request: ProcessApplying decides isVanguard itself each time the action
				// fires.
				this.checkVanguard = true;
			} else if(option == "Option_ComboDamage") {
				this.isComboDamageBonus = true;
			} else if(option == "Option_OneTurnKill") {
				this.isOneTurnKill = true;
			} else if(option == "Option_SuperKnockBack") {
				this.isSuperKnockBack = true;
			} else if(option == "Option_Critical") {
				this.isCritical = true;
			}
		}

		// Party bonuses grant the same effects to every weapon; the Contains checks keep a type
		// from being added twice.
		if(ModelManager.Instance.PartyStorage.IsActivatedParty(PartyStorage.PartyBonusType.AllBarrier)) {
			this.isBarrier = true;
		}

		if(ModelManager.Instance.PartyStorage.IsActivatedParty(PartyStorage.PartyBonusType.AllMinion) && !this.strongerAgainstList.Contains("Option_Minion")) {
			this.strongerAgainstList.Add("Option_Minion");
		}

		if(ModelManager.Instance.PartyStorage.IsActivatedParty(PartyStorage.PartyBonusType.AllSlime) && !this.strongerAgainstList.Contains("Option_Slime")) {
			this.strongerAgainstList.Add("Option_Slime");
		}

		if(ModelManager.Instance.PartyStorage.IsActivatedParty(PartyStorage.PartyBonusType.AllMultileg) && !this.strongerAgainstList.Contains("Option_Multileg")) {
			this.strongerAgainstList.Add("Option_Multileg");
		}

		if(ModelManager.Instance.PartyStorage.IsActivatedParty(PartyStorage.PartyBonusType.AllChampion) && !this.strongerAgainstList.Contains("Option_Champion")) {
			this.strongerAgainstList.Add("Option_Champion");
		}

		
		if(isInstaSkill) {
			this.isPenetrating = true;
		}
	}

	
	//after everything except action processed, it processed.
	protected override void ApplySettingsForSubGameObjects (ObjectActor actorToUse)
	{
		//particle animation to expose visualization.

		ObjectParticleAnimation particleObject = actorToUse.GetComponentInChildren<ObjectParticleAnimation>();
		// Only particles whose lookup name is "Weapon/AttackEffectName" are reskinned; a running
		// animation is stopped before the weapon's effect is loaded and started.
		if(particleObject != null && particleObject.AnimationLookupName == "Weapon/AttackEffectName") {
			if(particleObject.AnimationName != null && particleObject.AnimationName != string.Empty) {
				particleObject.StopAnimation();
			}
			particleObject.AnimationName = this.additionalVisualPath;
			particleObject.LoadResource(null);
			particleObject.StartAnimation();
		}
		
		ActionGiveDamage[] damageArr = actorToUse.GetComponentsInChildren<ActionGiveDamage>();
		
		foreach(ActionGiveDamage giveDamage in damageArr) {
			giveDamage.Damage = this.damageOfAttack;
			giveDamage.IsPenetrating = this.isPenetrating;
			giveDamage.Critical = this.critical;
			giveDamage.KillBonusList = this.killBonusList;
			giveDamage.StrongerAgainstList = this.strongerAgainstList;
			giveDamage.IsVanguard = this.isVanguard;
			giveDamage.IsComboDamageBonus = this.isComboDamageBonus;
			giveDamage.IsOneTurnKill = this.isOneTurnKill;
			giveDamage.IsSuperKnockBack = this.isSuperKnockBack;
			giveDamage.IsOverPowerCritical = this.isCritical;
			// Damage components aimed at the Barrier layer are disabled unless the barrier flag is
			// set; every other component is explicitly enabled.
			if(!this.isBarrier && giveDamage.TargetLayerName == "Barrier") {
				giveDamage.IsAvail = false;
			} else {
				giveDamage.IsAvail = true;
			}
		}
		
		ObjectPhysics physics = actorToUse.GetComponentInChildren<ObjectPhysics>();
		if(physics != null) {
			// Collision and visual scale both use collisionScale, so Attack_Near's hitbox and
			// graphic stretch together.
			physics.SetCollisionBound(collisionScale, isRightAlign);
			physics.InterpolatedVisualization.localScale = collisionScale;
		}
		
		if(shouldConsiderBoneAnimation && boneSystem != null && boneSystem.ShouldChangePivotToKnee) {
			// Lowers the spawned actor by 0.5 when the bone system pivots at the knee.
			actorToUse.transform.position = new Vector3(actorToUse.transform.position.x, actorToUse.transform.position.y - 0.5f, actorToUse.transform.position.z);
		}
		
		// Base settings run last and apply the lifetime and follow target after the damage setup.
		base.ApplySettingsForSubGameObjects (actorToUse);
	}
	
	protected override ObjectActor AskGenerateObjectActor ()
	{
		return ObjectController.Instance.AddObjectActor(this.targetPrefabName);
	}

	protected override void ProcessApplying ()
	{
		int originMultishotAmount = multishotAmount;
		int originBurstAmount = burstAmount;
		// Overrides apply only to the hero in first position; other heroes fire with the
		// serialized amounts. Vanguard needs both first position and more than one active hero.
		if(this.ownerActor == HeroController.Instance.FirstHero) {
			multishotAmount = multishotOverrideWhenFirstPosition;
			burstAmount = burstOverrideWhenFirstPosition;
			
			if (this.checkVanguard && HeroController.Instance.ActiveHeroCount > 1) {
				this.isVanguard = true;
			} else {
				this.isVanguard = false;
			}
		} else {
			this.isVanguard = false;
		}

		base.ProcessApplying ();

		// Restored once base.ProcessApplying returns; delayed burst shots still use the overridden
		// multishot, because FireAfter captures it when the shot is scheduled.
		multishotAmount = originMultishotAmount;
		burstAmount = originBurstAmount;
	}
}
