/*
 * Snaps the owner's x and y to the target's position plus a settable offset each time it is
 * applied, keeping the owner's own z. For example, target (3, 2) with offset (0, 1) puts the owner
 * at (3, 3).
 */
using UnityEngine;

public class ActionFollowTarget : ActionBase
{
    private Vector3 distanceFromTarget;

    public Vector3 DistanceFromTarget
    {
        get
        {
            return distanceFromTarget;
        }
        set
        {
            distanceFromTarget = value;
        }
    }

    public ActionFollowTarget()
        : base()
    {
    }

    protected override void ProcessApplying()
    {
        if (targetActor != null && ownerActor != null)
        {
            Vector3 targetPosition = targetActor.transform.position + distanceFromTarget;
            ownerActor.transform.position = new Vector3(
                targetPosition.x,
                targetPosition.y,
                ownerActor.transform.position.z
                );
        }

        base.ProcessApplying();
    }
}
