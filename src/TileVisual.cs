/*
 * Tints a tile's two decoration sprites and its top sprite from the stage's current ambient color
 * toward its target color over the time left in the stage. The wall setter animates the wall mesh
 * colors the same way, over the same span.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Telreto.FxR;

public class TileVisual : MonoBehaviour {

	public	tk2dSprite	deco1;
	public	tk2dSprite	deco2;
	public	tk2dSprite	top;

	[SerializeField]
	private	MeshFilter	meshToUse;

	[SerializeField]
	private	VertextColorSetter	wallSetter;

	bool	onAmbientChanging = false;

	public	void	ApplyAmbient()
	{
		float remainingDuration = StageController.Instance.Duration - StageController.Instance.Passed;

		// Stops any earlier tint first, so two lerps never write to the same sprites at once.
		this.StopAllCoroutines ();
		this.StartCoroutine (this.ApplyAmbientCoroutine (remainingDuration));

		onAmbientChanging = true;
		this.wallSetter.AnimateColor (StageController.Instance.CurrentAmbientColor, StageController.Instance.TargetAmbientColor, remainingDuration);
	}

	/// <summary>
	/// Colors are reread from StageController each frame. For duration 2 with 0.5 seconds passed,
	/// the blend factor is 0.25. A zero duration sets the target color at once, which avoids
	/// dividing by zero.
	/// </summary>
	IEnumerator	ApplyAmbientCoroutine(float duration)
	{
		this.deco1.color = StageController.Instance.CurrentAmbientColor;
		this.deco2.color = StageController.Instance.CurrentAmbientColor;
		this.top.color = StageController.Instance.CurrentAmbientColor;

		float passed = 0f;

		if (duration != 0.0) {
			while (passed < duration) {
				this.deco1.color = Color.Lerp (StageController.Instance.CurrentAmbientColor, StageController.Instance.TargetAmbientColor, passed / duration);
				this.deco2.color = Color.Lerp (StageController.Instance.CurrentAmbientColor, StageController.Instance.TargetAmbientColor, passed / duration);
				this.top.color = Color.Lerp (StageController.Instance.CurrentAmbientColor, StageController.Instance.TargetAmbientColor, passed / duration);

				passed += Time.deltaTime;

				yield return passed;
			}
		} else {
			this.deco1.color = StageController.Instance.TargetAmbientColor;
			this.deco2.color = StageController.Instance.TargetAmbientColor;
			this.top.color = StageController.Instance.TargetAmbientColor;
		}

		this.onAmbientChanging = false;
	}

	/// <summary>
	/// Disabling stops the coroutine, so a tint that was cut short is snapped to the target color.
	/// </summary>
	void	OnDisable()
	{
		if (this.onAmbientChanging) {
			this.deco1.color = StageController.Instance.TargetAmbientColor;
			this.deco2.color = StageController.Instance.TargetAmbientColor;
			this.top.color = StageController.Instance.TargetAmbientColor;
		}
		this.StopAllCoroutines ();

		this.onAmbientChanging = false;
	}

	public	void	SetMesh(Mesh mesh)
	{
		this.meshToUse.mesh = mesh;

		// At the very start of a stage (Passed 0) the wall is left as it is; later on, the wall
		// animation restarts for the remaining time.
		if (StageController.Instance.Passed != 0) {
			this.wallSetter.AnimateColor (StageController.Instance.CurrentAmbientColor, StageController.Instance.TargetAmbientColor, StageController.Instance.Duration - StageController.Instance.Passed);
		}
	}
}
