/*
 * Applying turns gravity on or off for the target physics per the configured value.
 */
using UnityEngine;

public class ActionOnOffGravity : ActionBase
{
	[SerializeField]
	private bool targetValue;
	protected override void ProcessApplying()
	{
		if (targetPhysics != null)
		{
			targetPhysics.ShouldApplyGravity = targetValue;
		}

		base.ProcessApplying();
	}
}
