// Part of the engine stand-in: stands in for UnityEngine.ParticleSystem. No particles are simulated;
// a view sets `duration` and `startLifetime`, which main reports.
namespace UnityEngine {
    public sealed class ParticleSystem : Component {
        public float duration = 5f;
        public float startLifetime = 5f;
        public bool playOnAwake = true;
        /// <summary>Not serialized, so a copy starts as playOnAwake says.</summary>
        private bool? m_Playing;

        public struct MinMaxCurve {
            public float constantMin;
            public float constantMax;

            public MinMaxCurve(float constant) {
                this.constantMin = constant;
                this.constantMax = constant;
            }

            public float constant {
                get { return this.constantMax; }
            }

            public static implicit operator MinMaxCurve(float constant) {
                return new MinMaxCurve(constant);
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

        public bool isPlaying {
            get { return this.m_Playing ?? this.playOnAwake; }
        }

        public void Play(bool withChildren = true) {
            this.SetPlaying(true, withChildren);
        }

        public void Stop(bool withChildren = true) {
            this.SetPlaying(false, withChildren);
        }

        private void SetPlaying(bool playing, bool withChildren) {
            foreach (ParticleSystem ps in withChildren ? this.GetComponentsInChildren<ParticleSystem>(true) : new[] { this }) {
                ps.m_Playing = playing;
            }
        }
    }
}
