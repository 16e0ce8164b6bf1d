/*
 * Shows a floating text label over a HUD target. ShowText styles the label, then after a delay
 * pops its scale up and back while tweening it upward by moveAmount. When the move finishes,
 * OnComplete restores the scale and, if autoDespawn is set, hands the object back to
 * HUDController. LateUpdate follows the target fully, or only on the X axis when
 * breakTargetYRefImmediately is set.
 */
using UnityEngine;
using System.Collections;
using Holoville.HOTween;

namespace Telreto.FxR.GUI
{
	/// <summary>
	/// Hud text.
	/// </summary>
	public class HUDText : HUD {
		#region Private Variables (Link Related)
		[SerializeField]
		private EasyFontTextMesh label;
		[SerializeField]
		bool autoDespawn;
		[SerializeField]
		bool breakTargetYRefImmediately;
		#endregion 
		Vector3 originalScale = new Vector3(0f,0f,0f);
		#region Mesages from unity
		protected override void LateUpdate ()
		{
			if(breakTargetYRefImmediately)
			{
				ApplyPositionX();		
			}else{
				ApplyPosition();
			}
		}
		#endregion

		#region Public Functions (Tool Related)
		public void ShowText(string textContents, 
		                     Vector3 startingOffset, 
		                     float moveAmount,
		                     float duration,
		                     float after, 
		                     Color topColor, 
		                     Color bottomColor, 
		                     Color outlineColor,
		                     Color shadowColor)
		{
			// The shorter overload pops the label to 1.5 times its original scale.
			ShowText(textContents, startingOffset, moveAmount, duration, after, topColor, bottomColor, outlineColor, shadowColor,1.5f);
		}
		public void ShowText(string textContents, 
		                     Vector3 startingOffset, 
		                     float moveAmount,
		                     float duration,
		                     float after, 
		                     Color topColor, 
		                     Color bottomColor, 
		                     Color outlineColor,
		                     Color shadowColor,
			                 float size)
		{
			if(label == null)
			{
				return;
			}

			label.Text = textContents;
			label.FontColorTop = topColor; 
			label.FontColorBottom = bottomColor;
			label.EnableOutline = true;
			label.EnableShadow = true;
			label.OutlineColor = outlineColor;
			label.OutLineWidth = HUDController.Instance.outlineWidth;
			label.ShadowColor = shadowColor;
			label.ShadowDistance = HUDController.Instance.shadowVector;

			label.transform.localPosition = startingOffset; 
			originalScale = label.transform.localScale;

			// The label starts at zero X and Y scale, keeping Z, so it stays hidden until the
			// delayed pop begins.
			label.transform.localScale = new Vector3(0f, 0f, originalScale.z);
			// Each scale step takes one sixteenth of duration. For duration 1.6, the label grows
			// to size times its original scale in 0.1 s after the delay, then shrinks back in
			// another 0.1 s.
			HOTween.To(label.transform,duration/16f,new TweenParms()
				.Prop("localScale",originalScale*size).OnComplete(
				delegate {
					HOTween.To(label.transform,duration/16f,new TweenParms()
						.Prop("localScale",originalScale));
				}).Delay(after));
			
			// The move tween runs for the whole duration with the same delay. Its completion
			// drives despawning and the scale reset.
			HOTween.To(label.transform,duration,new TweenParms()
				           .Prop("localPosition", startingOffset + new Vector3(0f,moveAmount,0f))
				           .Delay(after).OnComplete(OnComplete));
		}

		/// <summary>
		/// Holds the colours for 80 percent of duration, then lowers the alpha of all four label
		/// colours linearly toward zero over the last 20 percent. For duration 2, that is a 1.6 s
		/// wait and a 0.4 s fade.
		/// </summary>
		IEnumerator AnimateAlpha(float duration)
		{
			yield return new WaitForSeconds(duration * 0.8f);
			duration *= 0.2f;
			
			float passed = 0f;
			while(passed < duration)
			{
				label.FontColorTop = new Color(label.FontColorTop.r,label.FontColorTop.g,label.FontColorTop.b,1f - passed/duration);
				label.FontColorBottom = new Color(label.FontColorBottom.r,label.FontColorBottom.g,label.FontColorBottom.b,1f - passed/duration);
				label.OutlineColor = new Color(label.OutlineColor.r,label.OutlineColor.g,label.OutlineColor.b,1f - passed/duration);
				label.ShadowColor = new Color(label.ShadowColor.r,label.ShadowColor.g,label.ShadowColor.b,1f - passed/duration);
				yield return passed+=Time.deltaTime;
			}
		}

		void OnComplete(){
			if(autoDespawn)
			{
				HUDController.Instance.RemoveHUD(this.gameObject);

			}
			if(label != null)
			{
				label.transform.localScale = originalScale;
			}
		}
		#endregion
		#region commands from unity
		/// <summary>
		/// Kills HOTween tweens on both the label and its transform, since ShowText tweens the
		/// transform.
		/// </summary>
		void OnDestroy(){
			HOTween.Kill(label);
			HOTween.Kill(label.transform);
		}
		#endregion

		
	}
}
