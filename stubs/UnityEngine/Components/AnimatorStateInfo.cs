// Part of the engine stand-in: stands in for UnityEngine.AnimatorStateInfo.
namespace UnityEngine {
    public struct AnimatorStateInfo {
        private string m_Name;
        private float m_Length;
        private float m_NormalizedTime;

        internal AnimatorStateInfo(string name, float length, float normalizedTime) {
            this.m_Name = name;
            this.m_Length = length;
            this.m_NormalizedTime = normalizedTime;
        }

        /// <summary>The state's length in seconds.</summary>
        public float length {
            get { return this.m_Length; }
        }

        /// <summary>0 at the start of the state, 1 at its end.</summary>
        public float normalizedTime {
            get { return this.m_NormalizedTime; }
        }

        public bool IsName(string name) {
            return name == this.m_Name || name == "Base Layer." + this.m_Name;
        }
    }
}
