// Stand-in for UnityEngine.Random (Unity engine): pseudo-random numbers from System.Random.
namespace UnityEngine
{
    public static class Random
    {
        private static readonly System.Random s_Rng = new System.Random();

        // A float in [0, 1], both ends included as in Unity.
        public static float value
        {
            get { return s_Rng.Next(0x1000001) / (float)0x1000000; }
        }

        // min inclusive, max exclusive; returns min when min == max; when max < min the result lies in (max, min].
        public static int Range(int minInclusive, int maxExclusive)
        {
            if (minInclusive < maxExclusive)
            {
                return (int)(minInclusive + (long)(s_Rng.NextDouble() * ((long)maxExclusive - minInclusive)));
            }
            if (minInclusive > maxExclusive)
            {
                return (int)(minInclusive - (long)(s_Rng.NextDouble() * ((long)minInclusive - maxExclusive)));
            }
            return minInclusive;
        }
    }
}
