/*
 * Fades full-screen white and black cards with HOTween: each show fades alpha in over inTime (or
 * snaps opaque when inTime is negative), waits, then one frame later fades out over outTime unless
 * outTime is negative, which leaves the card shown. A white fade is refused while either card is
 * tweening, whereas a black fade kills running tweens and takes over.
 */
using UnityEngine;
using System.Collections;
using Holoville.HOTween;

namespace Telreto.FxR.GUI
{
	public class InGameFade : MonoBehaviour
	{
		[SerializeField]
		private BaseSpriteAdapter fadeBlack;

		[SerializeField]
		private BaseSpriteAdapter fadeWhite;


		public bool IsWorking
		{
			// True while either card has an active tween; the waiting period between fade-in and
			// fade-out does not count.
			get { return HOTween.IsTweening(fadeBlack) || HOTween.IsTweening(fadeWhite); }
		}

		public bool IsBlacked
		{
			get
			{
				// Alpha above 0.1 counts as blacked, so a fade-out reads false once nearly
				// transparent.
				if (fadeBlack.color.a > 0.1f)
				{
					return true;
				}

				return false;
			}
		}

		public void ShowWhite(float inTime, float stayingTime, float outTime)
		{
			if (HOTween.IsTweening(fadeWhite) == true)
			{
				return;
			}

			if (HOTween.IsTweening(fadeBlack) == true)
			{
				return;
			}

			StartCoroutine(ShowWhiteCoroutine(inTime, stayingTime, outTime));
		}

		private IEnumerator ShowWhiteCoroutine(float inTime, float stayingTime, float outTime)
		{
			// A negative inTime shows the card at once; otherwise it starts transparent and
			// fades in over inTime.
			if (inTime < 0)
			{
				fadeWhite.alpha = 1.0f;
				if (stayingTime > 0)
				{
					yield return new WaitForSeconds(stayingTime);
				}

				StartCoroutine(HideWhiteCardAfter1Frame(outTime));
			}
			else
			{
				fadeWhite.alpha = 0.0f;
				Color targetColor = fadeWhite.color;
				targetColor.a = 1.0f;
				HOTween.To(fadeWhite, inTime,
							new TweenParms()
							.Prop("color", targetColor)
						);
				// The wait covers fade-in plus stay; e.g. inTime 0.5 and stayingTime 1 wait 1.5
				// seconds before fading out.
				if (inTime + stayingTime > 0)
				{
					yield return new WaitForSeconds(inTime + stayingTime);
				}
				StartCoroutine(HideWhiteCardAfter1Frame(outTime));
			}
		}

		private IEnumerator HideWhiteCardAfter1Frame(float outTime)
		{
			// Yielding a value that is not a wait instruction resumes on the next frame.
			yield return 1.0f;
			HideWhiteCard(outTime);
		}

		private void HideWhiteCard(float outTime)
		{
			// Negative outTime leaves the card fully shown.
			if (outTime < 0)
			{
				return;
			}

			// Forcing full alpha first makes the fade-out start from opaque even if the fade-in
			// tween was incomplete.
			fadeWhite.alpha = 1.0f;
			Color targetColor = fadeWhite.color;
			targetColor.a = 0.0f;
			HOTween.To(fadeWhite, outTime,
							new TweenParms()
							.Prop("color", targetColor)
						);
		}



		//Full screen fade out method
		public void ShowBlack(float inTime, float stayingTime, float outTime)
		{
			if (HOTween.IsTweening(fadeWhite) == true)
			{
				// Black fades take priority: running tweens on both cards are killed before the
				// new sequence starts.
				HOTween.Kill(fadeWhite);
			}

			if (HOTween.IsTweening(fadeBlack) == true)
			{
				HOTween.Kill(fadeBlack);
			}

			StartCoroutine(ShowBlackCoroutine(inTime, stayingTime, outTime));
		}

		private IEnumerator ShowBlackCoroutine(float inTime, float stayingTime, float outTime)
		{
			if (inTime < 0)
			{
				fadeBlack.alpha = 1.0f;
				if (stayingTime > 0)
				{
					yield return new WaitForSeconds(stayingTime);
				}

				StartCoroutine(HideBlackCardAfter1Frame(outTime));
			}
			else
			{
				fadeBlack.alpha = 0.0f;
				Color targetColor = fadeBlack.color;
				targetColor.a = 1.0f;

				HOTween.To(fadeBlack, inTime,
							new TweenParms()
							.Prop("color", targetColor)
						);

				if (inTime + stayingTime > 0)
				{
					yield return new WaitForSeconds(inTime + stayingTime);
				}
				StartCoroutine(HideBlackCardAfter1Frame(outTime));
			}
		}

		private IEnumerator HideBlackCardAfter1Frame(float outTime)
		{
			yield return 1.0f;
			HideBlackCard(outTime);
		}

		private void HideBlackCard(float outTime)
		{
			if (outTime < 0)
			{
				return;
			}

			fadeBlack.alpha = 1.0f;
			Color targetColor = fadeBlack.color;
			targetColor.a = 0.0f;
			HOTween.To(fadeBlack, outTime,
							new TweenParms()
							.Prop("color", targetColor)
						);
		}

		private void OnDestroy()
		{
			// Kills tweens targeting the cards so none run on after this is destroyed.
			HOTween.Kill(fadeWhite);
			HOTween.Kill(fadeBlack);
		}
	}
}
