/*
 * Plays full-screen fades with two UISprite overlays, one black and one white, by tweening their
 * alpha with HOTween. Each Show call starts a coroutine that fades in, or snaps to full if inTime
 * is negative. It then waits and, one frame later, fades out to the given alpha unless outTime is
 * negative. A white fade is refused while any fade is running, whereas a black fade stops the
 * running tweens and takes over.
 */
using System.Collections;
using Holoville.HOTween;
using UnityEngine;

namespace Telreto.FxR.GUI
{
	public class Fade : MonoBehaviour
	{
        [SerializeField]
		private UISprite fadeBlack;

        [SerializeField]
        private UISprite fadeWhite;

		public bool IsWorking { get { return HOTween.IsTweening(fadeBlack) || HOTween.IsTweening(fadeWhite); } }

        public bool IsBlacked
        {
            // The 0.1 threshold means an alpha of 0.05 counts as not blacked.
            get { return (fadeBlack.alpha > 0.1f) ? true : false; }
        }

        public void ShowWhite(float inTime, float stayingTime, float outTime, float alpha)
        {
            // An overlapping white request is dropped rather than queued.
            if (HOTween.IsTweening(fadeWhite))
            {
                return;
            }
            if (HOTween.IsTweening(fadeBlack))
            {
                return;
            }

            StartCoroutine(ShowWhiteCoroutine(inTime, stayingTime, outTime, alpha));
        }

        private IEnumerator ShowWhiteCoroutine(float inTime, float stayingTime, float outTime, float alpha)
        { 
			// When inTime is negative there is no fade-in tween, so the wait covers only
			// stayingTime.
			if (inTime < 0)
			{
                fadeWhite.alpha = 1f;

                // 스테이징 시간
                if (stayingTime > 0)
                {
                    yield return new WaitForSeconds(stayingTime);
                }

                StartCoroutine(HideWhiteCardAfter1Frame(outTime, alpha));
            }
			else
			{
                fadeWhite.alpha = 0f;
                // 페이드인
                HOTween.To(fadeWhite, inTime, new TweenParms().Prop("alpha", 1f));
                // The wait includes inTime so the fade-out starts only after the fade-in ends; for
                // example, inTime 0.3 with stayingTime 1 waits 1.3 seconds.
                if (inTime + stayingTime > 0)
                {
                    yield return new WaitForSeconds(inTime + stayingTime);
                }

                StartCoroutine(HideWhiteCardAfter1Frame(outTime, alpha));
            }
        }

        private IEnumerator HideWhiteCardAfter1Frame(float outTime, float alpha)
        {
            // Yielding a plain value waits one frame before the hide step.
            yield return 1f;
            HideWhiteCard(outTime, alpha);
        }

        private void HideWhiteCard(float outTime, float alpha)
        {
            // A negative outTime leaves the sprite at whatever alpha it has, with no fade-out.
            if (outTime < 0)
            {
                return;
            }
            // The sprite is snapped to fully opaque first, so the fade-out always runs from 1 to
            // alpha.
            fadeWhite.alpha = 1f;

            // 페이드아웃
            HOTween.To(fadeWhite, outTime, new TweenParms().Prop("alpha", alpha));
        }

		public void ShowBlack(float inTime, float stayingTime, float outTime, float alpha)
		{
			// Only tweens are killed; coroutines started by earlier calls keep running and still
			// reach their hide step.
			if (HOTween.IsTweening(fadeWhite))
			{
				HOTween.Kill(fadeWhite);
			}
            if (HOTween.IsTweening(fadeBlack))
            {
                HOTween.Kill(fadeBlack);
            }
			
			StartCoroutine(ShowBlackCoroutine(inTime, stayingTime, outTime, alpha));
		}

        private IEnumerator ShowBlackCoroutine(float inTime, float stayingTime, float outTime, float alpha)
        {
			if (inTime < 0)
			{
                fadeBlack.alpha = 1f;

                // 스테이징 시간
                if (stayingTime > 0)
                {
                    yield return new WaitForSeconds(stayingTime);
                }

                StartCoroutine(HideBlackCardAfter1Frame(outTime, alpha));
            }
			else
			{
                // The black fade-in goes up to the alpha argument, not to 1; the hide step then
                // snaps to 1 and tweens back to that alpha.
                fadeBlack.alpha = 0f;
                // 페이드인
                HOTween.To(fadeBlack, inTime, new TweenParms().Prop("alpha", alpha));

                if (inTime + stayingTime > 0)
                {
                    yield return new WaitForSeconds(inTime + stayingTime);
                }

                StartCoroutine(HideBlackCardAfter1Frame(outTime, alpha));
            }
            
        }

        private IEnumerator HideBlackCardAfter1Frame(float outTime, float alpha)
        {
            yield return 1f;
            HideBlackCard(outTime, alpha);
        }

        private void HideBlackCard(float outTime, float alpha)
        {
            if (outTime < 0)
            {
                return;
            }
            fadeBlack.alpha = 1f;

            // 페이드아웃
            HOTween.To(fadeBlack, outTime, new TweenParms().Prop("alpha", alpha));
        }

		// Gameover 상태일때 Failed레벨에서 Black으로 페이드 인 하다가 갑자기 fade가 끊겨 보이는 문제가 있어서 마지막에 끊기지 못하도록 한다.
		private void OnDestroy()
		{
			HOTween.Kill(fadeWhite);
			HOTween.Kill(fadeBlack);
		}
	}
}
