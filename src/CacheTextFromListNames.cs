/*
 * Joins the words of one or more TextManager lists into a single string and puts it on a UILabel2.
 * The lists come from the inspector, applied on Awake when shouldTurnOnAutomatically is set, or
 * from a caller. A caller passes either key names or tutorial entries, whose text keys are first
 * reduced to distinct values. Nothing is written while the tutorial phase is NONE.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Telreto.FxR;

public class CacheTextFromListNames : MonoBehaviour
{
   	[SerializeField]
   	private List<string> cacheTextListNamese;

   	[SerializeField]
   	private UILabel2 target;

	[SerializeField]
	private bool shouldTurnOnAutomatically;

   	[SerializeField]
   	private string resultString = "";

   	private void Awake()
   	{
   		if(shouldTurnOnAutomatically == true)
   		{
   			SetTextForCaching(cacheTextListNamese);
   		}
	}

	public void SetTextForCaching(List<TutorialManager.TutorialInfo> tutorialInfos)
	{
		List<string> cacheTexts = new List<string>();

		foreach(TutorialManager.TutorialInfo tutorialInfo in tutorialInfos)
		{
			if(cacheTexts.Contains(tutorialInfo.textKey) == false)
			{
				cacheTexts.Add(tutorialInfo.textKey);
			}
		}

		SetTextForCaching(cacheTexts);
	}

	public void SetTextForCaching(List<string> cacheTextListNames)
	{
		cacheTextListNamese = cacheTextListNames;
		resultString = string.Empty;

		if(TutorialManager.Instance.currenPhaseType != TutorialManager.PhaseType.NONE)
		{
			foreach(string cacheTextListName in cacheTextListNamese)
			{
				ArrayList words = TextManager.Instance.GetValue<ArrayList>(cacheTextListName);
				foreach(object word in words)
				{
					// A word that is not a string becomes null through the as cast, and
					// concatenating null adds nothing.
					resultString += word as string;
				}
			}

			target.text = resultString;
		}
	}
}
