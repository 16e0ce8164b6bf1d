/*
 * Defers a hero attack on the stored target by the hero interval divided by the tile result speed,
 * and runs the base sub-action and sub-animation only after that wait.
 */
using UnityEngine;
using System.Collections;

public class ActionAttackReserve : ActionBase
{
    public ActionAttackReserve()
        : base()
    {
    }

    protected override void ProcessApplying()
    {
        StartCoroutine(AttackAfterCoroutine(HeroController.Instance.interval / TileController.Instance.TileResultSpeedIndependent));
    }

    private IEnumerator AttackAfterCoroutine(float after)
    {
        yield return new WaitForSeconds(after);
        if (targetActor != null)
        {
            HeroController.Instance.OverrideAttack(targetActor);
        }

        base.ProcessApplying();
    }
}
