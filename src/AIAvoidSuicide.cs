/*
 * Drives a walking enemy's horizontal movement. The base class calls RunningAI now and then, and
 * it decides facing, dashing and attacking from the actor's x position, its hit points and the
 * hero's berserk state. Update then applies the resulting speed every frame once the spawn freeze
 * is over. Facing is stored on the actor and read back by ApplyMovement, which turns it into a
 * signed XSpeed. StartAI records the configured speed so that the attack branch and StopAI can
 * restore it after an attack sets it to zero.
 */
using UnityEngine;

public class AIAvoidSuicide : AIBase
{
	[SerializeField]
	private float speed = 5.0f;
	
	[SerializeField]
	private float freezeWhenBorn = 1.0f;
	
	private bool isDashing = false;
	private bool isAttacking = false;
	
	private float originalSpeed = 0.0f;
	
	[SerializeField]
	private bool shouldAddTileSpeed = false;

	[SerializeField]
	private bool turnWhenNear = false;

	[SerializeField]
	private bool turnRightWhenHurt = false;
	
	[SerializeField]
	private bool turnLeftWhenHurt = false;
	
	[SerializeField]
	private bool turnWhenRandom = false;
	
	[SerializeField]
	private bool dashWhenNear = false;

	[SerializeField]
	private bool attackWhenNear = false;
	
	/// <summary>
	/// Dashing triples the configured speed; e.g. speed 5 gives 15 while isDashing is set.
	/// </summary>
	private float ResultSpeed
	{
		get {
			if(this.isDashing) {
				return (speed * 3f);
			} else {
				return speed;
			}
		}
	}
	
	private float timeSinceBorn = 0.0f;
	
	/// <summary>
	/// Restarts the freeze timer when called, so the object waits freezeWhenBorn seconds again
	/// before it moves.
	/// </summary>
	void OnSpawned() {
		timeSinceBorn = 0f;
	}
	
	protected override void StartAI ()
	{
		// StopAI restores speed before the next start, so this capture does not record a zero left
		// over from an attack.
		originalSpeed = speed;
		RunningAI();
	}
	
	protected override void RunningAI ()
	{
		if(this.physics != null && this.actor != null) {
			// While the hero is berserk, every turning option is ignored and the actor is forced
			// to face left.
			if(!HeroController.Instance.HeroEffect.IsBerserk) {
				// Random.value above 0.9 gives roughly a one-in-ten chance per RunningAI tick of
				// reversing direction.
				if(turnWhenRandom && Random.value > 0.9f) {
					Turn();
				}
				
				if(turnWhenNear) {
					// Within the band 0 < x < 10 the actor faces right, with a 30% chance per tick
					// of broadcasting ATTACKING; elsewhere it faces left.
					if(0 < transform.position.x && this.transform.position.x < 10) {
						if(Random.value < 0.3f) {
							actor.BroadcastEvent(EventTypeForAction.ATTACKING, false);
						}
						Turn(ObjectFacingDirection.RIGHT);
					} else {
						Turn(ObjectFacingDirection.LEFT);
					}
				}
				
				// HpLeftRatio differs from 1 once any damage is taken; if both hurt flags are set,
				// the left turn runs last and wins.
				if(turnRightWhenHurt && this.actor.HpLeftRatio != 1) {
					Turn(ObjectFacingDirection.RIGHT);
				}
				
				if(turnLeftWhenHurt && this.actor.HpLeftRatio != 1) {
					Turn(ObjectFacingDirection.LEFT);
				}
			} else {
				Turn(ObjectFacingDirection.LEFT);
				
			}
			
			if(dashWhenNear) {
				if(0 < transform.position.x && this.transform.position.x < 15) {
					// The upward kick of 35 fires only on the first tick of a dash and only when
					// YSpeed is 0; isDashing stays true until the actor leaves the 0..15 band.
					if(!this.isDashing && !HeroController.Instance.HeroEffect.IsBerserk && this.physics.YSpeed == 0) {
						this.physics.YSpeed += 35;
					}
					this.isDashing = true;
				} else {
					this.isDashing = false;
				}
			}
			
			if(attackWhenNear) {
				// Once isAttacking is set, later ticks inside the 0..25 band take the else branch
				// and restore the original speed, so an attack halts the actor for about one
				// RunningAI period.
				if(0 < transform.position.x && this.transform.position.x < 25 && !this.isAttacking) {
					if(!HeroController.Instance.HeroEffect.IsBerserk && this.physics.YSpeed == 0) {
						speed = 0;
						Turn(ObjectFacingDirection.LEFT);
						actor.BroadcastEvent(EventTypeForAction.ATTACKING, false);
					}
					this.isAttacking = true;
				} else {
					speed = originalSpeed;
				}
			}
		}
	}
	
	protected override void Update ()
	{
		base.Update ();
		// Movement waits until the AI is enabled and freezeWhenBorn seconds have accumulated; the
		// timer advances only while movement is held back.
		if(IsAvail && timeSinceBorn >= freezeWhenBorn) {
			ApplyMovement();
		} else {
			timeSinceBorn += Time.deltaTime;
		}
	}
	
	protected virtual void ApplyMovement() {
		if(this.actor.Direction == ObjectFacingDirection.RIGHT) {
			this.physics.XSpeed = this.ResultSpeed;
			if(this.shouldAddTileSpeed) {
				// The tile speed is subtracted in both directions, so it shifts XSpeed the same
				// way whichever way the actor faces.
				this.physics.XSpeed -= TileController.Instance.TileResultSpeed;
			}
		} else {
			this.physics.XSpeed = this.ResultSpeed * -1;
			if(this.shouldAddTileSpeed) {
				this.physics.XSpeed -= TileController.Instance.TileResultSpeed;
			}
		}
	}
	
	void Turn()
	{
		if (this.actor.Direction == ObjectFacingDirection.LEFT) {
			Turn(ObjectFacingDirection.RIGHT);
		} else {
			Turn(ObjectFacingDirection.LEFT);
		}
	}
	
	/// <summary>
	/// A right turn is refused while the actor is at negative x, which leaves it facing left.
	/// </summary>
	void Turn(ObjectFacingDirection direction)
	{
		actor.Direction = direction;
		
		if (actor.Direction == ObjectFacingDirection.RIGHT) {
			if (actor.transform.position.x < 0) {
				actor.Direction = ObjectFacingDirection.LEFT;
			}
		}
	}
	
	protected override void StopAI ()
	{
		// Resets speed, velocity and both flags, so the next StartAI begins from a state that is
		// neither attacking nor dashing.
		speed = originalSpeed;
		this.physics.XSpeed = 0;
		isDashing = false;
		
		isAttacking = false;
	}
}
