/*
 * Applying sets every child tk2d sprite of the target visual to white with the configured alpha;
 * targetVisual must be assigned.
 */
using UnityEngine;

public class ActionSetAlpha : ActionBase
{
	[SerializeField]
	private float alphaToSet;

	[SerializeField]
	private GameObject targetVisual;

	protected override void ProcessApplying()
	{
		tk2dSprite[] sprites = targetVisual.GetComponentsInChildren<tk2dSprite>();
		foreach (tk2dSprite sprite in sprites)
		{
			sprite.color = new Color(1.0f, 1.0f, 1.0f, alphaToSet);
		}
	}
}
