/*
 * Area damage: on apply, each interactive actor found by a circle overlap around this object,
 * within the owner's interactable mask, is attacked with the inherited damage and knockback, five
 * times stronger when Option_Step is on. LoadSettings rebuilds the stronger-against and kill-bonus
 * lists from the slot's weapon and actor options, then adds missing party-bonus categories.
 */
using System.Collections.Generic;
using UnityEngine;
using Telreto.FxR;

public class ActionSpashDamage : ActionGiveDamage
{
	[SerializeField]
	private float radius;

	/// <summary>
	/// Looked up in Init; when null, normal damage applies.
	/// </summary>
	private BoolCarrier isStepSkillUsed;

	protected override void Init()
	{
		if (isInited)
		{
			return;
		}

		isStepSkillUsed = SettingController.Instance.GetBoolCarrierWithName("Option_Step");
		base.Init();
	}

	protected override void ProcessApplying()
	{
		ObjectActorInteractive actor = ownerActor as ObjectActorInteractive;
		if (actor == null)
		{
			return;
		}

		Vector2 target;
		target = new Vector2();
		// Super knockback swaps in the stronger knockback vector for every actor hit.
		if (IsSuperKnockBack == true)
		{
			target = superKnockBackDegree;
		}
		else
		{
			target = knockBackDegree;
		}

		// The circle is centred on this object's 2D position, and only layers in the owner's
		// interactable mask are tested.
		Collider2D[] cols = Physics2D.OverlapCircleAll(new Vector2(transform.position.x, transform.position.y), radius, actor.LayerMaskInteractable.value);
		foreach (Collider2D col in cols)
		{
			// One actor with several colliders in range is found once per collider and hit each
			// time.
			ObjectActorInteractive interactable = col.GetComponentInChildren<ObjectActorInteractive>();
			if (interactable != null)
			{
				if (isStepSkillUsed != null && isStepSkillUsed.value == true)
				{
					// Example: damage 4 with Option_Step on deals 20.
					interactable.OnAttacked(damage * 5, false, strongerAgainstList, killBonusList, target);
				}
				else
				{
					interactable.OnAttacked(damage, false, strongerAgainstList, killBonusList, target);
				}
			}
		}

		base.ProcessApplying();
	}

	public override void LoadSettings(SlotToActor slotToActor)
	{
		base.LoadSettings(slotToActor);

		if (slotToActor != null)
		{
			// Clearing after the base load makes each reload replace both lists rather than extend
			// them.
			strongerAgainstList.Clear();
			killBonusList.Clear();

			List<string> optionList = new List<string>();
			//weapon option
			if (slotToActor != null)
			{
				List<string> weaponOptionList = slotToActor.GetDictionaryList("Weapon/OptionList");
				if (weaponOptionList != null)
				{
					foreach (string tempName in weaponOptionList)
					{
						// Prefixing matches the names tested below; e.g. Slime becomes
						// Option_Slime.
						optionList.Add("Option_" + tempName);
					}
				}

				//character option
				weaponOptionList = slotToActor.GetDictionaryList("Actor/OptionList");
				if (weaponOptionList != null)
				{
					foreach (string tempName in weaponOptionList)
					{
						optionList.Add("Option_" + tempName);
					}
				}
			}

			foreach (string name in optionList)
			{
				// Pickpocket adds a kill bonus of one Ruby; names not tested here are ignored.
				if (name == "Option_Pickpocket")
				{
					NameIntPair temp = new NameIntPair();
					temp.name = "Ruby";
					temp.value = 1;
					killBonusList.Add(temp);
				}
				else if (name == "Option_Minion")
				{
					strongerAgainstList.Add("Option_Minion");
				}
				else if (name == "Option_Slime")
				{
					strongerAgainstList.Add("Option_Slime");
				}
				else if (name == "Option_Multileg")
				{
					strongerAgainstList.Add("Option_Multileg");
				}
				else if (name == "Option_Champion")
				{
					strongerAgainstList.Add("Option_Champion");
				}
			}

			// Party bonuses add a category only when the options have not already added it.
			if (ModelManager.Instance.PartyStorage.IsActivatedParty(PartyStorage.PartyBonusType.AllMinion) && !strongerAgainstList.Contains("Option_Minion"))
			{
				strongerAgainstList.Add("Option_Minion");
			}

			if (ModelManager.Instance.PartyStorage.IsActivatedParty(PartyStorage.PartyBonusType.AllSlime) && !strongerAgainstList.Contains("Option_Slime"))
			{
				strongerAgainstList.Add("Option_Slime");
			}

			if (ModelManager.Instance.PartyStorage.IsActivatedParty(PartyStorage.PartyBonusType.AllMultileg) && !strongerAgainstList.Contains("Option_Multileg"))
			{
				strongerAgainstList.Add("Option_Multileg");
			}

			if (ModelManager.Instance.PartyStorage.IsActivatedParty(PartyStorage.PartyBonusType.AllChampion) && !strongerAgainstList.Contains("Option_Champion"))
			{
				strongerAgainstList.Add("Option_Champion");
			}
		}
	}
}
