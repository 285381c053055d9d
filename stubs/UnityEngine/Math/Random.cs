// Stand-in for UnityEngine.Random (headless engine stand-in).
using System;

namespace UnityEngine
{
    /// <summary>
    /// Draws from one locked System.Random; a seed repeats this stub's sequence, not the numbers
    /// Unity's own generator gives for it.
    /// </summary>
    public static class Random
    {
        static System.Random rng = new System.Random();
        static readonly object gate = new object();

        public static void InitState(int seed)
        {
            lock (gate) rng = new System.Random(seed);
        }

        static int NextInt(int maxExclusive)
        {
            lock (gate) return rng.Next(maxExclusive);
        }

        static long NextLong(long maxExclusive)
        {
            lock (gate) return rng.NextInt64(maxExclusive);
        }

        // Uniform in [0,1], both ends inclusive (24-bit resolution).
        public static float value => NextInt(0x1000001) / (float)0x1000000;

        public static float Range(float minInclusive, float maxInclusive)
        {
            float t = value;
            return minInclusive + (maxInclusive - minInclusive) * t;
        }

        // max exclusive; equal bounds return min; reversed bounds give (max, min] like Unity.
        public static int Range(int minInclusive, int maxExclusive)
        {
            if (minInclusive < maxExclusive)
                return (int)(minInclusive + NextLong((long)maxExclusive - minInclusive));
            if (minInclusive > maxExclusive)
                return (int)(minInclusive - NextLong((long)minInclusive - maxExclusive));
            return minInclusive;
        }
    }
}
