// Stand-in for the Unity engine: Time. Each frame lasts a fixed 1/30 s, times timeScale for game time.
namespace UnityEngine
{
    public static class Time
    {
        public const float FrameLength = 1f / 30f;

        public static float timeScale { get; set; } = 1f;
        public static float deltaTime { get; private set; }
        public static float time { get; private set; }
        public static float unscaledTime { get; private set; }
        /// <summary>
        /// Unity counts real time here, even mid-frame; this moves only one frame length per
        /// advance.
        /// </summary>
        public static float realtimeSinceStartup { get { return unscaledTime; } }
        public static int frameCount { get; private set; }

        internal static void Advance()
        {
            frameCount++;
            deltaTime = FrameLength * timeScale;
            time += deltaTime;
            unscaledTime += FrameLength;
        }

        internal static void Reset()
        {
            timeScale = 1f;
            deltaTime = 0f;
            time = 0f;
            unscaledTime = 0f;
            frameCount = 0;
        }
    }
}
