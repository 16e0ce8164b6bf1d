using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Telreto.FxR;

/// <summary>
/// Object actor.
/// </summary>
public class ObjectActor : MonoBehaviour {

	#region Private Variables (Link Related)
	[SerializeField]
	private bool isDebug;
	[SerializeField]
	private ObjectFacingDirection direction;
	[SerializeField]
	private bool isImmortal;

	/// <summary>
	/// The is dying.
	/// </summary>
	protected bool isDying;
	/// <summary>
	/// The is inited.
	/// </summary>
	protected bool isInited;
	/// <summary>
	/// The current H.
	/// </summary>
	[SerializeField]protected float currentHP;

	/// <summary>
	/// The max HP.
	/// </summary>
	[SerializeField]
	private float maxHP;
	private float originalMaxHP;
	[SerializeField]
	float onekillBonus;

	/// <summary>
	/// The dont check H.
	/// </summary>
	[SerializeField]
	bool dontCheckHP;

	/// <summary>
	/// The object life animation.
	/// </summary>
	[SerializeField]
	protected ObjectHUDAnimation objectLifeAnimation;
	
	/// <summary>
	/// The cached list of actions.
	/// </summary>
	protected List<ActionBase> cachedListOfActions;

	/// <summary>
	/// The cached list of always actions.
	/// </summary>
	protected List<ActionBase> cachedListOfAlwaysActions;
	/// <summary>
	/// The play animation.
	/// </summary>
	protected bool playAnimation = true;
	/// <summary>
	/// The cached list of animation.
	/// </summary>
	protected List<ObjectAnimation> cachedListOfAnimation;

	/// <summary>
	/// The destruction after dying time.
	/// </summary>
	public float destructionAfterDyingTime = 2f;

	/// <summary>
	/// The destruction after dying time for low specification.
	/// </summary>
	public float destructionAfterDyingTimeForLowSpecification = 0.5f;
	#endregion


	#region Properties
	/// <summary>
	/// Gets a value indicating whether this <see cref="ObjectActor"/> play animation.
	/// </summary>
	/// <value><c>true</c> if play animation; otherwise, <c>false</c>.</value>
	public bool PlayAnimation
	{
		get { return playAnimation; }
		set { playAnimation = value; }
	}
	

	public ObjectFacingDirection Direction
	{
		get { return direction; }
		set { direction = value; }
	}

	/// <summary>
	/// Gets a value indicating whether this <see cref="ObjectActor"/> is dying.
	/// </summary>
	/// <value><c>true</c> if this instance is dying; otherwise, <c>false</c>.</value>
	public bool IsDying
	{
		get { return isDying; }
	}
	/// <summary>
	/// Gets or sets the current H.
	/// </summary>
	/// <value>The current H.</value>
	public float CurrentHP {
		get {
			return currentHP;
		}
		set {
			currentHP = value;
		}
	}
	
	/// <summary>
	/// Gets or sets the max H.
	/// </summary>
	/// <value>The max H.</value>
	public float MaxHP {
		get {
			return maxHP;
		}
		set {
			maxHP = value;
		}
	}

	/// <summary>
	/// Gets or sets the original max H.
	/// </summary>
	/// <value>The original max H.</value>
	public float OriginalMaxHP {
		get {
			return originalMaxHP;
		}
		set {
			originalMaxHP = value;
		}
	}

	public float OnekillBonus
	{
		get{return onekillBonus;}
		set{onekillBonus = value;}
	}
	
	/// <summary>
	/// Gets the H p left ratio.
	/// </summary>
	/// <value>The H p left ratio.</value>
	public float HpLeftRatio
	{
		get
		{
			// A maxHP of zero gives 0 to avoid dividing by zero; a negative HP is clamped to 0,
			// but an HP above max is not capped.
			if(maxHP == 0)
			{
				return 0f;
			}
			float ratio = ((float)currentHP/(float)maxHP);
			if (ratio < 0f) 
			{
				return 0f;
			}
			return ratio;
		}
	}
	#endregion
	
	#region Message from unity
	private void Start()
	{
		Init();
	}
	private void Update()
	{
		// A dying actor skips always-actions, deadzone checks and HP checks, so Die is triggered
		// at most once from here.
		if(!isDying)
		{
			ProcessThingsDoneAlways();
			CheckDeadzone();
			if(!dontCheckHP)
			{
				CheckHP();
			}
		}
	}
	#endregion

	#region Public Functions (Tool Related)
	/// <summary>
	/// Init this instance.
	/// </summary>
	public virtual void Init()
	{
		if(isInited)
		{
			return;
		}
		
		// The flag is set before Reset, so calling Init again, as Born and Die do, never rebuilds
		// the caches.
		isInited = true;
		Reset();
	}

	/// <summary>
	/// Reset this instance.
	/// </summary>
	public void Reset()
	{
		RefreshAttachedActions();
		RefreshAttachedAnimation();

		// Restores full HP and clears the dying state; called on init, on despawn, and after slot
		// data changes maxHP.
		currentHP = maxHP;
		isDying = false;
	}
	#endregion
	#region Private Functions (Tool Related)
	private void ProcessThingsDoneAlways()
	{
		// cachedListOfAlwaysActions is built in RefreshAttachedActions, so Init must have run
		// before Update reaches this point.
		if(cachedListOfAlwaysActions.Count == 0)
		{
			return;
		}
		foreach(ActionBase action in cachedListOfAlwaysActions)
		{
			action.ApplyAction();
		}
	}

	/// <summary>
	/// Checks the deadzone.
	/// </summary>
	protected virtual void CheckDeadzone()
	{
		if(isImmortal)
		{
			return;
		}

		if(!isDying)
		{
			// Leaving the X or Y deadzone removes the actor with no dying actions or animations;
			// immortal actors never leave this way.
			if(ObjectController.Instance.ReachedXDeadZone(this))
			{
				ObjectController.Instance.RemoveObjectActor(this);
				isDying = true;
			}
			else if(ObjectController.Instance.ReachedYDeadZone(this))
			{
				ObjectController.Instance.RemoveObjectActor(this);
				isDying = true;
			}
		}
	}
	private void CheckHP()
	{
		if(currentHP <= 0)
		{
			Die (EventTypeForAction.DYING_ATTACKED);
		}
	}

	/// <summary>
	/// Refreshs the attached actions.
	/// </summary>
	public void RefreshAttachedActions()
	{
		// Takes a snapshot of the child actions; actions added later are not seen until this is
		// called again.
		cachedListOfActions = new List<ActionBase>(gameObject.GetComponentsInChildren<ActionBase>());
		cachedListOfAlwaysActions = new List<ActionBase>();
		foreach(ActionBase action in cachedListOfActions)
		{
			if(action.EventType == EventTypeForAction.ALWAYS)
			{
				cachedListOfAlwaysActions.Add(action);
			}
		}
	}

	/// <summary>
	/// Refreshs the attached animation.
	/// </summary>
	public void RefreshAttachedAnimation()
	{
		cachedListOfAnimation = new List<ObjectAnimation>(gameObject.GetComponentsInChildren<ObjectAnimation>());
	}
	#endregion
	#region Methods from SpawnPool
	void OnSpawned()
	{
		Born ();
	}

	void OnDespawned()
	{
		Reset ();
	}
	#endregion
	#region Methods from EventTypeForAction.ctios
	/// <summary>
	/// Born this instance.
	/// </summary>
	public void  Born()
	{
		Init();

		if(cachedListOfActions.Count != 0)
		{
			foreach(ActionBase action in cachedListOfActions)
			{
				if(action.EventType == EventTypeForAction.BORNING)
				{
					action.ApplyAction();
				}	
			}
		}

		if(cachedListOfAnimation.Count != 0 && playAnimation)
		{
			foreach(ObjectAnimation animation in cachedListOfAnimation)
			{
				if(animation.StartingEvent == EventTypeForAction.BORNING)
				{
					animation.StartAnimation();
				}
				if(animation.StopEvent == EventTypeForAction.BORNING)
				{
					animation.StopAnimation();
				}
			}
		}


		// Cleared last so the born events run for a pooled actor even if it still carries a dying
		// state.
		isDying = false;
	}

	/// <summary>
	/// Die the specified reason.
	/// </summary>
	/// <param name="reason">Reason.</param>
	public void Die (EventTypeForAction reason)
	{
		Init();
		if(isDying)
		{
			return;
		}

		// DYING_ANYWAY entries always fire; the DYING_* reason branches fire only when the entry's
		// event matches the given reason. Any other event type never fires here.
		if(cachedListOfActions.Count != 0)
		{
			foreach(ActionBase action in cachedListOfActions)
			{
				if(action.EventType == EventTypeForAction.DYING_ANYWAY)
				{
					action.ApplyAction();
				}
				else if(reason == action.EventType && reason == EventTypeForAction.DYING_ATTACKED)
				{
					action.ApplyAction();
				}
				else if(reason == action.EventType && reason == EventTypeForAction.DYING_BARRIER)
				{
					action.ApplyAction();
				}
				else if((reason == action.EventType && reason == EventTypeForAction.DYING_WALL) ||
				        (reason == action.EventType && reason == EventTypeForAction.DYING_FALL))
				{
					action.ApplyAction();
				}
			}
		}

		// The despawn delay waits for the longest death animation found.
		float timeLeftFromAnimation = 0f;

		if(cachedListOfAnimation.Count != 0 && playAnimation)
		{
			foreach(ObjectAnimation animation in cachedListOfAnimation)
			{
				if(animation.StartingEvent == EventTypeForAction.DYING_ANYWAY)
				{
					timeLeftFromAnimation = Mathf.Max(timeLeftFromAnimation,animation.CheckTimeLeft());
					animation.StartAnimation();
				}
				else if(reason == animation.StartingEvent && reason == EventTypeForAction.DYING_ATTACKED)
				{
					timeLeftFromAnimation = Mathf.Max(timeLeftFromAnimation,animation.CheckTimeLeft());
					animation.StartAnimation();
				}
				else if(reason == animation.StartingEvent && reason == EventTypeForAction.DYING_BARRIER)
				{
					timeLeftFromAnimation = Mathf.Max(timeLeftFromAnimation,animation.CheckTimeLeft());
					animation.StartAnimation();
				}
				else if((reason == animation.StartingEvent && reason == EventTypeForAction.DYING_WALL) ||
				        (reason == animation.StartingEvent && reason == EventTypeForAction.DYING_FALL))
				{
					timeLeftFromAnimation = Mathf.Max(timeLeftFromAnimation,animation.CheckTimeLeft());
					animation.StartAnimation();
				}

				if(animation.StopEvent == EventTypeForAction.DYING_ANYWAY)
				{
					animation.StopAnimation();
				}
				else if(reason == animation.StopEvent && reason == EventTypeForAction.DYING_ATTACKED)
				{
					animation.StopAnimation();
				}
				else if(reason == animation.StopEvent && reason == EventTypeForAction.DYING_BARRIER)
				{
					animation.StopAnimation();
				}
				else if((reason == animation.StopEvent && reason == EventTypeForAction.DYING_WALL) ||
				        (reason == animation.StopEvent && reason == EventTypeForAction.DYING_FALL))
				{
					animation.StopAnimation();
				}
			}
		}


		// Set only after the events have fired, yet before the despawn is scheduled, so a second
		// Die call returns early.
		isDying = true;

		// Adds the death-animation time to the post-death wait, which is 0.5 s in low-spec mode
		// and 2 s otherwise by default. For example, an animation of 1.2 s gives 3.2 s.
		float tmpDyingTime = (ModelManager.Instance.SettingStorage.IsLowsSecificationMode)? destructionAfterDyingTimeForLowSpecification: destructionAfterDyingTime;

		DespawnAfter(timeLeftFromAnimation + tmpDyingTime);
	}

	/// <summary>
	/// Dies the without events.
	/// </summary>
	public void DieWithOutEvents()
	{
		Init();
		if(isDying)
		{
			return;
		}

		// Removes the actor without any dying actions or animations and without waiting.
		isDying = true;
		ObjectController.Instance.RemoveObjectActor(this);
	}
	#endregion
	#region Despawn
	/// <summary>
	/// Despawns the after.
	/// </summary>
	/// <param name="after">After.</param>
	private void DespawnAfter(float after)
	{
		StartCoroutine(DespawnAfterCoroutine(after));
	}
	
	/// <summary>
	/// Despawns the after coroutine.
	/// </summary>
	/// <returns>The after coroutine.</returns>
	/// <param name="after">After.</param>
	private IEnumerator DespawnAfterCoroutine(float after)
	{
		yield return new WaitForSeconds(after);
		
		if(cachedListOfActions.Count != 0)
		{
			foreach(ActionBase action in cachedListOfActions)
			{
				if(action.EventType == EventTypeForAction.WILL_BE_DESPAWNED)
				{
					action.ApplyAction();
				}	
			}
		}

		if(cachedListOfAnimation.Count != 0 && playAnimation)
		{
			foreach(ObjectAnimation animation in cachedListOfAnimation)
			{
				if(animation.StartingEvent == EventTypeForAction.WILL_BE_DESPAWNED)
				{
					animation.StartAnimation();
				}
				if(animation.StopEvent == EventTypeForAction.WILL_BE_DESPAWNED)
				{
					animation.StopAnimation();
				}
			}
		}


		// Waits two end-of-frame points so the despawn actions and animations have started before
		// the actor is removed.
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		ObjectController.Instance.RemoveObjectActor(this);
	}
	#endregion
	#region Methods to override (Broadcasts)

	/// <summary>
	/// Becomes the idle.
	/// </summary>
	public void BecomeIdle()
	{
		if(isDying)
		{
			return;
		}
		
		if(cachedListOfActions.Count != 0)
		{
			foreach(ActionBase action in cachedListOfActions)
			{
				if(action.EventType == EventTypeForAction.IDLE)
				{
					action.ApplyAction();
				}	
			}
		}

		if(cachedListOfAnimation.Count != 0 && playAnimation)
		{
			foreach(ObjectAnimation animation in cachedListOfAnimation)
			{
				if(animation.StartingEvent == EventTypeForAction.IDLE)
				{
					animation.StartAnimation();
				}
				if(animation.StopEvent == EventTypeForAction.IDLE)
				{
					animation.StopAnimation();
				}
			}
		}

	}

	/// <summary>
	/// Broadcast the specified what and sendEvenAfterDeath.
	/// </summary>
	/// <param name="what">What.</param>
	/// <param name="sendEvenAfterDeath">If set to <c>true</c> send even after death.</param>
	public void BroadcastEvent(EventTypeForAction what, bool sendEvenAfterDeath)
	{
		// By default, events sent to a dying actor are dropped; sendEvenAfterDeath forces them
		// through.
		if(!sendEvenAfterDeath && isDying)
		{
			return;
		}
		
		if(cachedListOfActions.Count != 0)
		{
			foreach(ActionBase action in cachedListOfActions)
			{
				if(action.EventType == what)
				{
					action.ApplyAction();
				}	
			}
		}

		if(cachedListOfAnimation.Count != 0 && playAnimation)
		{
			foreach(ObjectAnimation animation in cachedListOfAnimation)
			{
				if(animation.StartingEvent == what)
				{
					animation.StartAnimation();
				}
				if(animation.StopEvent == what)
				{
					animation.StopAnimation();
				}
			}
		}

	}

	/// <summary>
	/// Aborts the actions.
	/// </summary>
	public void AbortActions()
	{

		foreach(ActionBase action in cachedListOfActions)
		{
			action.AbortApplying();
		}
	}

	/// <summary>
	/// Cooltimes the decrease.
	/// </summary>
	/// <param name="isDecrease">If set to <c>true</c> is decrease.</param>
	public void CooltimeDecrease(bool isDecrease)
	{
		if(cachedListOfActions.Count != 0)
		{
			foreach(ActionBase action in cachedListOfActions)
			{
				if(action.EventType == EventTypeForAction.ATTACKING)
				{
					// Only ATTACKING actions receive the cooltime flag.
					action.IsCooltimeDecrease = isDecrease;
				}	
			}
		}
	}
	#endregion
}
