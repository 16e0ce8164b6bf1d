/*
 * Kills the owning actor with the DYING_ANYWAY reason, then runs the base sub-action and
 * sub-animation.
 */
using UnityEngine;

public class ActionDie : ActionBase
{
    public ActionDie()
        : base()
    {
    }

    protected override void ProcessApplying()
    {
        if (ownerActor != null)
        {
            ownerActor.Die(EventTypeForAction.DYING_ANYWAY);
        }

        base.ProcessApplying();
    }
}
