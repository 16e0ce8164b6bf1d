/*
 * Applying triggers the hero effect's resurrection with false, kills any owning actor, then runs
 * base applying.
 */
using UnityEngine;

public class ActionAddHero : ActionBase
{
    public ActionAddHero() : base() { }

    protected override void ProcessApplying()
    {
        HeroController.Instance.HeroEffect.ProcessResurrection(false);
        if (ownerActor != null)
            ownerActor.Die(EventTypeForAction.DYING_ANYWAY);

        base.ProcessApplying();
    }
}
