// Engine stand-in: UnityEngine.Random, its own seeded xorshift128 generator (same seed, same sequence).
namespace UnityEngine {
    public static class Random {
        static uint s_X, s_Y, s_Z, s_W;

        static Random() {
            InitState(0);
        }

        public static void InitState(int seed) {
            s_X = (uint)seed;
            s_Y = s_X * 1812433253u + 1u;
            s_Z = s_Y * 1812433253u + 1u;
            s_W = s_Z * 1812433253u + 1u;
        }

        static uint Next() {
            uint t = s_X ^ (s_X << 11);
            s_X = s_Y;
            s_Y = s_Z;
            s_Z = s_W;
            s_W = s_W ^ (s_W >> 19) ^ t ^ (t >> 8);
            return s_W;
        }

        /// <summary>In [0, 1], both ends included.</summary>
        public static float value {
            get { return (Next() & 0x7FFFFFu) / (float)0x7FFFFF; }
        }

        /// <summary>In [min, max], both ends included.</summary>
        public static float Range(float min, float max) {
            return min + (max - min) * value;
        }

        /// <summary>In [min, max): max itself only when min == max.</summary>
        public static int Range(int min, int max) {
            if (min == max) return min;
            if (min < max) return (int)(min + (long)(Next() % (ulong)((long)max - min)));
            return (int)(min - (long)(Next() % (ulong)((long)min - max)));
        }
    }
}
