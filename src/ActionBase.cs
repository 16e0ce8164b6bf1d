/*
 * Drives a timed action through idle, optional delay, applying and cooling phases, with subclasses
 * supplying the effect in ProcessApplying and optionally ProcessStopping. ApplyAction checks the
 * guards and the target's required position, and ProcessApplyingAfter runs the effect now or after
 * a delay. A frame-counted timer then ends applying and starts cooling, and a second timer ends
 * cooling. The isApplying and isCooling flags block new applications while set, and Reset, called
 * from OnSpawned and OnDespawned, clears them along with the elapsed-time counters. Init runs once
 * per component, from Start, Reset or ApplyAction, whichever comes first.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ActionBase : MonoBehaviour
{
    [SerializeField]
    private bool isDebug;

    /// <summary>
    /// Filled from this GameObject in Init when not assigned.
    /// </summary>
    [SerializeField]
    protected ObjectActor ownerActor;
    /// <summary>
    /// Optional follow-up triggered by the base ProcessApplying; overrides that skip the base call
    /// never trigger it.
    /// </summary>
    [SerializeField]
    protected ActionBase subAction;
    [SerializeField]
    protected ObjectBoneAnimation subAnimation;
    [SerializeField]
    protected ObjectActorInteractive targetActor;
    /// <summary>
    /// Target's height minus the owner's, captured when ApplyAction receives a target; 0 when there
    /// is no owner.
    /// </summary>
    protected float relativeYWithTargetActor;
    [SerializeField]
    protected ObjectPhysics targetPhysics;
    /// <summary>
    /// Name of a global bool setting looked up in Init; when a carrier is returned, the effect runs
    /// only if its value differs from checkSettingIfNot.
    /// </summary>
    [SerializeField]
    private string globalSettingToCheck = string.Empty;
    [SerializeField]
    private bool checkSettingIfNot = false;
    private BoolCarrier globalSettingBoolCarrier;
    /// <summary>
    /// When false, ApplyAction does nothing, and a running application is not moved on to cooling.
    /// </summary>
    [SerializeField]
    private bool isAvail = true;

    [SerializeField]
    private EventTypeForAction eventType;
    [SerializeField]
    protected EventTargetRelativePosition requiredTargetPosition;

    private bool isApplying = false;
    private bool isCooling = false;
    /// <summary>
    /// Seconds the action stays applying after the effect runs; 0 goes straight to cooling.
    /// </summary>
    [SerializeField]
    private float applyingTime = 0;
    private float timeSinceApplying = 0;
    [SerializeField]
    private float delayBeforeApplying = 0;
    [SerializeField]
    private float cooltime = 0;
    /// <summary>
    /// Cooltime before bonuses, kept so switching the decrease off can restore it.
    /// </summary>
    private float originalCooltime = 0;
    private bool isCooltimeDecreaseOn = false;
    [SerializeField]
    private float timeSinceStopped = 0;
    /// <summary>
    /// Makes OnSpawned start a full cooldown, so the first application must wait cooltime seconds.
    /// </summary>
    [SerializeField]
    private bool shouldStartWithCooling;
	/// <summary>
	/// Blocks applications while the targetPhysics field reports following, except for ATTACKING
	/// actions.
	/// </summary>
	[SerializeField]
    protected bool disableWhenFollowing;

    protected bool isInited = false;

    #region Properties

    public ObjectActor OwnerActor
    {
        get
        {
            return ownerActor;
        }
    }

    public ObjectActorInteractive TargetActor
    {
        get
        {
            return targetActor;
        }
        set
        {
            targetActor = value;
        }
    }

    public ObjectPhysics TargetPhysics
    {
        get
        {
            return targetPhysics;
        }
    }

    public EventTypeForAction EventType
    {
        get
        {
            return eventType;
        }
    }

    public bool IsAvail
    {
        get
        {
            return isAvail;
        }
        set
        {
            isAvail = value;
        }
    }

    public bool IsApplying
    {
        get
        {
            return isApplying;
        }
    }

    public bool IsCooling
    {
        get
        {
            return isCooling;
        }
    }

    public float TimeSinceApplying
    {
        get
        {
            return timeSinceApplying;
        }
    }

    /// <summary>
    /// Fraction of the applying time elapsed: 0.5 s of 2 s gives 0.25. Returns 1 when applyingTime
    /// is 0.
    /// </summary>
    public float ApplyingCompleted
    {
        get
        {
            if (applyingTime == 0)
            {
                return 1;
            }
            return timeSinceApplying / applyingTime;
        }
    }

    public float DelayBeforeApplying
    {
        get
        {
            return delayBeforeApplying;
        }
        set
        {
            delayBeforeApplying = value;
        }
    }

    /// <summary>
    /// The setter keeps the raw value and applies the party cooltime multiplier when that bonus is
    /// active; the getter returns the result.
    /// </summary>
    public float CoolTime
    {
        get
        {
            return cooltime;
        }
        set
        {
            originalCooltime = value;
            if (Telreto.FxR.ModelManager.Instance.PartyStorage.IsActivatedParty(Telreto.FxR.PartyStorage.PartyBonusType.CooltimeDecrease))
            {
                cooltime = originalCooltime * Telreto.FxR.ModelManager.Instance.PartyStorage.Multiplied(Telreto.FxR.PartyStorage.PartyBonusType.CooltimeDecrease);
            }
            else
            {
                cooltime = originalCooltime;
            }
        }
    }

    /// <summary>
    /// Turning on halves the current cooltime once, and repeated true values do nothing; turning
    /// off recomputes it from originalCooltime through CoolTime. Example: raw 4 with a party
    /// multiplier of 0.8 gives 3.2, switching on gives 1.6, and switching off gives 3.2 again.
    /// </summary>
    public bool IsCooltimeDecrease
    {
        set
        {
            if (!isCooltimeDecreaseOn && value)
            {
                isCooltimeDecreaseOn = true;
                cooltime *= 0.5f;
            }
            if (!value)
            {
                isCooltimeDecreaseOn = false;
                CoolTime = originalCooltime;
            }
        }
    }

    public float TimeSinceStopped
    {
        get
        {
            return timeSinceStopped;
        }
    }

    /// <summary>
    /// Fraction of the cooldown elapsed, 1 when cooltime is 0; it reads 0 again once cooling ends,
    /// because StopCooling zeroes the counter.
    /// </summary>
    public float CoolCompleted
    {
        get
        {
            if (cooltime == 0)
            {
                return 1;
            }
            return timeSinceStopped / cooltime;
        }
    }
    #endregion

    #region Custom methods
    /// <summary>
    /// Base effect: triggers the optional sub-action and sub-animation. Overrides do their own work
    /// and call this to chain them.
    /// </summary>
    protected virtual void ProcessApplying()
    {
        if (subAction != null)
        {
            subAction.ApplyAction();
        }

        if (subAnimation != null)
        {
            subAnimation.StartAnimation();
        }
    }

    protected virtual void ProcessStopping()
    {
    }

    public virtual void LoadSettings(Telreto.FxR.SlotToActor slotToActor)
    {
    }
    #endregion

    #region MonoBehaviour
    private void Start()
    {
        Init();
    }

    protected virtual void Init()
    {
        if (isInited)
        {
            return;
        }

        // Set before Reset because Reset calls Init, which must hit this guard instead of
        // recursing.
        isInited = true;
        Reset();

        globalSettingBoolCarrier = SettingController.Instance.GetBoolCarrierWithName(globalSettingToCheck);
        if (ownerActor == null)
        {
            ownerActor = GetComponent<ObjectActor>();
        }
        if (targetPhysics == null)
        {
            targetPhysics = GetComponent<ObjectPhysics>();
        }
    }

    private void OnDespawned()
    {
        Reset();
    }

    private void OnSpawned()
    {
        Reset();

        // Reset has just cleared isCooling, so a cooldown only starts here when
        // shouldStartWithCooling is set.
        if (shouldStartWithCooling)
        {
            isCooling = true;
            StopCoolingAfter(cooltime);
        }
        else
        {
            isCooling = false;
        }
    }

    /// <summary>
    /// Clears the flags and elapsed counters; timer coroutines already running are not stopped
    /// here.
    /// </summary>
    protected virtual void Reset()
    {
        Init();
        timeSinceApplying = 0;
        timeSinceStopped = 0;

        isApplying = false;
        isCooling = false;
    }

    public void ApplyAction()
    {
        ApplyAction(null);
    }

    /// <summary>
    /// Ignored while applying, while cooling, or when not available. A target position requirement
    /// that fails leaves the action idle, so a later call can apply it.
    /// </summary>
    public void ApplyAction(ObjectActorInteractive target)
    {
        Init();

        if (isApplying || isCooling || !isAvail)
        {
            return;
        }

        // Uses the targetPhysics field, which Init fills from this GameObject; the cases below
        // read the target actor's physics through a local of the same name.
        if (disableWhenFollowing && targetPhysics != null && targetPhysics.IsFollowing && eventType != EventTypeForAction.ATTACKING)
        {
            return;
        }
        
        // Without a target, the stored targetActor and relativeYWithTargetActor keep their
        // previous values.
        if (target != null)
        {
            targetActor = target;
            if (ownerActor != null)
            {
                relativeYWithTargetActor = targetActor.transform.position.y - ownerActor.transform.position.y;
            }
            else
            {
                relativeYWithTargetActor = 0;
            }
        }

        isCooling = false;

        // A null target skips the position requirement, so the action is applied whatever
        // requiredTargetPosition says.
        if (target == null)
        {
            ProcessApplyingAfter(delayBeforeApplying);
        }
        else
        {
            switch (requiredTargetPosition)
            {
                case EventTargetRelativePosition.DONTCARE:
                    ProcessApplyingAfter(delayBeforeApplying);
                    break;
                case EventTargetRelativePosition.ON_GROUND:
                    if (targetActor != null)
                    {
                        ObjectPhysics targetPhysics = targetActor.GetComponent<ObjectPhysics>();
                        if (targetPhysics != null && targetPhysics.IsOnGround)
                        {
                            ProcessApplyingAfter(delayBeforeApplying);
                        }
                    }
                    break;
                case EventTargetRelativePosition.NOT_ON_GROUND:
                    if (targetActor != null)
                    {
                        ObjectPhysics targetPhysics = targetActor.GetComponent<ObjectPhysics>();
                        if (targetPhysics != null && !targetPhysics.IsOnGround)
                        {
                            ProcessApplyingAfter(delayBeforeApplying);
                        }
                    }
                    break;
                case EventTargetRelativePosition.NOT_RISING:
                    if (targetActor != null)
                    {
                        ObjectPhysics targetPhysics = targetActor.GetComponent<ObjectPhysics>();
                        if (targetPhysics != null && targetPhysics.YSpeed <= 0)
                        {
                            ProcessApplyingAfter(delayBeforeApplying);
                        }
                    }
                    break;
                case EventTargetRelativePosition.RISING:
                    if (targetActor != null)
                    {
                        ObjectPhysics targetPhysics = targetActor.GetComponent<ObjectPhysics>();
                        if (targetPhysics != null && targetPhysics.YSpeed > 0)
                        {
                            ProcessApplyingAfter(delayBeforeApplying);
                        }
                    }
                    break;
                case EventTargetRelativePosition.BELOW_THAN_OWNER:
                    if (targetActor != null)
                    {
                        if (targetActor.transform.position.y < ownerActor.transform.position.y)
                        {
                            ProcessApplyingAfter(delayBeforeApplying);
                        }
                    }
                    break;
                case EventTargetRelativePosition.SAME_AS_OWNER:
                    if (targetActor != null)
                    {
                        // Exact float comparison: only identical heights match.
                        if (targetActor.transform.position.y == ownerActor.transform.position.y)
                        {
                            ProcessApplyingAfter(delayBeforeApplying);
                        }
                    }
                    break;
                case EventTargetRelativePosition.UPPER_THAN_OWNER:
                    if (targetActor != null)
                    {
                        if (targetActor.transform.position.y > ownerActor.transform.position.y)
                        {
                            ProcessApplyingAfter(delayBeforeApplying);
                        }
                    }
                    break;
            }
        }
    }

    /// <summary>
    /// isApplying is set before any delay, so further ApplyAction calls are ignored while waiting.
    /// </summary>
    private void ProcessApplyingAfter(float after)
    {
        isApplying = true;
        if (after == 0)
        {
            // Skips the effect when the carrier's value equals checkSettingIfNot, for example
            // value false with checkSettingIfNot false; the applying and cooling timers still run.
            if (globalSettingBoolCarrier != null && ((!globalSettingBoolCarrier.value && !checkSettingIfNot) || (globalSettingBoolCarrier.value && checkSettingIfNot)))
            {
                //do not process applying
            }
            else
            {
                ProcessApplying();
            }
            StopApplyingAfter(applyingTime);
        }
        else
        {
            // Started by name so that AbortApplying can stop it with StopCoroutine on the same
            // string.
            StartCoroutine("ProcessApplyingAfterCoroutine", after);
        }
    }

    private IEnumerator ProcessApplyingAfterCoroutine(float after)
    {
        yield return new WaitForSeconds(after);
        if (globalSettingBoolCarrier != null && ((!globalSettingBoolCarrier.value && !checkSettingIfNot) || (globalSettingBoolCarrier.value && checkSettingIfNot)))
        {
            //do not process applying
        }
        else
        {
            ProcessApplying();
        }
        StopApplyingAfter(applyingTime);
    }

    /// <summary>
    /// Cancels only a pending delayed start; once the effect has run, the applying and cooling
    /// timers keep going.
    /// </summary>
    public void AbortApplying()
    {
        StopCoroutine("ProcessApplyingAfterCoroutine");
        isApplying = false;
    }

    private void StopApplyingAfter(float after)
    {
        // When unavailable, isApplying stays true and cooling never starts, so the action remains
        // blocked until Reset or AbortApplying.
        if (!isAvail)
        {
            return;
        }

        if (after == 0)
        {
            StopApplying();
        }
        else
        {
            StartCoroutine(StopApplyingAfterCoroutine(after));
        }
    }

    private IEnumerator StopApplyingAfterCoroutine(float after)
    {
        timeSinceApplying = 0;
        // Compares against the applyingTime field and steps once per frame; for example, 0.5 s at
        // 60 frames per second takes about 30 frames.
        while (timeSinceApplying < applyingTime)
        {
            timeSinceApplying += Time.deltaTime;
            yield return 1;
        }

        StopApplying();
    }

    /// <summary>
    /// Switches from applying to cooling and gives subclasses ProcessStopping before the cooldown
    /// starts.
    /// </summary>
    private void StopApplying()
    {
        isApplying = false;
        isCooling = true;
        ProcessStopping();
        StopCoolingAfter(cooltime);
    }

    private void StopCoolingAfter(float after)
    {
        if (after == 0)
        {
            StopCooling();
        }
        else
        {
            StartCoroutine(StopCoolingAfterCoroutine(after));
        }

    }

    private IEnumerator StopCoolingAfterCoroutine(float after)
    {
        timeSinceStopped = 0;
        // Reads the cooltime field each frame, so changing CoolTime or IsCooltimeDecrease during a
        // cooldown changes how long it lasts.
        while (timeSinceStopped < cooltime)
        {
            timeSinceStopped += Time.deltaTime;
            yield return 1;
        }

        StopCooling();
    }

    private void StopCooling()
    {
        isApplying = false;
        isCooling = false;
        timeSinceStopped = 0;
    }
    #endregion
}
