// Stand-in for UnityEngine.Random.
namespace UnityEngine
{
    public static class Random
    {
        static System.Random rng = new System.Random();

        public static void InitState(int seed) { rng = new System.Random(seed); }

        public static float value => (float)rng.NextDouble();

        // max is exclusive; equal bounds give min, and max < min gives a value in (max, min], as Unity.
        public static int Range(int min, int max)
        {
            if (min == max) return min;
            if (max > min) return rng.Next(min, max);
            return max + 1 + rng.Next(min - max);
        }

        public static float Range(float min, float max) => min + (max - min) * value;
    }
}
