/*
 * Pins a warning sprite to the screen position of its HUD target, clamped against a reference
 * object that is found by name on spawn. When isForUpper is false, the sprite blinks, and the
 * warning is removed once the target passes left of the reference. Otherwise the sprite is shown
 * only while the target is at or above the reference height.
 */
using UnityEngine;
using Holoville.HOTween;
namespace Telreto.FxR.GUI
{
	/// <summary>
	/// Hud warning.
	/// </summary>
	public class HUDWarning : HUD {
		[SerializeField]
		private GameObject referential;
		[SerializeField]
		private string referentialName;
		[SerializeField]
		private tk2dSprite spriteToUse;
		[SerializeField]
		private bool isForUpper;

		#region message from system
		void OnSpawned()
		{
			if(referential == null)
			{
				if(string.IsNullOrEmpty(referentialName))
				{
					// With no name configured, the object named HUDWarningRef is used as the
					// reference.
					referential = GameObject.Find("HUDWarningRef");
				}else{
					referential = GameObject.Find(referentialName);
				}
			}

			if(!isForUpper)
			{
				if(spriteToUse!=null)
				{
					spriteToUse.color = new Color(1f,1f,1f,1f);
					// From tweens the colour from transparent back to the opaque white just set,
					// looping forever in yoyo, so the sprite blinks. OnDespawned kills this tween.
					HOTween.From(spriteToUse, 0.2f, new TweenParms().Prop("color",new Color(1f,1f,1f,0f)).Loops(-1,LoopType.Yoyo));
				}
			}
		}

		protected override void ApplyPosition ()
		{
			if(targetObject != null)
			{
				Vector3 targetScreenPos = Vector3.zero;
				if(TryGetTargetObjectScreenPosition(out targetScreenPos))
				{
					Vector3 actualPos = renderCamera.ScreenToWorldPoint(targetScreenPos);
					Transform myTransform = this.transform;
					actualPos.z = myTransform.position.z;

					Vector3 refPos = referential.transform.position;

					if (!isForUpper)
					{
						if (actualPos.x < refPos.x)
						{
							HUDController.Instance.RemoveHUD(this.gameObject);
						}

						// Clamping keeps the warning at or left of the reference X, even on the
						// frame it is being removed.
						actualPos.x = Mathf.Min (actualPos.x, refPos.x);
					}
					else
					{

						
						if (actualPos.y < refPos.y)
						{
							spriteToUse.color = new Color(1f,1f,1f,0f);
						}
						else
						{
							spriteToUse.color = new Color(1f,1f,1f,1f);

						}
						actualPos.y = Mathf.Min (actualPos.y, refPos.y);
					}
			

					myTransform.position = actualPos;
				}
			}
		}

		void OnDespawned()
		{
			HOTween.Kill(spriteToUse);
		}
		#endregion
	}
}
