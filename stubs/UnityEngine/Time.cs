// Stand-in for the Unity engine's Time: the scaled frame clock advanced by PlayerLoop, and the wall clock.
using System.Diagnostics;

namespace UnityEngine
{
    public static class Time
    {
        static Stopwatch s_Clock = Stopwatch.StartNew();
        static float s_Time, s_DeltaTime, s_TimeScale = 1f;
        static int s_FrameCount;

        public static float time { get { return s_Time; } }
        public static float deltaTime { get { return s_DeltaTime; } }
        public static float timeScale { get { return s_TimeScale; } set { s_TimeScale = value < 0f ? 0f : value; } }
        public static float realtimeSinceStartup { get { return (float)s_Clock.Elapsed.TotalSeconds; } }
        public static int frameCount { get { return s_FrameCount; } }
        public static float timeSinceLevelLoad { get { return s_Time; } }  // only additive loads happen

        internal static void Advance(float unscaledDeltaTime)
        {
            // No cap is applied here, unlike Unity, which limits deltaTime to
            // Time.maximumDeltaTime.
            s_DeltaTime = unscaledDeltaTime * s_TimeScale;
            s_Time += s_DeltaTime;
        }

        internal static void EndFrame() { s_FrameCount++; }

        internal static void Reset()
        {
            s_Time = s_DeltaTime = 0f;
            s_TimeScale = 1f;
            s_FrameCount = 0;
            s_Clock = Stopwatch.StartNew();
        }
    }
}
