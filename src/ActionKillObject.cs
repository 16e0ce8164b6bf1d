/*
 * After a set delay, calls OnAttacked with damage -1 and a fixed knockback on each active
 * interactive actor under the object controller whose layer matches a listed layer name.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ActionKillObject : ActionBase
{
	[SerializeField]
	private float delayTime;

	[SerializeField]
	private List<string> killLayerMask = new List<string>();

	protected override void ProcessApplying()
	{
		if (killLayerMask != null)
		{
			// Restarting the coroutine means repeated applications within the delay fire only
			// once, after the last one.
			StopAllCoroutines();
			StartCoroutine(KillObjectCoroutine(killLayerMask));
		}
	}

	private IEnumerator KillObjectCoroutine(List<string> layerMasks)
	{
		yield return new WaitForSeconds(delayTime);

		ObjectActorInteractive[] actors = ObjectController.Instance.gameObject.GetComponentsInChildren<ObjectActorInteractive>();
		Vector2 defaultKnockBackSize = new Vector2(10.0f, 30.0f);
		foreach (ObjectActorInteractive actor in actors)
		{
			if (actor.gameObject.activeInHierarchy == false)
			{
				continue;
			}

			foreach (string layerMask in layerMasks)
			{
				// An actor whose layer matches several listed names is hit once per match.
				if (actor.gameObject.layer == LayerMask.NameToLayer(layerMask))
				{
					actor.OnAttacked(-1, false, null, null, defaultKnockBackSize);
				}
			}
		}
	}
}
