/*
 * Spawns a particle effect from a path the caller gives under "Particle Outgame/" and parents it
 * to the transform it is given. It is placed at this object's world position and sized by
 * targetScale in x and y.
 */
using UnityEngine;

public class GUIFirework : MonoBehaviour
{
	private Transform loadedFirework;

	[SerializeField]
	private Vector3 offset = Vector3.zero;

	[SerializeField]
	private float targetScale = 27f;

	public void ShowFirework(Transform parent, string path, bool isOn)
	{
		if (isOn)
		{
			// Add attribute effects.
			loadedFirework = Instantiate(ResourceManager.Instance.LoadEffectResource("Particle Outgame/" + path)) as Transform;
			loadedFirework.transform.position = transform.position;
			loadedFirework.transform.parent = parent;
			loadedFirework.transform.localScale = new Vector3(targetScale, targetScale, 1f);
			loadedFirework.transform.localPosition += new Vector3(transform.localScale.x*offset.x, transform.localScale.y*offset.y, transform.localScale.z*offset.z);
		}
		else if (loadedFirework != null)
		{
			// Switching off only acts when an instance was spawned; that instance is then
			// deactivated and destroyed.
			loadedFirework.gameObject.SetActive(false);
			Destroy(loadedFirework.gameObject);
		}
	}
}
