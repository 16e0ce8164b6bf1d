/*
 * Starts each listed vertex colour setter animating from the stage's current to its target ambient
 * colour over the stage time remaining.
 */
using System.Collections.Generic;
using UnityEngine;

public class BackgroundColor : MonoBehaviour
{
	[SerializeField]
	private List<VertextColorSetter> backgroundColors = new List<VertextColorSetter>();

	public void ApplyAmbient()
	{
		// E.g. duration 60 and passed 45 give a 15-second animation.
		float rest = StageController.Instance.Duration - StageController.Instance.Passed;
		foreach (VertextColorSetter backgroundColor in backgroundColors)
		{
			backgroundColor.AnimateColor(StageController.Instance.CurrentAmbientColor, StageController.Instance.TargetAmbientColor, rest);
		}
	}
}
