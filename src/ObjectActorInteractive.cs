/*
 * Reacts to gameplay events for an actor that can jump, be hit and be knocked back. Most On...
 * handlers, unless the actor is dying, first fire the cached actions whose EventType matches the
 * event. Then, if playAnimation is on, they start or stop cached animations whose StartingEvent or
 * StopEvent matches it. OnAttacked adds damage, HP clamping, hit popups, score and gold on top of
 * that dispatch. Jump state lives in jumpCount, which IsJumpAvail, Jump, DoubleJump and OnLanding
 * all change, and movement goes to the sibling ObjectPhysics fetched in Init, which must run
 * before any member that reads it.
 */
using System;
using System.Collections.Generic;
using Telreto.FxR;
using UnityEngine;

public class ObjectActorInteractive : ObjectActor
{
	[SerializeField]
	private LayerMask layerMaskInteractable;
	
	/// <summary>
	/// Jumps allowed between landings; with the default of 2 that is one ground jump plus one air
	/// jump.
	/// </summary>
	[SerializeField]
    private int allowedJumpCount = 2;
	
	/// <summary>
	/// Jumps taken since the last landing: raised by Jump and DoubleJump, forced to 1 by
	/// IsJumpAvail when airborne with no jump yet, and reset to 0 by OnLanding.
	/// </summary>
	private int jumpCount = 0;
	
	/// <summary>
	/// World X threshold: while the actor stands left of it, OnKnockBack mirrors the horizontal
	/// part of the knockback.
	/// </summary>
	[SerializeField]
    private float knockBackInverseX;
	
	/// <summary>
	/// When set, knockback X is also mirrored whenever the hero is berserk, whatever the actor's
	/// position.
	/// </summary>
	[SerializeField]
    private bool knockBackCheckHeroStatus;
	
	/// <summary>
	/// Sibling ObjectPhysics fetched in Init; jump checks, tracking, knockback and the deadzone
	/// override all read or write it.
	/// </summary>
	private ObjectPhysics physicsForActor;
	
	/// <summary>
	/// When set, OnLanding idles the actor and turns off playAnimation after the landing handlers
	/// have run.
	/// </summary>
	private bool shouldSetDontPlayAfterLanding = false;
	
	/// <summary>
	/// Tag looked up in an attack's strongerAgainst list; a match doubles that hit's damage.
	/// </summary>
	[SerializeField]
    private string vulnerablePoint;
	
	/// <summary>
	/// Setting read when a kill happens during berserk: if true the score keeps full value,
	/// otherwise it is halved.
	/// </summary>
	private BoolCarrier isBerserkScoreBonus;

	#region Properties
	public LayerMask LayerMaskInteractable
	{
		get
		{
			return this.layerMaskInteractable;
		}
		set
		{
			this.layerMaskInteractable = value;
		}
	}

	public int JumpCount
	{
		get
		{
			return this.jumpCount;
		}
		set
		{
			this.jumpCount = value;
		}
	}

	/// <summary>
	/// Forwarded from the physics component, so it is only meaningful after Init has fetched
	/// physicsForActor.
	/// </summary>
	public Transform InterpolatedVisualization
	{
		get
		{
			return this.physicsForActor.InterpolatedVisualization;
		}
		
	}

	/// <summary>
	/// Decides whether one more jump may start, and may change jumpCount while doing so. With
	/// allowedJumpCount 2: on the ground with 0 jumps gives true; in the air with 1 gives true; on
	/// the ground with 1 gives false until OnLanding resets the count; at 2 or more gives false.
	/// </summary>
	public bool IsJumpAvail
	{
		get
		{
			this.Init();
			if (this.jumpCount < this.allowedJumpCount)
			{
				// A ground jump is only allowed when no jump has been counted yet.
				if (this.physicsForActor.IsOnGround && this.jumpCount == 0)
				{
					return true;
				}
				// Airborne after at least one jump: the remaining air jumps are allowed.
				if (!this.physicsForActor.IsOnGround && this.jumpCount > 0)
				{
					return true;
				}
				// Airborne with no jump taken, for example after walking off a ledge.
				if (!this.physicsForActor.IsOnGround && this.jumpCount == 0)
				{
					// The lost ground jump is counted as used, so the next JumpOrDoubleJump goes
					// to DoubleJump and, with a limit of 2, only one air jump remains.
					this.jumpCount = 1;
					return true;
				}
				return false;
			}
			return false;
		}
	}

	/// <summary>
	/// Attacks are refused while the physics component reports that it is following.
	/// </summary>
	public bool IsAttackAvail
	{
		get
		{
			if (this.physicsForActor.IsFollowing)
			{
				return false;
			}
			return true;
		}
	}

	/// <summary>
	/// Tracking is refused while the actor is against a wall.
	/// </summary>
	public bool IsTrackingAvail
	{
		get
		{
			this.Init();
			return !this.physicsForActor.IsOnWall;
		}
	}

	public bool ShouldSetDontPlayAfterLanding
	{
		get
		{
			return this.shouldSetDontPlayAfterLanding;
		}
		set
		{
			this.shouldSetDontPlayAfterLanding = value;
		}
	}
	
	#endregion Properties

	#region Methods

	#region unityEvents
	/// <summary>
	/// The component lookups run only while isInited is false, but base.Init is called on every
	/// call, so repeated Init calls are expected and cheap here.
	/// </summary>
	public override void Init()
	{
		if (!this.isInited)
		{
			this.physicsForActor = this.GetComponent<ObjectPhysics>();
			// Resolved once here and read later by OnAttacked when scoring a berserk kill.
			this.isBerserkScoreBonus = SettingController.Instance.GetBoolCarrierWithName("Option_BerserkScore");
		}
		base.Init();
	}
	#endregion unityEvents

	#region overrides
	/// <summary>
	/// Order matters: dying check, ATTACKED dispatch, knockback, damage and HP, popups, then score
	/// and gold only if HP reached 0. A dying actor ignores the hit entirely, knockback included.
	/// </summary>
	public virtual void OnAttacked(float damage, bool isCritical, List<string>strongerAgainst, List<NameIntPair> bonusWhenKilled, Vector2 knockBackDegree)
	{
		if (this.isDying)
		{
			return;
		}
		if (this.cachedListOfActions.Count != 0)
		{
			// ATTACKED actions fire on every hit; ATTACKED_CRITICAL actions fire only on a
			// critical hit. An action has a single EventType, so it fires at most once per hit.
			foreach (ActionBase action in this.cachedListOfActions)
			{
				if (action.EventType == EventTypeForAction.ATTACKED)
				{
					action.ApplyAction();
				}
				if (action.EventType == EventTypeForAction.ATTACKED_CRITICAL && isCritical)
				{
					action.ApplyAction();
				}
			}
		}
		// An animation whose start and stop events both match is started and then stopped in the
		// same pass.
		if (this.cachedListOfAnimation.Count != 0 && this.playAnimation)
		{
			foreach (ObjectAnimation animation in this.cachedListOfAnimation)
			{
				if (animation.StartingEvent == EventTypeForAction.ATTACKED)
				{
					animation.StartAnimation();
				}
				if (animation.StopEvent == EventTypeForAction.ATTACKED)
				{
					animation.StopAnimation();
				}
				if (animation.StartingEvent == EventTypeForAction.ATTACKED_CRITICAL && isCritical)
				{
					animation.StartAnimation();
				}
				if (animation.StopEvent == EventTypeForAction.ATTACKED_CRITICAL && isCritical)
				{
					animation.StopAnimation();
				}
			}
		}
		// Knockback is applied before damage, so even a killing hit pushes the actor.
		this.OnKnockBack(knockBackDegree);
		
		// A null strongerAgainst skips the lookup; a match turns 30 damage into 60.
		if (strongerAgainst != null && strongerAgainst.Contains(vulnerablePoint))
		{
			damage *= 2f;
		}
		
		// During the tutorial, hits before the second recorded kill deal a flat 100, replacing any
		// doubling above.
		if(TutorialController.Instance != null && TutorialController.Instance.IsTutorial) // for tutorial
		{
			if(ScoreController.Instance.ScoreModel.Kills < 2)
			{
				damage = 100f;
			}
		}
		
		float hpBefore = this.currentHP;
		// Negative damage acts as an instant kill: HP goes straight to 0, and the damage >= 0
		// check further down suppresses the number popup.
		if (damage < 0f)
		{
			this.currentHP = 0f;
		}
		else
		{
			this.currentHP -= damage;
		}
		// Overkill is clamped so HP never stays below 0; at HP 20, 35 damage leaves 0, not -15.
		if (this.currentHP < 0f)
		{
			this.currentHP = 0f;
		}
		// True only when a full-HP actor dies in one hit: MaxHP 50 and 60 damage gives true, while
		// 30 then 30 does not.
		bool isOneKill = hpBefore == this.MaxHP && this.currentHP == 0f;
		// While the hero is berserk the clash effect replaces both the one-kill and the damage
		// popups.
		if (this.objectLifeAnimation != null && HeroController.Instance.HeroEffect.IsBerserk)
		{
			this.objectLifeAnimation.ShowClash();
		}
		else
		{
			if (damage >= 0f && this.objectLifeAnimation != null)
			{
				if (isOneKill)
				{
					this.objectLifeAnimation.ShowOnekill(false);
				}
				// Low-spec mode skips damage numbers but still shows the one-kill effect.
				if (!Telreto.FxR.ModelManager.Instance.SettingStorage.IsLowsSecificationMode)
				{
					if (isCritical)
					{
						// The cast truncates, so 12.7 damage shows as 12.
						this.objectLifeAnimation.ShowHPChange((int)damage, true);
					}
					else
					{
						this.objectLifeAnimation.ShowHPChange((int)damage, false);
					}
				}
			}
		}
		// Score is MaxHP times the product of every multiplier that applies.
		if (this.currentHP == 0f)
		{
			float scoreMultiplier = 1f;
			if (isOneKill && HeroController.Instance.FirstHero != null)
			{
				scoreMultiplier *= HeroController.Instance.FirstHero.OnekillBonus;
			}
			if (HeroController.Instance.HeroEffect.IsBerserk)
			{
				// With the setting on, the berserk kill keeps full score; off or unresolved, it is
				// halved before the party berserk multiplier.
				if (this.isBerserkScoreBonus != null && this.isBerserkScoreBonus.value)
				{
					// no bonus
				}
				else
				{
					// half
				    scoreMultiplier *= 0.5f;
				}
			    scoreMultiplier *= Telreto.FxR.ModelManager.Instance.PartyStorage.Multiplied(Telreto.FxR.PartyStorage.PartyBonusType.BerserkScoreBonus);
			}
			
			if (Telreto.FxR.ModelManager.Instance.SettingStorage.hellModeActive)
			{
			    scoreMultiplier *= ScoreController.Instance.HellModeMultipleValue;
			}
			
			if (Telreto.FxR.ModelManager.Instance.PartyStorage.IsActivatedParty(Telreto.FxR.PartyStorage.PartyBonusType.KillScoreBonus))
			{
			    scoreMultiplier *= Telreto.FxR.ModelManager.Instance.PartyStorage.Multiplied(Telreto.FxR.PartyStorage.PartyBonusType.KillScoreBonus);
			}
			
			// Example: MaxHP 200, one-kill bonus 1.5, berserk with the setting off (0.5), party
			// berserk multiplier 1, no hell mode or kill party gives (int)(200 * 0.75) = 150.
			ScoreController.Instance.AddScore((int)(this.MaxHP * scoreMultiplier));
		}
		// Gold is only paid on a kill; a null list pays nothing.
		if (this.CurrentHP == 0f && bonusWhenKilled != null)
		{
			// check bonus
			foreach (NameIntPair bonus in bonusWhenKilled)
			{
				// Null entries are skipped. "Ruby" always pays its value, while "RubyIfBarrier"
				// pays only when this object sits on the "Barrier" layer.
				if (bonus != null && bonus.name.Equals("Ruby"))
				{
					ScoreController.Instance.AddGold(bonus.value);
				}
				else if (bonus != null && bonus.name.Equals("RubyIfBarrier") && base.gameObject.layer == LayerMask.NameToLayer("Barrier"))
				{
					ScoreController.Instance.AddGold(bonus.value);
				}
			}
		}
	}
	#endregion overrides

	#region animation triggers
	/// <summary>
	/// Same dispatch pattern, but actions receive the other actor cast with as, so it is null when
	/// that actor is not an ObjectActorInteractive.
	/// </summary>
	public void OnOtherEntering(ObjectActor otherActor)
	{
		if (this.isDying)
		{
			return;
		}
		if (this.cachedListOfActions.Count != 0)
		{
			foreach (ActionBase action in this.cachedListOfActions)
			{
				if (action.EventType == EventTypeForAction.OTHER_ENTERING)
				{
					action.ApplyAction(otherActor as ObjectActorInteractive);
				}
			}
		}
		if (this.cachedListOfAnimation.Count != 0 && this.playAnimation)
		{
			foreach (ObjectAnimation animation in this.cachedListOfAnimation)
			{
				if (animation.StartingEvent == EventTypeForAction.OTHER_ENTERING)
				{
					animation.StartAnimation();
				}
				if (animation.StopEvent == EventTypeForAction.OTHER_ENTERING)
				{
					animation.StopAnimation();
				}
			}
		}
	}

	/// <summary>
	/// Same as OnOtherEntering for each frame the other actor stays in contact, with the same
	/// null-on-cast rule.
	/// </summary>
	public void OnOtherStaying(ObjectActor otherActor)
	{
		if (this.isDying)
		{
			return;
		}
		if (this.cachedListOfActions.Count != 0)
		{
			foreach (ActionBase action in this.cachedListOfActions)
			{
				if (action.EventType == EventTypeForAction.OTHER_STAYING)
				{
					action.ApplyAction(otherActor as ObjectActorInteractive);
				}
			}
		}
		if (this.cachedListOfAnimation.Count != 0 && this.playAnimation)
		{
			foreach (ObjectAnimation animation in this.cachedListOfAnimation)
			{
				if (animation.StartingEvent == EventTypeForAction.OTHER_STAYING)
				{
					animation.StartAnimation();
				}
				if (animation.StopEvent == EventTypeForAction.OTHER_STAYING)
				{
					animation.StopAnimation();
				}
			}
		}
	}

	/// <summary>
	/// Same as OnOtherEntering when the other actor leaves, passing the cast actor or null.
	/// </summary>
	public void OnOtherExiting(ObjectActor otherActor)
	{
		if (this.isDying)
		{
			return;
		}
		if (this.cachedListOfActions.Count != 0)
		{
			foreach (ActionBase action in this.cachedListOfActions)
			{
				if (action.EventType == EventTypeForAction.OTHER_EXITING)
				{
					action.ApplyAction(otherActor as ObjectActorInteractive);
				}
			}
		}
		if (this.cachedListOfAnimation.Count != 0 && this.playAnimation)
		{
			foreach (ObjectAnimation animation in this.cachedListOfAnimation)
			{
				if (animation.StartingEvent == EventTypeForAction.OTHER_EXITING)
				{
					animation.StartAnimation();
				}
				if (animation.StopEvent == EventTypeForAction.OTHER_EXITING)
				{
					animation.StopAnimation();
				}
			}
		}
	}

	/// <summary>
	/// Dispatches FLOATING to actions and animations with no extra state change.
	/// </summary>
	public void OnFloating()
	{
		if (this.isDying)
		{
			return;
		}
		if (this.cachedListOfActions.Count != 0)
		{
			foreach (ActionBase action in this.cachedListOfActions)
			{
				if (action.EventType == EventTypeForAction.FLOATING)
				{
					action.ApplyAction();
				}
			}
		}
		if (this.cachedListOfAnimation.Count != 0 && this.playAnimation)
		{
			foreach (ObjectAnimation animation in this.cachedListOfAnimation)
			{
				if (animation.StartingEvent == EventTypeForAction.FLOATING)
				{
					animation.StartAnimation();
				}
				if (animation.StopEvent == EventTypeForAction.FLOATING)
				{
					animation.StopAnimation();
				}
			}
		}
	}

	/// <summary>
	/// Landing always resets jumpCount before the handlers run, so landing actions already see a
	/// fresh jump budget.
	/// </summary>
	public void OnLanding()
	{
		if (this.isDying)
		{
			return;
		}
		this.jumpCount = 0;
		if (this.cachedListOfActions.Count != 0)
		{
			foreach (ActionBase action in this.cachedListOfActions)
			{
				if (action.EventType == EventTypeForAction.LANDING)
				{
					action.ApplyAction();
				}
			}
		}
		if (this.cachedListOfAnimation.Count != 0 && this.playAnimation)
		{
			foreach (ObjectAnimation animation in this.cachedListOfAnimation)
			{
				if (animation.StartingEvent == EventTypeForAction.LANDING)
				{
					animation.StartAnimation();
				}
				if (animation.StopEvent == EventTypeForAction.LANDING)
				{
					animation.StopAnimation();
				}
			}
		}
		// Idling and clearing playAnimation here makes every later handler skip its animation
		// block until something turns playAnimation back on.
		if (this.shouldSetDontPlayAfterLanding)
		{
			this.BecomeIdle();
			this.playAnimation = false;
		}
	}

	/// <summary>
	/// Berserk start and end are dispatched like any other event; berserk also affects knockback
	/// direction and scoring through HeroController rather than through these calls.
	/// </summary>
	public void OnBerserkStart()
	{
		if (this.isDying)
		{
			return;
		}
		if (this.cachedListOfActions.Count != 0)
		{
			foreach (ActionBase action in this.cachedListOfActions)
			{
				if (action.EventType == EventTypeForAction.BERSERK_START)
				{
					action.ApplyAction();
				}
			}
		}
		if (this.cachedListOfAnimation.Count != 0 && this.playAnimation)
		{
			foreach (ObjectAnimation animation in this.cachedListOfAnimation)
			{
				if (animation.StartingEvent == EventTypeForAction.BERSERK_START)
				{
					animation.StartAnimation();
				}
				if (animation.StopEvent == EventTypeForAction.BERSERK_START)
				{
					animation.StopAnimation();
				}
			}
		}
	}

	public void OnBerserkEnd()
	{
		if (this.isDying)
		{
			return;
		}
		if (this.cachedListOfActions.Count != 0)
		{
			foreach (ActionBase action in this.cachedListOfActions)
			{
				if (action.EventType == EventTypeForAction.BERSERK_END)
				{
					action.ApplyAction();
				}
			}
		}
		if (this.cachedListOfAnimation.Count != 0 && this.playAnimation)
		{
			foreach (ObjectAnimation animation in this.cachedListOfAnimation)
			{
				if (animation.StartingEvent == EventTypeForAction.BERSERK_END)
				{
					animation.StartAnimation();
				}
				if (animation.StopEvent == EventTypeForAction.BERSERK_END)
				{
					animation.StopAnimation();
				}
			}
		}
	}
	
	/// <summary>
	/// Magnet start and end only dispatch; nothing here keeps magnet state.
	/// </summary>
	public void OnMagnetStart()
	{
		if (this.isDying)
		{
			return;
		}
		if (this.cachedListOfActions.Count != 0)
		{
			foreach (ActionBase action in this.cachedListOfActions)
			{
				if (action.EventType == EventTypeForAction.MAGNET_START)
				{
					action.ApplyAction();
				}
			}
		}
		if (this.cachedListOfAnimation.Count != 0 && this.playAnimation)
		{
			foreach (ObjectAnimation animation in this.cachedListOfAnimation)
			{
				if (animation.StartingEvent == EventTypeForAction.MAGNET_START)
				{
					animation.StartAnimation();
				}
				if (animation.StopEvent == EventTypeForAction.MAGNET_START)
				{
					animation.StopAnimation();
				}
			}
		}
	}

	public void OnMagnetEnd()
	{
		if (this.isDying)
		{
			return;
		}
		if (this.cachedListOfActions.Count != 0)
		{
			foreach (ActionBase action in this.cachedListOfActions)
			{
				if (action.EventType == EventTypeForAction.MAGNET_END)
				{
					action.ApplyAction();
				}
			}
		}
		if (this.cachedListOfAnimation.Count != 0 && this.playAnimation)
		{
			foreach (ObjectAnimation animation in this.cachedListOfAnimation)
			{
				if (animation.StartingEvent == EventTypeForAction.MAGNET_END)
				{
					animation.StartAnimation();
				}
				if (animation.StopEvent == EventTypeForAction.MAGNET_END)
				{
					animation.StopAnimation();
				}
			}
		}
	}

	/// <summary>
	/// Runs only while not dying, so the actor must already be out of its dying state for resurrect
	/// handlers to fire.
	/// </summary>
	public void OnResurrect()
	{
		if (this.isDying)
		{
			return;
		}
		if (this.cachedListOfActions.Count != 0)
		{
			foreach (ActionBase action in this.cachedListOfActions)
			{
				if (action.EventType == EventTypeForAction.RESURRECT)
				{
					action.ApplyAction();
				}
			}
		}
		if (this.cachedListOfAnimation.Count != 0 && this.playAnimation)
		{
			foreach (ObjectAnimation animation in this.cachedListOfAnimation)
			{
				if (animation.StartingEvent == EventTypeForAction.RESURRECT)
				{
					animation.StartAnimation();
				}
				if (animation.StopEvent == EventTypeForAction.RESURRECT)
				{
					animation.StopAnimation();
				}
			}
		}
	}

	/// <summary>
	/// Dispatches NEED_BUOYANCY; what counts as needing it is decided by the caller.
	/// </summary>
	public void OnNeedForBuoyancy()
	{
		if (this.isDying)
		{
			return;
		}
		if (this.cachedListOfActions.Count != 0)
		{
			foreach (ActionBase action in this.cachedListOfActions)
			{
				if (action.EventType == EventTypeForAction.NEED_BUOYANCY)
				{
					action.ApplyAction();
				}
			}
		}
		if (this.cachedListOfAnimation.Count != 0 && this.playAnimation)
		{
			foreach (ObjectAnimation animation in this.cachedListOfAnimation)
			{
				if (animation.StartingEvent == EventTypeForAction.NEED_BUOYANCY)
				{
					animation.StartAnimation();
				}
				if (animation.StopEvent == EventTypeForAction.NEED_BUOYANCY)
				{
					animation.StopAnimation();
				}
			}
		}
	}

	/// <summary>
	/// Scales the knockback by the physics weight and writes it as the new speed. It does not check
	/// isDying itself, and returns quietly if no physics component was found.
	/// </summary>
	public void OnKnockBack(Vector2 knockBackDegree)
	{
		
		
		if (this.physicsForActor == null)
		{
			return;
		}
		// Example: degree (2, 3) with weight 1.5 gives (3, 4.5).
		Vector2 v = knockBackDegree * this.physicsForActor.KnockBackWeight;
		// && binds tighter than ||, so this reads as (left of knockBackInverseX) or (hero check
		// enabled and hero berserk); either case mirrors X, turning (3, 4.5) into (-3, 4.5).
		if (this.gameObject != null && this.gameObject.transform.position.x < this.knockBackInverseX ||
		    this.knockBackCheckHeroStatus && HeroController.Instance.HeroEffect.IsBerserk)
		{
			this.AddSpeed(new Vector2(v.x * -1f, v.y));
		}
		else
		{
			this.AddSpeed(v);
		}
	}

	/// <summary>
	/// Attack-raise and cooltime-decrease start and end only dispatch their events; any stat change
	/// lives in the actions they trigger.
	/// </summary>
	public void OnAttackRaiseStart()
	{
		if (this.isDying)
		{
			return;
		}
		if (this.cachedListOfActions.Count != 0)
		{
			foreach (ActionBase action in this.cachedListOfActions)
			{
				if (action.EventType == EventTypeForAction.ATTACK_RAISE_START)
				{
					action.ApplyAction();
				}
			}
		}
		if (this.cachedListOfAnimation.Count != 0 && this.playAnimation)
		{
			foreach (ObjectAnimation animation in this.cachedListOfAnimation)
			{
				if (animation.StartingEvent == EventTypeForAction.ATTACK_RAISE_START)
				{
					animation.StartAnimation();
				}
				if (animation.StopEvent == EventTypeForAction.ATTACK_RAISE_START)
				{
					animation.StopAnimation();
				}
			}
		}
	}

	public void OnAttackRaiseEnd()
	{
		if (this.isDying)
		{
			return;
		}
		if (this.cachedListOfActions.Count != 0)
		{
			foreach (ActionBase action in this.cachedListOfActions)
			{
				if (action.EventType == EventTypeForAction.ATTACK_RAISE_END)
				{
					action.ApplyAction();
				}
			}
		}
		if (this.cachedListOfAnimation.Count != 0 && this.playAnimation)
		{
			foreach (ObjectAnimation animation in this.cachedListOfAnimation)
			{
				if (animation.StartingEvent == EventTypeForAction.ATTACK_RAISE_END)
				{
					animation.StartAnimation();
				}
				if (animation.StopEvent == EventTypeForAction.ATTACK_RAISE_END)
				{
					animation.StopAnimation();
				}
			}
		}
	}

	public void OnCooltimeDecreaseStart()
	{
		if (this.isDying)
		{
			return;
		}
		if (this.cachedListOfActions.Count != 0)
		{
			foreach (ActionBase action in this.cachedListOfActions)
			{
				if (action.EventType == EventTypeForAction.COOL_TIME_DECREASE_START)
				{
					action.ApplyAction();
				}
			}
		}
		if (this.cachedListOfAnimation.Count != 0 && this.playAnimation)
		{
			foreach (ObjectAnimation animation in this.cachedListOfAnimation)
			{
				if (animation.StartingEvent == EventTypeForAction.COOL_TIME_DECREASE_START)
				{
					animation.StartAnimation();
				}
				if (animation.StopEvent == EventTypeForAction.COOL_TIME_DECREASE_START)
				{
					animation.StopAnimation();
				}
			}
		}
	}

	public void OnCooltimeDecreaseEnd()
	{
		if (this.isDying)
		{
			return;
		}
		if (this.cachedListOfActions.Count != 0)
		{
			foreach (ActionBase action in this.cachedListOfActions)
			{
				if (action.EventType == EventTypeForAction.COOL_TIME_DECREASE_END)
				{
					action.ApplyAction();
				}
			}
		}
		if (this.cachedListOfAnimation.Count != 0 && this.playAnimation)
		{
			foreach (ObjectAnimation animation in this.cachedListOfAnimation)
			{
				if (animation.StartingEvent == EventTypeForAction.COOL_TIME_DECREASE_END)
				{
					animation.StartAnimation();
				}
				if (animation.StopEvent == EventTypeForAction.COOL_TIME_DECREASE_END)
				{
					animation.StopAnimation();
				}
			}
		}
	}

	/// <summary>
	/// Dispatches LIGHTNING with the usual dying guard.
	/// </summary>
	public void OnLightning()
	{
		if (this.isDying)
		{
			return;
		}
		if (this.cachedListOfActions.Count != 0)
		{
			foreach (ActionBase action in this.cachedListOfActions)
			{
				if (action.EventType == EventTypeForAction.LIGHTNING)
				{
					action.ApplyAction();
				}
			}
		}
		if (this.cachedListOfAnimation.Count != 0 && this.playAnimation)
		{
			foreach (ObjectAnimation animation in this.cachedListOfAnimation)
			{
				if (animation.StartingEvent == EventTypeForAction.LIGHTNING)
				{
					animation.StartAnimation();
				}
				if (animation.StopEvent == EventTypeForAction.LIGHTNING)
				{
					animation.StopAnimation();
				}
			}
		}
	}
	
	/// <summary>
	/// Unlike the other handlers it has no dying check, so explosion actions and animations still
	/// fire while the actor is dying.
	/// </summary>
	public void OnExplosion()
	{
		if (this.cachedListOfActions.Count != 0)
		{
			foreach (ActionBase action in this.cachedListOfActions)
			{
				if (action.EventType == EventTypeForAction.EXPLOSION)
				{
					action.ApplyAction();
				}
			}
		}
		if (this.cachedListOfAnimation.Count != 0 && this.playAnimation)
		{
			foreach (ObjectAnimation animation in this.cachedListOfAnimation)
			{
				if (animation.StartingEvent == EventTypeForAction.EXPLOSION)
				{
					animation.StartAnimation();
				}
				if (animation.StopEvent == EventTypeForAction.EXPLOSION)
				{
					animation.StopAnimation();
				}
			}
		}
	}

	/// <summary>
	/// Dispatches CHANGED_POSITION; callers decide when a move counts.
	/// </summary>
	public void OnChangedPosition()
	{
		if (this.isDying)
		{
			return;
		}
		if (this.cachedListOfActions.Count != 0)
		{
			foreach (ActionBase action in this.cachedListOfActions)
			{
				if (action.EventType == EventTypeForAction.CHANGED_POSITION)
				{
					action.ApplyAction();
				}
			}
		}
		if (this.cachedListOfAnimation.Count != 0 && this.playAnimation)
		{
			foreach (ObjectAnimation animation in this.cachedListOfAnimation)
			{
				if (animation.StartingEvent == EventTypeForAction.CHANGED_POSITION)
				{
					animation.StartAnimation();
				}
				if (animation.StopEvent == EventTypeForAction.CHANGED_POSITION)
				{
					animation.StopAnimation();
				}
			}
		}
	}

	/// <summary>
	/// Shield start, end and break each dispatch their own event; no shield state is kept on this
	/// class.
	/// </summary>
	public void OnShieldStart()
	{
		if (this.isDying)
		{
			return;
		}
		if (this.cachedListOfActions.Count != 0)
		{
			foreach (ActionBase action in this.cachedListOfActions)
			{
				if (action.EventType == EventTypeForAction.SHIELD_START)
				{
					action.ApplyAction();
				}
			}
		}
		if (this.cachedListOfAnimation.Count != 0 && this.playAnimation)
		{
			foreach (ObjectAnimation animation in this.cachedListOfAnimation)
			{
				if (animation.StartingEvent == EventTypeForAction.SHIELD_START)
				{
					animation.StartAnimation();
				}
				if (animation.StopEvent == EventTypeForAction.SHIELD_START)
				{
					animation.StopAnimation();
				}
			}
		}
	}

	public void OnShieldEnd()
	{
		if (this.isDying)
		{
			return;
		}
		if (this.cachedListOfActions.Count != 0)
		{
			foreach (ActionBase action in this.cachedListOfActions)
			{
				if (action.EventType == EventTypeForAction.SHIELD_END)
				{
					action.ApplyAction();
				}
			}
		}
		if (this.cachedListOfAnimation.Count != 0 && this.playAnimation)
		{
			foreach (ObjectAnimation animation in this.cachedListOfAnimation)
			{
				if (animation.StartingEvent == EventTypeForAction.SHIELD_END)
				{
					animation.StartAnimation();
				}
				if (animation.StopEvent == EventTypeForAction.SHIELD_END)
				{
					animation.StopAnimation();
				}
			}
		}
	}

	public void OnShieldBreak()
	{
		if (this.isDying)
		{
			return;
		}
		if (this.cachedListOfActions.Count != 0)
		{
			foreach (ActionBase action in this.cachedListOfActions)
			{
				if (action.EventType == EventTypeForAction.SHIELD_BREAK)
				{
					action.ApplyAction();
				}
			}
		}
		if (this.cachedListOfAnimation.Count != 0 && this.playAnimation)
		{
			foreach (ObjectAnimation animation in this.cachedListOfAnimation)
			{
				if (animation.StartingEvent == EventTypeForAction.SHIELD_BREAK)
				{
					animation.StartAnimation();
				}
				if (animation.StopEvent == EventTypeForAction.SHIELD_BREAK)
				{
					animation.StopAnimation();
				}
			}
		}
	}
	#endregion animation triggers

	/// <summary>
	/// Picks the jump kind from jumpCount alone; callers are expected to check IsJumpAvail first,
	/// which may have raised the count to 1 in the air.
	/// </summary>
	public void JumpOrDoubleJump()
	{
		if (this.jumpCount == 0)
		{
			this.Jump();
		}
		else
		{
			this.DoubleJump();
		}
	}

	/// <summary>
	/// Increments jumpCount without checking the limit and fires JUMPING handlers.
	/// </summary>
	private void Jump()
	{
		this.Init();
		if (!this.physicsForActor.IsFollowing)
		{
		}
		this.jumpCount++;
		if (this.cachedListOfActions.Count != 0)
		{
			foreach (ActionBase action in this.cachedListOfActions)
			{
				if (action.EventType == EventTypeForAction.JUMPING)
				{
					action.ApplyAction();
				}
			}
		}
		if (this.cachedListOfAnimation.Count != 0 && this.playAnimation)
		{
			foreach (ObjectAnimation animation in this.cachedListOfAnimation)
			{
				if (animation.StartingEvent == EventTypeForAction.JUMPING)
				{
					animation.StartAnimation();
				}
				if (animation.StopEvent == EventTypeForAction.JUMPING)
				{
					animation.StopAnimation();
				}
			}
		}
	}

	private void DoubleJump()
	{
		this.Init();
		// Refuses once the limit is reached, except while following, where the count keeps rising
		// past allowedJumpCount.
		if (!this.physicsForActor.IsFollowing && this.allowedJumpCount <= this.jumpCount)
		{
			return;
		}
		this.jumpCount++;
		if (this.cachedListOfActions.Count != 0)
		{
			foreach (ActionBase action in this.cachedListOfActions)
			{
				if (action.EventType == EventTypeForAction.DOUBLEJUMPING)
				{
					action.ApplyAction();
				}
			}
		}
		if (this.cachedListOfAnimation.Count != 0 && this.playAnimation)
		{
			foreach (ObjectAnimation animation in this.cachedListOfAnimation)
			{
				if (animation.StartingEvent == EventTypeForAction.DOUBLEJUMPING)
				{
					animation.StartAnimation();
				}
				if (animation.StopEvent == EventTypeForAction.DOUBLEJUMPING)
				{
					animation.StopAnimation();
				}
			}
		}
	}

	/// <summary>
	/// Fires every ATTACKING action and animation; cooldown handling inside ApplyAction belongs to
	/// each action.
	/// </summary>
	public void Attack()
	{
		this.Init();
		float longestCooldown = 0f;
		if (this.cachedListOfActions.Count != 0)
		{
			foreach (ActionBase action in this.cachedListOfActions)
			{
				if (action.EventType == EventTypeForAction.ATTACKING)
				{
					// Cooldowns stopped 0.3 seconds ago or less are left out of longestCooldown, which ends up
					// as the longest time left on any cooldown.
					if (action.IsCooling && action.TimeSinceStopped > 0.3f)
					{
						longestCooldown = Mathf.Max(action.CoolTime - action.TimeSinceStopped, longestCooldown);
					}
					action.ApplyAction();
				}
			}
		}
		if (this.cachedListOfAnimation.Count != 0 && this.playAnimation)
		{
			foreach (ObjectAnimation animation in this.cachedListOfAnimation)
			{
				if (animation.StartingEvent == EventTypeForAction.ATTACKING)
				{
					animation.StartAnimation();
				}
				if (animation.StopEvent == EventTypeForAction.ATTACKING)
				{
					animation.StopAnimation();
				}
			}
		}
	}
	
	/// <summary>
	/// While the physics is following, the base deadzone check is skipped entirely.
	/// </summary>
	protected override void CheckDeadzone()
	{
		if (this.physicsForActor != null)
		{
			if (this.physicsForActor.IsFollowing)
			{
				return;
			}
		}
		base.CheckDeadzone();
	}

	/// <summary>
	/// Replaces both speed components rather than summing them, so knockback overrides any current
	/// motion.
	/// </summary>
	private void AddSpeed(Vector2 applyingSpeed)
	{
		this.physicsForActor.XSpeed = applyingSpeed.x;
		this.physicsForActor.YSpeed = applyingSpeed.y;
	}
	#endregion Methods
}
