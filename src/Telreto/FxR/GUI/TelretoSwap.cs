using UnityEngine;
using Holoville.HOTween;

namespace Telreto.FxR.GUI
{
	/// <summary>
	/// Swaps the local positions of two transforms with a tween.
	/// </summary>
	public static class TelretoSwap
	{
		/// <summary>
		/// Each transform moves to where the other one is. A swap still running on either one is
		/// completed first, so the positions read are the resting ones; a duration of 0 swaps at once.
		/// </summary>
		public static void Swap(Transform a, Transform b, float duration, float delay, int loop, LoopType loopType, EaseType easeType)
		{
			if (a == null || b == null)
			{
				return;
			}

			HOTween.Complete(a);
			HOTween.Complete(b);

			Vector3 positionA = a.localPosition;
			Vector3 positionB = b.localPosition;

			if (duration <= 0f)
			{
				a.localPosition = positionB;
				b.localPosition = positionA;
				return;
			}

			HOTween.To(a, duration, new TweenParms().Prop("localPosition", positionB).Delay(delay).Loops(loop, loopType).Ease(easeType));
			HOTween.To(b, duration, new TweenParms().Prop("localPosition", positionA).Delay(delay).Loops(loop, loopType).Ease(easeType));
		}
	}
}
