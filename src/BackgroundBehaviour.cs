/*
 * Parallax for a background layer: each late frame while isOn, its y follows the main camera's
 * vertical offset from a reference height, scaled by a factor.
 */
using UnityEngine;

public class BackgroundBehaviour : MonoBehaviour
{
	public bool isOn;

	[SerializeField]
	private float cameraMovementFactor;

	[SerializeField]
	private float originalCameraY = 11;

	private GameObject cameraGameObject;

	[SerializeField]
	private float yOffset;

	void Start()
	{
		cameraGameObject = Camera.mainCamera.gameObject;
	}

	void LateUpdate()
	{
		if (isOn == false)
		{
			return;
		}

		AdjustY();
	}

	private void AdjustY()
	{
		// E.g. factor 0.5, camera y 15, reference 11, offset 2: y = 0.5 * (11 - 15) + 2 = 0.
		transform.position = new Vector3(transform.position.x, cameraMovementFactor * (originalCameraY - cameraGameObject.transform.position.y) + yOffset, transform.position.z);
	}
}
