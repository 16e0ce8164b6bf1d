/*
 * Applying activates or deactivates the assigned game object per the configured value, skipping it
 * when unassigned.
 */
using UnityEngine;

public class ActionOnOffGameObject : ActionBase
{
	[SerializeField]
	private GameObject targetGameObject;

	[SerializeField]
	private bool targetValue;

	protected override void ProcessApplying()
	{
		if (targetGameObject != null)
		{
			targetGameObject.SetActive(targetValue);
		}

		base.ProcessApplying();
	}
}
