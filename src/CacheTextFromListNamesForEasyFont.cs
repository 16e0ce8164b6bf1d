/*
 * Joins the words of each named TextManager list into one string and writes it to an
 * EasyFontTextMesh. Callers pass either key names or tutorial entries, whose text keys are reduced
 * to distinct values in first-seen order. Awake applies the inspector list when
 * shouldTurnOnAutomatically is set.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Telreto.FxR;
using Telreto.FxR.GUI;

public class CacheTextFromListNamesForEasyFont : MonoBehaviour
{
    [SerializeField]
    private List<string> cacheTextListNamese;

    [SerializeField]
    private EasyFontTextMesh target;

    [SerializeField]
    private bool shouldTurnOnAutomatically;

    [SerializeField]
    private string resultString = "";

    private void Awake()
    {
        if (shouldTurnOnAutomatically == true)
        {
            SetTextForCaching(cacheTextListNamese);
        }
    }

    public void SetTextForCaching(List<TutorialManager.TutorialInfo> tutorialInfos)
    {
        List<string> cacheTexts = new List<string>();

        foreach (TutorialManager.TutorialInfo tutorialInfo in tutorialInfos)
        {
            // Keys A, B, A become A, B, in the order they first appear.
            if (cacheTexts.Contains(tutorialInfo.textKey) == false)
            {
                cacheTexts.Add(tutorialInfo.textKey);
            }
        }

        SetTextForCaching(cacheTexts);
    }

    public void SetTextForCaching(List<string> cacheTextListNames)
    {
        // The list is stored and resultString cleared even when the phase check below skips the
        // write. In that case the target keeps its previous text.
        cacheTextListNamese = cacheTextListNames;
        resultString = string.Empty;

        if (TutorialManager.Instance.Phase != TutorialManager.TutorialPhase.NOTUTORIAL)
        {
            foreach (string cacheTextListName in cacheTextListNamese)
            {
                ArrayList words = TextManager.Instance.GetValue<ArrayList>(cacheTextListName);
                foreach (object word in words)
                {
                    resultString += word as string;
                }
            }

            target.Text = resultString;
        }
    }
}
