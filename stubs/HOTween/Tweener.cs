// Stand-in for the HOTween tween engine: Tweener, one running tween of some fields or properties of a target.
// It keeps the start and end values, advances with game time and sets the eased value on the target.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using UnityEngine;

namespace Holoville.HOTween
{
    /// <summary>
    /// Runs one tween on a target. The constructor finds each named field or property by reflection
    /// and stores its converted end value. Step counts down the delay, reads the start values on
    /// first use, and sets eased, interpolated values until the last loop ends. GoToEnd sets the
    /// final values.
    /// </summary>
    public class Tweener
    {
        sealed class Property
        {
            internal Type type;
            internal Func<object> get;
            internal Action<object> set;
            internal object start;
            internal object end;
        }

        internal readonly object target;
        readonly float duration;
        readonly TweenParms parms;
        readonly List<Property> properties = new List<Property>();
        float delayLeft;
        float elapsed;
        bool started;

        internal Tweener(object target, float duration, TweenParms parms, bool from)
        {
            this.target = target;
            this.duration = Mathf.Max(0f, duration);
            this.parms = parms ?? new TweenParms();
            delayLeft = this.parms.delay;
            foreach (var p in this.parms.properties)
            {
                var property = Find(target, p.Key);
                if (property == null)
                {
                    Debug.LogWarning("HOTween: " + (target == null ? "null" : target.GetType().Name) + " has no field or property '" + p.Key + "' to tween");
                    continue;
                }
                object value = ConvertTo(p.Value, property.type);
                if (value == null)
                {
                    Debug.LogWarning("HOTween: cannot tween '" + p.Key + "' of type " + property.type.Name + " to " + p.Value);
                    continue;
                }
                property.end = value;
                properties.Add(property);
            }
            if (from)
            {
                // A From tween jumps to the given values now and plays back to the values the target had.
                foreach (var p in properties)
                {
                    object given = p.end;
                    p.end = p.get();
                    p.start = given;
                    p.set(given);
                }
                started = true;
            }
        }

        internal bool Endless { get { return parms.loops < 0; } }

        int LoopCount { get { return parms.loops == 0 ? 1 : parms.loops; } }

        internal Action OnCompleteCallback { get { return parms.onComplete; } }

        /// <summary>Advances by dt seconds; true once the last loop has ended.</summary>
        internal bool Step(float dt)
        {
            if (delayLeft > 0f)
            {
                delayLeft -= dt;
                if (delayLeft > 0f) return false;
                dt = -delayLeft;
                delayLeft = 0f;
            }
            Start();
            elapsed += dt;
            if (!Endless && elapsed >= duration * LoopCount)
            {
                GoToEnd();
                return true;
            }
            Apply(elapsed);
            return false;
        }

        /// <summary>Sets the values the tween has when its last loop ends.</summary>
        internal void GoToEnd()
        {
            Start();
            int last = LoopCount - 1;
            bool backwards = parms.loopType == LoopType.Yoyo && last % 2 == 1;
            Set(backwards ? 0f : 1f);
        }

        void Start()
        {
            if (started) return;
            started = true;
            foreach (var p in properties) p.start = p.get();
        }

        void Apply(float time)
        {
            if (duration <= 0f)
            {
                Set(1f);
                return;
            }
            int loop = (int)Math.Floor(time / duration);
            float fraction = (time - loop * duration) / duration;
            // Any loop type but Yoyo restarts each loop from the start values here. HOTween's
            // Incremental loops instead continue from where the previous loop ended.
            if (parms.loopType == LoopType.Yoyo && loop % 2 == 1) fraction = 1f - fraction;
            Set(fraction);
        }

        void Set(float fraction)
        {
            float k = Ease(parms.easeType, Mathf.Clamp01(fraction));
            foreach (var p in properties)
            {
                try
                {
                    p.set(Interpolate(p.start, p.end, k));
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }

        /// <summary>
        /// Ease types not listed here play linearly in this stub, unlike HOTween, which gives each
        /// its own curve.
        /// </summary>
        static float Ease(EaseType ease, float t)
        {
            switch (ease)
            {
                case EaseType.EaseInQuad:
                    return t * t;
                case EaseType.EaseOutQuad:
                    return t * (2f - t);
                case EaseType.EaseInOutQuad:
                    return t < 0.5f ? 2f * t * t : 1f - 2f * (1f - t) * (1f - t);
                case EaseType.EaseOutCirc:
                    return Mathf.Sqrt(1f - (t - 1f) * (t - 1f));
                case EaseType.EaseOutElastic:
                    if (t <= 0f || t >= 1f) return t;
                    // A decaying sine with a period of 0.3 that overshoots and settles on 1.
                    return Mathf.Pow(2f, -10f * t) * Mathf.Sin((t - 0.075f) * (2f * Mathf.PI) / 0.3f) + 1f;
                default:
                    return t;
            }
        }

        static object Interpolate(object a, object b, float k)
        {
            if (a is float) return (float)a + ((float)b - (float)a) * k;
            if (a is int) return (int)Math.Round((int)a + ((int)b - (int)a) * k);
            if (a is double) return (double)a + ((double)b - (double)a) * k;
            if (a is Vector2) return Vector2.LerpUnclamped((Vector2)a, (Vector2)b, k);
            if (a is Vector3) return Vector3.LerpUnclamped((Vector3)a, (Vector3)b, k);
            if (a is Vector4) return (Vector4)a + ((Vector4)b - (Vector4)a) * k;
            if (a is Color) return Color.LerpUnclamped((Color)a, (Color)b, k);
            if (a is Quaternion) return Quaternion.SlerpUnclamped((Quaternion)a, (Quaternion)b, k);
            return k < 1f ? a : b;
        }

        static object ConvertTo(object value, Type type)
        {
            if (value == null) return null;
            if (type.IsInstanceOfType(value)) return value;
            if (type == typeof(Vector2) && value is Vector3) return (Vector2)(Vector3)value;
            if (type == typeof(Vector3) && value is Vector2) return (Vector3)(Vector2)value;
            if (type.IsPrimitive && value is IConvertible)
                return System.Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
            return null;
        }

        /// <summary>The instance field or property of that name (public or not) on the target's type or its bases.</summary>
        static Property Find(object target, string name)
        {
            if (target == null) return null;
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = target.GetType(); t != null; t = t.BaseType)
            {
                var pi = t.GetProperty(name, flags);
                if (pi != null && pi.CanRead && pi.CanWrite && pi.GetIndexParameters().Length == 0)
                    return new Property { type = pi.PropertyType, get = () => pi.GetValue(target), set = v => pi.SetValue(target, v) };
                var fi = t.GetField(name, flags);
                if (fi != null && !fi.IsInitOnly)
                    return new Property { type = fi.FieldType, get = () => fi.GetValue(target), set = v => fi.SetValue(target, v) };
            }
            return null;
        }
    }
}
