/*
 * Serializable settings for one tutorial step: a text key, show-on meters and stage, flags for
 * input blocking, time stop, progress saving and death check, an out condition, tooltip and arrow
 * placement, a portrait, and a duration of -1 by default.
 */
using UnityEngine;
using Telreto.FxR.GUI;

[System.Serializable]
public class TutorialItem{

	public	string	textKey;
	public	bool	shouldBlockInput = false;

	public	bool	shouldStopTime = false;
	public	bool	shouldSaveProgress = false;
	public	bool	shouldDieCheck = false;
	public	int		showOnMeters;
	public	int 	showOnStage;

	public	IngameTutorialCondition	OutCondition;
	public	Vector2	toolTipPosition;
	public	Vector2	arrowPosition;
	public	TooltipEntityMetadata.ArrowDirection	toolTipArrow;

	public	int		index;

	public	string	potrait = "Hero_047";

	public	float	duration = -1;
	public	 TutorialItem() { }
}
