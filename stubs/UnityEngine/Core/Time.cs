// Engine stand-in: UnityEngine.Time, simulated: every frame is 1/60 s, no wall clock.
namespace UnityEngine {
    public static class Time {
        internal const float kStep = 1f / 60f;
        internal static double s_Time, s_Realtime;
        internal static int s_Frames;
        static float s_TimeScale = 1f;

        public static float timeScale {
            get { return s_TimeScale; }
            set { s_TimeScale = value; }
        }

        /// <summary>
        /// A fixed 1/60 s scaled by timeScale here, where Unity measures the real frame time.
        /// </summary>
        public static float deltaTime {
            get { return kStep * s_TimeScale; }
        }

        public static float realtimeSinceStartup {
            get { return (float)s_Realtime; }
        }

        internal static void Advance() {
            s_Time += kStep * s_TimeScale;
            s_Realtime += kStep;
            s_Frames++;
        }
    }
}
