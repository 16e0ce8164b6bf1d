/*
 * Waits one second after Start, then fades the colour setter from opaque white to fully
 * transparent black over fadeOutDuration seconds, and afterwards calls
 * SceneLoadManager.LoadOutGame if goToMainAction is set.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Move to main.
/// </summary>
public class MoveToMain : MonoBehaviour {
	
	#region Private Variables (Link Related)
	[SerializeField]
	private GameObject logo;
	[SerializeField]
	float fadeOutDuration;
	[SerializeField]
	private VertextColorSetter colorSetter;
	[SerializeField]
	private bool goToMainAction;
	#endregion
	#region Messages from Unity
	private void Start () {
		StartCoroutine(MoveMainAndFade(fadeOutDuration));
		
	}
	#endregion
	#region Move
	private IEnumerator MoveMainAndFade(float duration)
	{
		yield return new WaitForSeconds(1f);
		
		colorSetter.AnimateColor(new Color(1f,1f,1f,1f), new Color(0f,0f,0f,0f), duration);
		
		// Waiting the same duration as the fade means the scene load starts only after the fade
		// has finished.
		yield return new WaitForSeconds(duration);
		
		if(goToMainAction)
		{
			SceneLoadManager.Instance.LoadOutGame();
		}
	}
	#endregion
}
