// Stand-in for the Unity engine: Random (the global random generator).
using System;

namespace UnityEngine
{
    /// <summary>
    /// Unity's global random generator, backed by a System.Random. Setting seed or calling
    /// InitState reseeds it, so a host that sets the seed gets a repeatable sequence.
    /// </summary>
    public static class Random
    {
        private static readonly object s_Lock = new object();
        private static int s_Seed = Environment.TickCount;
        private static System.Random s_Rng = new System.Random(s_Seed);

        /// <summary>The last seed given; setting it reseeds the generator.</summary>
        public static int seed
        {
            get
            {
                lock (s_Lock)
                {
                    return s_Seed;
                }
            }
            set
            {
                InitState(value);
            }
        }

        public static void InitState(int seed)
        {
            lock (s_Lock)
            {
                s_Seed = seed;
                s_Rng = new System.Random(seed);
            }
        }

        /// <summary>A float in [0, 1], both ends included.</summary>
        public static float value
        {
            get
            {
                lock (s_Lock)
                {
                    return s_Rng.Next(16777217) / 16777216f;
                }
            }
        }

        /// <summary>A float in [min, max], both ends included.</summary>
        public static float Range(float min, float max)
        {
            return min + (max - min) * value;
        }

        /// <summary>
        /// An int in [min, max): the maximum is excluded. Returns min when min == max; when
        /// min &gt; max the result lies in (max, min], as in Unity.
        /// </summary>
        public static int Range(int min, int max)
        {
            lock (s_Lock)
            {
                if (min < max)
                {
                    return (int)(min + s_Rng.NextInt64((long)max - min));
                }
                if (min > max)
                {
                    return (int)(min - s_Rng.NextInt64((long)min - max));
                }
                return min;
            }
        }
    }
}
