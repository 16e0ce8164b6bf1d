// Stand-in for the HOTween tween engine: TweenParms, the settings of a tween built by chained calls.
using System;
using System.Collections.Generic;

namespace Holoville.HOTween
{
    public class TweenParms
    {
        internal readonly List<KeyValuePair<string, object>> properties = new List<KeyValuePair<string, object>>();
        internal EaseType easeType = EaseType.EaseOutQuad;
        internal int loops = 1;
        internal LoopType loopType = LoopType.Restart;
        internal float delay;
        internal Action onComplete;

        /// <summary>Tweens the named field or property of the target to endValue.</summary>
        public TweenParms Prop(string propertyName, object endValue)
        {
            properties.Add(new KeyValuePair<string, object>(propertyName, endValue));
            return this;
        }

        public TweenParms Ease(EaseType easeType)
        {
            this.easeType = easeType;
            return this;
        }

        /// <summary>Plays the tween the given number of times; a negative count loops without end.</summary>
        public TweenParms Loops(int loops, LoopType loopType)
        {
            this.loops = loops;
            this.loopType = loopType;
            return this;
        }

        /// <summary>Waits this many seconds before the tween starts.</summary>
        public TweenParms Delay(float delay)
        {
            this.delay = delay;
            return this;
        }

        /// <summary>Called once when the tween ends on its own or through HOTween.Complete; never for endless loops.</summary>
        public TweenParms OnComplete(Action function)
        {
            onComplete = function;
            return this;
        }
    }
}
