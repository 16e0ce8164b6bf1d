/*
 * Makes the owner, when it is an interactive actor, take a hit with no damage lists and a
 * knockback of (10, 30), passing the same -1 damage value that ActionGiveDamage uses for a
 * one-turn kill.
 */
using UnityEngine;

public class ActionAttackedByHero : ActionBase
{
    [SerializeField]
    private EventTypeForAction overrideDieReason = EventTypeForAction.DYING_ATTACKED;

    public ActionAttackedByHero()
        : base()
    {
    }

    protected override void ProcessApplying()
    {
        if (ownerActor != null)
        {
            ObjectActorInteractive interactiveObj = ownerActor as ObjectActorInteractive;
			Vector2 knockBackDegree = new Vector2(10, 30);
            if (interactiveObj != null)
            {
                interactiveObj.OnAttacked(-1, false, null, null, knockBackDegree);
            }
        }

        base.ProcessApplying();
    }
}
