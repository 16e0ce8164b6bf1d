/*
 * Moves the owning actor toward a point one unit above the first hero each time the action is
 * applied, then runs the base sub-action and sub-animation.
 */
using UnityEngine;

public class ActionApproachHero : ActionBase
{
    private Vector3 velocity = Vector3.zero;
    private float gravityConstant = 20;
    private float minimumSpeed = 5;
    private float maxRange = 30;

    public ActionApproachHero()
        : base()
    {
    }

    protected override void Init()
    {
        base.Init();
    }
	
    protected override void Reset()
    {
        base.Reset();

        velocity = Vector3.zero;
    }

    protected override void ProcessApplying()
    {
		if (HeroController.Instance.FirstHero != null)
		{
	        Vector3 targetPosition = HeroController.Instance.FirstHero.transform.position + new Vector3(0, 1, 0);      
	        if (ownerActor != null)
	        {
	            Vector2 distVec = targetPosition - ownerActor.transform.position;
	            distVec = new Vector3(distVec.x, distVec.y, 0);
	            distVec = distVec.normalized;
	            // Squared length is taken after normalizing, so for any nonzero offset it is 1.
	            // The range check then passes, and each application moves the owner 20 × deltaTime
	            // units toward the hero.
	            float distance = distVec.sqrMagnitude;
	            if (distance < maxRange)
	            {
	                velocity = (gravityConstant / distance) * distVec;
	                ownerActor.transform.position += velocity * Time.deltaTime;
	            }
	        }
		}

        base.ProcessApplying();
    }
}
