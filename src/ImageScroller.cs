/*
 * Scrolls this renderer's texture horizontally at game speed times a factor, wrapping a running
 * distance by virtualSize into a 0..1 offset.
 */
using UnityEngine;


public class ImageScroller : MonoBehaviour
{
	[SerializeField]
	private int virtualSize = 480;

	[SerializeField]
	private bool isOn = true;

	[SerializeField]
	private float speedFactor;

	private float internalVirtualSize = 0;

	void Update()
	{
		if (isOn == true)
		{
			internalVirtualSize += SpeedController.Instance.ResultSpeed * speedFactor * Time.deltaTime;
			// E.g. size 480 and distance 500 wrap to 20, giving offset 20/480.
			while (internalVirtualSize > virtualSize)
			{
				internalVirtualSize -= virtualSize;
				if (internalVirtualSize < 0)
				{
					internalVirtualSize = 0;
				}
			}

			renderer.material.mainTextureOffset = new Vector2(internalVirtualSize / virtualSize, 0.99f);
		}

	}
}
