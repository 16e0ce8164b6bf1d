using UnityEngine;

/// <summary>
/// Simple button that activates the specified target(s) when clicked.
/// </summary>

[AddComponentMenu("NGUI+Monaco/Interaction/Button Activate Extend")]
public class UIButtonActivateEx : MonoBehaviour
{
	public GameObject target;
	public bool recursively;
	public bool state = true;

	void OnClick ()
	{
		if (target != null)
		{
			// NGUITools.SetActive also changes the state of child objects, while SetActive touches
			// only the target.
			if (recursively)
			{
				NGUITools.SetActive(target, state);
			}
			else
			{
				target.SetActive(state);
			}
		}
	}
}
