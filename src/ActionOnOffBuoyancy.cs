/*
 * Applying sets the target physics' IsBuoyant flag to the configured value when a target exists.
 */
using UnityEngine;

public class ActionOnOffBuoyancy : ActionBase
{
	[SerializeField]
	private bool targetValue;

	protected override void ProcessApplying()
	{
		if (targetPhysics != null)
		{
			targetPhysics.IsBuoyant = targetValue;
		}

		base.ProcessApplying();
	}
}
