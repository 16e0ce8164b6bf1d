/*
 * Applying sets the assigned AI's IsAvail flag to the configured value, skipping a missing AI.
 */
using UnityEngine;


public class ActionOnOffAI : ActionBase
{
	[SerializeField]
	private AIBase targetAI;

	[SerializeField]
	private bool targetValue;

	protected override void ProcessApplying()
	{
		if (targetAI != null)
		{
			targetAI.IsAvail = targetValue;
		}

		base.ProcessApplying();
	}
}
