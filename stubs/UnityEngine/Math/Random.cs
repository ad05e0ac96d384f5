// Stand-in for UnityEngine.Random (Unity engine; not rebuilt).

// Xorshift128 like Unity's, seeded with a fixed seed at start and on Engine.Reset so runs repeat; InitState reseeds.
using System;

namespace UnityEngine
{
    /// <summary>
    /// Only InitState, value, both Range overloads and onUnitSphere are offered here, and value is
    /// internal. Unity's Random also has insideUnitSphere, insideUnitCircle, rotation, state and
    /// ColorHSV, which are absent.
    /// </summary>
    public sealed class Random
    {
        const int DefaultSeed = 12345;
        static uint s0, s1, s2, s3;

        static Random() { InitState(DefaultSeed); }
        Random() { }

        static void ResetStandIn() { InitState(DefaultSeed); }

        public static void InitState(int seed)
        {
            s0 = (uint)seed;
            s1 = s0 * 1812433253u + 1u;
            s2 = s1 * 1812433253u + 1u;
            s3 = s2 * 1812433253u + 1u;
        }

        static uint Next()
        {
            uint t = s0 ^ (s0 << 11);
            s0 = s1; s1 = s2; s2 = s3;
            s3 = s3 ^ (s3 >> 19) ^ t ^ (t >> 8);
            return s3;
        }

        // In [0, 1], both ends included.
        internal static float value { get { return (Next() & 0x7FFFFFu) / 8388607f; } }

        public static float Range(float minInclusive, float maxInclusive)
        {
            float t = value;
            return minInclusive + (maxInclusive - minInclusive) * t;
        }

        public static int Range(int minInclusive, int maxExclusive)
        {
            if (minInclusive < maxExclusive) return (int)(minInclusive + Next() % (uint)((long)maxExclusive - minInclusive));
            if (minInclusive > maxExclusive) return (int)(minInclusive - Next() % (uint)((long)minInclusive - maxExclusive));
            return minInclusive;
        }

        public static Vector3 onUnitSphere
        {
            get
            {
                float z = Range(-1f, 1f);
                float angle = Range(0f, 2f * Mathf.PI);
                float r = (float)Math.Sqrt(Math.Max(0f, 1f - z * z));
                return new Vector3(r * (float)Math.Cos(angle), r * (float)Math.Sin(angle), z);
            }
        }
    }
}
