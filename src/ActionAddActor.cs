/*
 * Spawns copies of a prefab when the action is applied. ProcessApplying fires once at once and
 * schedules burstAmount-1 more shots on coroutines spaced intervalOfBurst apart. Each Fire spawns
 * multishotAmount actors at the owner's position plus initialPosition and gives each a velocity
 * from speedModifiers. ApplySettingsForSubGameObjects then sets each actor's auto-die delay and
 * follow target. Subclasses change what gets spawned by overriding AskGenerateObjectActor and add
 * their own settings by overriding ApplySettingsForSubGameObjects.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Telreto.FxR;

public class ActionAddActor : ActionBase
{
	[SerializeField]
	protected string targetPrefabName;
	protected string additionalVisualPath;

	[SerializeField]
	protected int multishotAmount = 1;
	
	[SerializeField]
	protected int burstAmount = 1;
	
	[SerializeField]
	protected float intervalOfBurst = 0.2f;
	
	[SerializeField]
	private Vector2 initialPosition = new Vector2();
	
	/// <summary>
	/// Counts Fire calls since the last ProcessApplying, which lets subclasses tell the first shot
	/// of a burst from later ones.
	/// </summary>
	protected int savedBurstAmount = 0;
	
	[SerializeField]
	protected List<Vector2> speedModifiers = new List<Vector2>();
	
	[SerializeField]
	protected bool shouldModifierResetAfterMultishot = true;
	
	/// <summary>
	/// Index into speedModifiers that carries across Fire calls when modifiers are not reset per
	/// multishot.
	/// </summary>
	private int savedMultishotIndex = 0;
	
	[SerializeField]
	private bool invertSpeedWhenMinusX = false;

	/// <summary>
	/// Lifetime pushed onto the spawned actors' "Die Automatically" action; -1 leaves their own
	/// delay untouched.
	/// </summary>
	protected float life = -1f;

	public string TargetPrefabName
	{
		get { return this.targetPrefabName; }
	}
	
	public Vector2 InitialPosition
	{
		get { return this.initialPosition; }
	}
	
	protected override void ProcessApplying ()
	{
		savedBurstAmount = 0;
		
		if (burstAmount == 1) {
			Fire();
		} else {
			Fire();
			// For burstAmount 3 and interval 0.2, shots go out at 0, 0.2 and 0.4 seconds. A
			// burstAmount of 0 or less still fires once.
			for(int i = 1; i < burstAmount; i++) {
				FireAfter(intervalOfBurst * i);
			}
		}
		base.ProcessApplying ();
	}
	
	private void FireAfter(float after) {
		StartCoroutine(FireAfterCoroutine(after, multishotAmount));
	}
	
	private IEnumerator FireAfterCoroutine(float after, int multishot) {
		yield return new WaitForSeconds(after);
		// A burst shot fires as many actors as the shot that began the burst, even after a
		// subclass has restored its own amount.
		int currentMultishotAmount = multishotAmount;
		multishotAmount = multishot;
		Fire();
		multishotAmount = currentMultishotAmount;
	}

	void OnDespawned ()
	{
		// Cancels pending burst shots so a despawned action does not fire later.
		base.StopAllCoroutines();
	}
	
	protected virtual void Fire() {
		for(int i = 0; i < multishotAmount; i++) {
			ObjectActor generatedObjectActor = AskGenerateObjectActor();
			// When spawning returns null nothing is set; when there is no owner, the spawned actor
			// keeps its own position and speed.
			if(generatedObjectActor != null && ownerActor != null) {
				generatedObjectActor.transform.position = new Vector3(this.ownerActor.transform.position.x + initialPosition.x, this.ownerActor.transform.position.y + initialPosition.y, generatedObjectActor.transform.position.z);
				
				ApplySettingsForSubGameObjects(generatedObjectActor);

				Vector2 modifier = Vector2.zero;
				// With no modifiers the spawned speed is zero. In loop mode, modifier i % Count is
				// used, so three modifiers with multishot 4 give indices 0, 1, 2, 0 on every Fire.
				if(speedModifiers.Count > 0) {
					//count based.
					if(!shouldModifierResetAfterMultishot) {
						// In count mode, three modifiers with multishot 2 give indices 0, 1, then
						// 2, 0, then 1, 2 over successive Fire calls.
						if(savedMultishotIndex >= speedModifiers.Count) {
							savedMultishotIndex = 0;
						}
						modifier = speedModifiers[savedMultishotIndex];
						savedMultishotIndex++;
					} else {
						//loop based.
						modifier = speedModifiers[i % speedModifiers.Count];
					}

					if(invertSpeedWhenMinusX) {
						// Mirrors the horizontal speed when this action sits left of x = 0.
						if(this.transform.position.x < 0) {
							modifier = new Vector2(-1 * modifier.x, modifier.y);
						}
					}
				}

				ObjectPhysics generatedPhysics = generatedObjectActor.GetComponent<ObjectPhysics>();
				if (generatedPhysics != null) {
					generatedPhysics.XSpeed = modifier.x;
					generatedPhysics.YSpeed = modifier.y;
				}
			}
		}
		// Incremented even when nothing was spawned.
		savedBurstAmount++;
	}
	
	//after everything except action processed, it processed.
	protected virtual void ApplySettingsForSubGameObjects(ObjectActor actorToUse) {
		//kill actor by action called "Die Automatically".
		ActionDie[] actionKillArray = actorToUse.GetComponentsInChildren<ActionDie>();
		// Only children named exactly "Die Automatically" are retimed; aborting and then
		// reapplying restarts their countdown with the new delay.
		foreach(ActionDie actionKill in actionKillArray) {
			if(actionKill != null) {
				if(actionKill.name != "Die Automatically") {
					continue;
				}
				
				if(this.life != -1) {
					actionKill.DelayBeforeApplying = this.life;
					actionKill.AbortApplying();
					actionKill.ApplyAction();
				}
			}
		}
		
		//follow target.
		ActionFollowTarget actionFollow = actorToUse.GetComponentInChildren<ActionFollowTarget>();
		if(actionFollow != null) {
			
			// The as-cast yields null when the owner is not an ObjectActorInteractive.
			actionFollow.TargetActor = this.ownerActor as ObjectActorInteractive;
			// The follow offset reuses the spawn offset, so the spawned actor keeps the place it
			// was spawned at relative to the owner.
			actionFollow.DistanceFromTarget = new Vector3(this.initialPosition.x, this.initialPosition.y, 0);
		}
	}

	protected virtual ObjectActor AskGenerateObjectActor() {
		return ObjectController.Instance.AddObjectActor(targetPrefabName);
	}
}
