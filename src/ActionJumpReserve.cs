/*
 * Asks the hero controller to set a jumping target, passing the hero interval divided by the tile
 * result speed, unless the owner's physics is currently following. The base sub-action and
 * sub-animation are not run.
 */
using UnityEngine;
using System.Collections;

public class ActionJumpReserve : ActionBase
{
    public ActionJumpReserve()
        : base()
    {
    }

    protected override void ProcessApplying()
    {
        if (!ownerActor.GetComponent<ObjectPhysics>().IsFollowing)
        {
            HeroController.Instance.SetJumpingTarget(HeroController.Instance.interval / TileController.Instance.TileResultSpeedIndependent);
        }
    }

    private IEnumerator JumpAfterCoroutine(float after)
    {
        yield return new WaitForSeconds(after);
        if (targetActor != null)
        {
            targetActor.JumpOrDoubleJump();
        }

        base.ProcessApplying();
    }
}
