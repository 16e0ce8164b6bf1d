/*
 * Applies one score change chosen by the configured stat type. The amount serves as time, or is
 * truncated to an int for gold and score.
 */
using UnityEngine;

public class ActionAdjustStat : ActionBase 
{
	[SerializeField]
	private AdjustStatType adjustTYpe;
	[SerializeField]
	private float amout;
	public float Amount
	{
		get{return amout;}
	}
	protected override void ProcessApplying ()
	{
		switch(adjustTYpe)
		{
		case AdjustStatType.TIME:
			ScoreController.Instance.AddTime(amout);
			break;
		case AdjustStatType.GOLDS:
			ScoreController.Instance.AddGold((int)amout);
			break;
		case AdjustStatType.COMBO:
			// The combo cases ignore the amount.
			ScoreController.Instance.AddCombo();
			break;
		case AdjustStatType.STOP_COMBO:
			ScoreController.Instance.StopCombo();
			break;
		case AdjustStatType.SCORE:
			ScoreController.Instance.AddScore((int)amout);
			break;
		case AdjustStatType.SCORE_HP:
			// This case scores the owner's max HP instead of the amount.
			ScoreController.Instance.AddScore((int)ownerActor.MaxHP);
			break;
		default:
			break;
		}
		base.ProcessApplying ();
	}
}
