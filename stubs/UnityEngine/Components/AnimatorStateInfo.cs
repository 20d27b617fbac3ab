// Part of the engine stand-in: stands in for UnityEngine.AnimatorStateInfo.
namespace UnityEngine {
    public struct AnimatorStateInfo {
        private float m_Length;

        internal AnimatorStateInfo(float length) {
            this.m_Length = length;
        }

        /// <summary>The state's length in seconds.</summary>
        public float length {
            get { return this.m_Length; }
        }
    }
}
