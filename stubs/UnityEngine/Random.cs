// Stand-in for the Unity engine's Random: a shared pseudo-random source with Unity's range rules.
namespace UnityEngine
{
    public static class Random
    {
        static readonly System.Random s_Random = new System.Random();

        static double Next01()
        {
            lock (s_Random) return s_Random.NextDouble();
        }

        // A float in [0, 1].
        public static float value { get { return (float)Next01(); } }

        // Inclusive of both ends.
        public static float Range(float min, float max) { return min + (max - min) * (float)Next01(); }

        // max is exclusive; min == max gives min; min > max gives a value in (max, min].
        public static int Range(int min, int max)
        {
            if (min == max) return min;
            long span = (long)max - min;
            long offset;
            lock (s_Random) offset = s_Random.NextInt64(System.Math.Abs(span));
            return (int)(span > 0 ? min + offset : min - offset);
        }
    }
}
