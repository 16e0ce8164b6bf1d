/*
 * Each frame moves this object along local x with the slider value, lerping from left to right and
 * clamping at leftStopper. It hides the particle while the value is exactly 1.
 */
using UnityEngine;

public class FollowSlider : MonoBehaviour
{
	[SerializeField]
	private UISlider sliderToFollow;

	[SerializeField]
	private Transform particleToUse;

	[SerializeField]
	private float leftStopper;

	[SerializeField]
	private float left;

	[SerializeField]
	private float right;

	private void Update ()
	{
		if(sliderToFollow.sliderValue == 1.0f)
		{
			particleToUse.gameObject.SetActive(false);
		}
		else
		{
			particleToUse.gameObject.SetActive(true);

			transform.localPosition = new Vector3(Mathf.Clamp(Mathf.Lerp(left, right, sliderToFollow.sliderValue), leftStopper, right), transform.localPosition.y, transform.localPosition.z);
		}
	}
}
