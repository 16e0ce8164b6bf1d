/*
 * Removes the hero from the party with a configurable die reason, doing nothing while the hero is
 * invisible; it may first hit the owning actor.
 */
using Telreto.FxR;
using UnityEngine;

public class ActionRemoveHero : ActionBase
{
	[SerializeField]
	private bool DontSendAttackedIfNotBerserk;

	[SerializeField]
	private EventTypeForAction overrideDieReason = EventTypeForAction.DYING_ATTACKED;

	protected override void ProcessApplying()
	{
		if (HeroController.Instance.HeroEffect.IsInvisible == false)
		{
			// The owner is hit with damage -1 unless DontSendAttackedIfNotBerserk is set and the
			// hero is neither berserk nor shielded.
			if ((!DontSendAttackedIfNotBerserk|| HeroController.Instance.HeroEffect.IsBerserk || HeroController.Instance.HeroEffect.IsShield))
			{
				if (ownerActor != null)
				{
					ObjectActorInteractive actor = ownerActor as ObjectActorInteractive;
					Vector2 defaultKnockBackSizetemp = new Vector2(10.0f, 30.0f);
					if (actor != null)
					{
						actor.OnAttacked(-1, false, null, null, defaultKnockBackSizetemp);
					}
				}
			}
			HeroController.Instance.KillFromParty(overrideDieReason);
			base.ProcessApplying();
		}
	}
}
