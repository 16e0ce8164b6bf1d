/*
 * Spawns a particle effect for a rank, loaded from "Particle Outgame/Rank_" plus that rank, under
 * a given parent. Switching it off destroys the instance held in loadedAura.
 */
using UnityEngine;

public class GUIAura : MonoBehaviour
{
	private Transform loadedAura;

	[SerializeField]
	private Vector3 offset = Vector3.zero;

	[SerializeField]
	private float targetScale = 27f;

	public void ShowAura(Transform parent, bool isOn, string rank)
	{
		if (isOn)
		{
			// Add attribute effects.
			loadedAura = Instantiate(ResourceManager.Instance.LoadEffectResource("Particle Outgame/Rank_" + rank)) as Transform;
			loadedAura.transform.position = transform.position;
			loadedAura.transform.parent = parent;
			loadedAura.transform.localScale = new Vector3(targetScale, targetScale, 1f);
			// The offset is scaled on each axis by this object's local scale. For example, scale
			// (2,2,1) with offset (0.5,0,0) shifts the effect 1 unit along local x.
			loadedAura.transform.localPosition += new Vector3(transform.localScale.x*offset.x, transform.localScale.y*offset.y, transform.localScale.z*offset.z);
		}
		else if (loadedAura != null)
		{
			loadedAura.gameObject.SetActive(false);
			Destroy(loadedAura.gameObject);
		}
	}
}
