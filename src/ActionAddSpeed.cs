/*
 * On apply, builds a velocity from the configured vector, optionally scaled by the tile speed and
 * a random boost, then adds it to or replaces the target physics speed. Stopping does nothing.
 */
using UnityEngine;

public class ActionAddSpeed: ActionBase 
{
	[SerializeField]
	private Vector2 velocityToAdd;
	[SerializeField]
	private float randomize;
	[SerializeField]
	private bool overrideSpeed;
	[SerializeField]
	private bool shouldConsiderTilespeed;
	[SerializeField]
	private bool invertSpeedWhenMinusX;
	protected override void ProcessApplying ()
	{
		if(targetPhysics == null)
		{
			return;
		}
		targetPhysics.Init();
		Vector2 applyingSpeed = velocityToAdd;
		if(shouldConsiderTilespeed)
		{
			// With a tile speed of 225 the vector is divided by 15 and multiplied by 15, so it is
			// unchanged. A larger tile speed shrinks it.
			if(TileController.Instance.TileResultSpeedIndependent > 0)
				applyingSpeed = applyingSpeed / Mathf.Sqrt(TileController.Instance.TileResultSpeedIndependent) * 15;
		}
		float weightSpeed = 0;
		// The float range gives a factor from 1 up to 1 + randomize.
		if(randomize != 0)
		{
			weightSpeed = Random.Range(0, randomize);
		}
		AddSpeed(applyingSpeed * (1 + weightSpeed));
		base.ProcessApplying ();
	}
	
	protected virtual void AddSpeed(Vector2 applyingSpeed)
	{
		if(invertSpeedWhenMinusX)
		{
			// The x component is mirrored while this object sits left of the world origin.
			if(transform.position.x < 0)
			{
				applyingSpeed = new Vector2(-1 * applyingSpeed.x, applyingSpeed.y);
			}
		}
		if(overrideSpeed)
		{
				targetPhysics.XSpeed = applyingSpeed.x;
				targetPhysics.YSpeed = applyingSpeed.y;		
		}else
		{
			targetPhysics.XSpeed = targetPhysics.XSpeed + applyingSpeed.x;
			targetPhysics.YSpeed = targetPhysics.YSpeed + applyingSpeed.y;
		}
		
	}
	
	protected override void ProcessStopping ()
	{
	}
}
