/*
 * Knockback speed that switches the target's interaction with others off while applying and back
 * on when stopping, flipping the horizontal direction in some cases.
 */
using UnityEngine;

public class ActionKnockback : ActionAddSpeed
{
	[SerializeField]
	private float xPostionWhereInverse;

	[SerializeField]
	private bool checkHeroStatus = false;

	protected override void ProcessApplying()
	{
		if (targetPhysics != null)
		{
			targetPhysics.IsInteractingWithOthers = false;
		}

		base.ProcessApplying();
	}

	protected override void ProcessStopping()
	{
		if (targetPhysics != null)
		{
			targetPhysics.IsInteractingWithOthers = true;
		}

		base.ProcessStopping();
	}

	protected override void AddSpeed(Vector2 applyingSpeed)
	{
		// Flips x when the owner is left of xPostionWhereInverse, or when checkHeroStatus is set
		// and the hero is berserk; e.g. (5, 3) becomes (-5, 3).
		if (((ownerActor != null && ownerActor.transform.position.x < xPostionWhereInverse) || (checkHeroStatus && HeroController.Instance.HeroEffect.IsBerserk)))
		{
			base.AddSpeed(new Vector2(applyingSpeed.x * -1, applyingSpeed.y));
		}
		else
		{
			base.AddSpeed(applyingSpeed);
		}
	}
}
