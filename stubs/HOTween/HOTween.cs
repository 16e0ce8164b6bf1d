// Stand-in for the HOTween tween engine: HOTween, which starts, kills, completes and runs tweens. Tweens run on
// game time (Time.deltaTime, so they stop while timeScale is 0), stepped once per frame before Update, and call
// their OnComplete when they end. A tween whose target has been destroyed is dropped without a callback.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Holoville.HOTween
{
    public static class HOTween
    {
        static readonly List<Tweener> tweens = new List<Tweener>();

        /// <summary>Tweens the named fields or properties of target from their current values to the given ones.</summary>
        public static Tweener To(object target, float duration, TweenParms parms)
        {
            return Add(new Tweener(target, duration, parms, false));
        }

        /// <summary>Sets the named fields or properties to the given values now and tweens them back to their current ones.</summary>
        public static Tweener From(object target, float duration, TweenParms parms)
        {
            return Add(new Tweener(target, duration, parms, true));
        }

        /// <summary>Stops every tween of target where it is, without callbacks; returns how many were stopped.</summary>
        public static int Kill(object target)
        {
            return tweens.RemoveAll(t => Same(t.target, target));
        }

        /// <summary>Moves every tween of target that has an end to its end and calls its OnComplete; returns how many.</summary>
        public static int Complete(object target)
        {
            var done = tweens.Where(t => Same(t.target, target) && !t.Endless).ToList();
            foreach (var t in done)
            {
                if (!tweens.Remove(t)) continue;
                t.GoToEnd();
                Call(t.OnCompleteCallback);
            }
            return done.Count;
        }

        /// <summary>True while some tween of target runs or waits out its delay.</summary>
        public static bool IsTweening(object target)
        {
            return tweens.Any(t => Same(t.target, target));
        }

        static Tweener Add(Tweener tween)
        {
            // Player.Reset clears the frame hook, so it is set again (once) with every new tween.
            Player.BeforeUpdate -= Update;
            Player.BeforeUpdate += Update;
            tweens.Add(tween);
            return tween;
        }

        static void Update()
        {
            float dt = Time.deltaTime;
            foreach (var t in tweens.ToList())
            {
                if (!tweens.Contains(t)) continue;
                var o = t.target as UnityEngine.Object;
                if (!ReferenceEquals(o, null) && o == null)
                {
                    tweens.Remove(t);
                    continue;
                }
                bool finished;
                try
                {
                    finished = t.Step(dt);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    tweens.Remove(t);
                    continue;
                }
                if (finished && tweens.Remove(t)) Call(t.OnCompleteCallback);
            }
        }

        static bool Same(object a, object b)
        {
            return a != null && ReferenceEquals(a, b);
        }

        static void Call(Action callback)
        {
            if (callback == null) return;
            try
            {
                callback();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }
    }
}
