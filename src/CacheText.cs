/*
 * On Awake, appends the TextManager value of each listed key to resultString (by default the
 * digits 0 to 9) and shows the result on the label.
 */
using UnityEngine;
using System.Collections.Generic;
using Telreto.FxR;

public class CacheText : MonoBehaviour
{
	[SerializeField]
   	private List<string> cacheTextList;

   	[SerializeField]
   	private UILabel2 target;

   	[SerializeField]
   	private string resultString = "0123456789";

   	private void Awake()
   	{
		foreach(string cacheText in cacheTextList)
		{
			resultString += TextManager.Instance[cacheText];
		}
		target.text = resultString;
	}
}
