/*
 * Moves the camera to a tweened offset, following the first hero's height clamped to 7..50.
 * ChangeTarget picks the first hero and an offset by active hero count, widened for aspect ratio,
 * and tweens CurrentOffset to it; LateUpdate applies it, calling ChangeTarget once on first use.
 */
using UnityEngine;
using Holoville.HOTween;
using System.Collections.Generic;

public class CameraFollowingFirstCharacter : MonoBehaviour
{
	[SerializeField]
	private bool isAvail;

	private ObjectActorInteractive target;

	[SerializeField]
	private Vector3 offsetForTutorial = new Vector3(5, 11, -16.5f);

	[SerializeField]
	private List<Vector3> offsetList = new List<Vector3>();

	/// <summary>
	/// Tweened by name in ChangeTarget, so renaming it breaks the tween.
	/// </summary>
	public Vector3 CurrentOffset;

	[SerializeField]
	private float interpolationDuration = 1.0f;

	private Vector3 targetOffset;

	private bool isInited;

	private void Init()
	{
		if (isInited == true)
		{
			return;
		}
		isInited = true;

		ChangeTarget();
	}

	void LateUpdate()
	{
		SetCamera();
	}

	public void ChangeTarget()
	{
		if (isAvail == false)
		{
			return;
		}

		if (HeroController.Instance.FirstHero != null)
		{
			target = HeroController.Instance.FirstHero;			
			// Four or more heroes use entry 0 and one hero uses entry 3, so offsetList needs four
			// entries.
			targetOffset = offsetList[Mathf.Clamp(4 - HeroController.Instance.ActiveHeroCount, 0, 3)];
			// Scales x by aspect relative to 4:3; e.g. 16:9 multiplies x by 4/3.
			targetOffset = new Vector3(targetOffset.x * Screen.width / Screen.height * 3.0f / 4.0f, targetOffset.y, targetOffset.z);
		}

		// Killing first stops an earlier tween from fighting the new one.
		HOTween.Kill(this);
		HOTween.To(this, interpolationDuration, new TweenParms()
						.Prop("CurrentOffset", targetOffset)
						.Ease(EaseType.EaseOutCirc)
					);
	}

	private void SetCamera()
	{
		if (isAvail == false)
		{
			return;
		}

		Init();
		if (target != null && target.IsTrackingAvail == true)
		{
			transform.position = new Vector3
									(
										CurrentOffset.x,
										Mathf.Clamp(target.InterpolatedVisualization.transform.position.y + CurrentOffset.y, 7.0f, 50.0f),
										CurrentOffset.z
									);
		}
	}

	private void OnDestroy()
	{
		HOTween.Kill(this);
	}
}
