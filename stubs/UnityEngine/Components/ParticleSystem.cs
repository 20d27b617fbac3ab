// Part of the engine stand-in: stands in for UnityEngine.ParticleSystem. No particles are simulated;
// a view sets `duration` and `startLifetime`, which main reports.
namespace UnityEngine {
    public sealed class ParticleSystem : Component {
        public float duration = 5f;
        public float startLifetime = 5f;

        public struct MinMaxCurve {
            public float constantMax;

            public MinMaxCurve(float constant) {
                this.constantMax = constant;
            }
        }

        public struct MainModule {
            private ParticleSystem m_System;

            internal MainModule(ParticleSystem system) {
                this.m_System = system;
            }

            public float duration {
                get { return this.m_System.duration; }
            }

            public MinMaxCurve startLifetime {
                get { return new MinMaxCurve(this.m_System.startLifetime); }
            }
        }

        public MainModule main {
            get { return new MainModule(this); }
        }

        /// <summary>No particles are simulated, so there is nothing to stop.</summary>
        public void Stop(bool withChildren = true) {
        }
    }
}
