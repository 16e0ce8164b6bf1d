/*
 * Adds the configured amount to a quest objective's counter whenever the action is applied.
 */
using UnityEngine;

public class ActionAddQuestCount : ActionBase
{
	[SerializeField]
	private Telreto.FxR.QuestObjectiveType questToAdd;
	[SerializeField]
	private int amount = 1;

	protected override void ProcessApplying ()
	{
		QuestController.Instance.AddCount(questToAdd, amount);
	
		base.ProcessApplying ();
	}
}
