// Stand-in for Unity's math types (UnityEngine.Random): a seeded xorshift128 generator, so that runs repeat.
// It starts from seed 0; InitState(seed) starts the sequence over.
namespace UnityEngine
{
    public static class Random
    {
        static uint s0, s1, s2, s3;

        static Random() { InitState(0); }

        public static void InitState(int seed)
        {
            s0 = (uint)seed;
            s1 = 1812433253u * (s0 ^ (s0 >> 30)) + 1u;
            s2 = 1812433253u * (s1 ^ (s1 >> 30)) + 2u;
            s3 = 1812433253u * (s2 ^ (s2 >> 30)) + 3u;
        }

        static uint Next()
        {
            uint t = s0 ^ (s0 << 11);
            s0 = s1; s1 = s2; s2 = s3;
            s3 = s3 ^ (s3 >> 19) ^ t ^ (t >> 8);
            return s3;
        }

        // Both ends included.
        public static float Range(float min, float max)
        {
            float t = (Next() & 0x7FFFFFu) / 8388607f;
            return min + (max - min) * t;
        }

        // min included, max excluded (max < min counts down from min; equal ends give min).
        public static int Range(int min, int max)
        {
            if (min == max) return min;
            long span = (long)max - min;
            long offset = (long)(Next() % (ulong)(span < 0 ? -span : span));
            return (int)(span < 0 ? min - offset : min + offset);
        }
    }
}
