// Stand-in for Unity's Random (UnityEngine): seedable pseudo-random numbers.
namespace UnityEngine
{
    public static class Random
    {
        static System.Random _rng = new System.Random();

        /// <summary>
        /// Seeds System.Random, so a seed's sequence differs from Unity's.
        /// </summary>
        public static void InitState(int seed) { _rng = new System.Random(seed); }

        public static float value { get { return (float)(_rng.Next(0, 16777217) / 16777216.0); } }
        public static float Range(float min, float max) { return min + (max - min) * value; }
        public static int Range(int min, int max) { return max <= min ? min : _rng.Next(min, max); }
    }
}
