// Engine stand-in: UnityEngine.MonoBehaviour (lifecycle state kept for EngineLoop, coroutines, print).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine {
    public class MonoBehaviour : Behaviour {
        internal bool m_Awoken;
        internal bool m_EnabledState;
        internal bool m_Started;
        internal readonly List<Coroutine> m_Coroutines = new List<Coroutine>();

        /// <summary>Runs the routine at once up to its first yield; null (and an error) on an inactive object.</summary>
        public Coroutine StartCoroutine(IEnumerator routine) {
            if (!this.m_GameObject.activeInHierarchy) {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + this.name + "' is inactive!");
                return null;
            }
            return Coroutine.Start(this, routine);
        }

        public void StopCoroutine(Coroutine routine) {
            if (routine != null && routine.m_Owner == this) routine.Stop();
        }

        public void StopAllCoroutines() {
            foreach (Coroutine c in this.m_Coroutines.ToArray()) c.Stop();
        }

        public static void print(object message) {
            Debug.Log(message);
        }
    }
}
