/*
 * Base for AI components. Setting IsAvail starts or stops the AI, and while it is enabled Update
 * calls RunningAI every updatePeriod seconds, or every frame when the period is 0. Init fills in
 * missing actor and physics references from the same GameObject, once, before the first start or
 * stop.
 */
using UnityEngine;

public class AIBase : MonoBehaviour {
	[SerializeField]
	protected ObjectActor actor;
	
	[SerializeField]
	protected ObjectPhysics physics;
	
	private bool isInited = false;
	
	[SerializeField]
	private bool isAvail = false;

	private float updatePassed = 0f;
	
	//use 0 to exceed time branching
	[SerializeField]
	private float updatePeriod = 0.3f;

	public bool IsAvail
	{
		get { return this.isAvail; }
		set {
			// Only real transitions call the hooks. isAvail is written after StartAI or StopAI, so
			// those hooks still see the old value.
			if(!this.isAvail && value) {
				this.Init();
				this.StartAI();
			} else if(this.isAvail && !value) {
				this.Init();
				this.StopAI();
			}
			this.isAvail = value;
		}
	}

	protected virtual void Update ()
	{
		if(this.isAvail) {
			if(updatePeriod != 0) {
				updatePassed += Time.deltaTime;
				
				// The accumulator resets to 0 after each tick and drops the overshoot; e.g. with
				// period 0.3 and 0.2 s frames, ticks land at 0.4 s and 0.8 s.
				if(updatePassed > updatePeriod) {
					RunningAI();
					updatePassed = 0;
				}
			} else {
				RunningAI();
			}
		}
	}
	
	protected void Init() {
		// Guarded so lookups happen only once; references assigned in the inspector are kept.
		if(this.isInited) {
			return;
		}
		
		isInited = true;
		if(this.actor == null) {
			this.actor = this.GetComponent<ObjectActor>();
		}
		
		if(this.physics == null) {
			this.physics = this.GetComponent<ObjectPhysics>();
		}
	}
	
    protected virtual void StartAI ()
	{
		
	}

    protected virtual void RunningAI ()
	{
		
    }

	protected virtual void StopAI ()
	{
	}
}
