// Engine stand-in: UnityEngine.Component and UnityEngine.Behaviour.
using System;

namespace UnityEngine {
    public class Component : Object {
        internal GameObject m_GameObject;
        internal Messages.Table m_Msg;

        public GameObject gameObject {
            get { return this.m_GameObject; }
        }

        public Transform transform {
            get { return this.m_GameObject.m_Transform; }
        }

        /// <summary>
        /// Called once a frame (after LateUpdate) on every enabled component of an active object whose
        /// class overrides it: the engine's own components (Animator) advance here.
        /// </summary>
        internal virtual void OnEngineFrame() {
        }

        public T GetComponent<T>() {
            return this.m_GameObject.GetComponent<T>();
        }

        public T GetComponentInChildren<T>(bool includeInactive = false) {
            return this.m_GameObject.GetComponentInChildren<T>(includeInactive);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false) {
            return this.m_GameObject.GetComponentsInChildren<T>(includeInactive);
        }
    }

    public class Behaviour : Component {
        [SerializeField] internal bool m_Enabled = true;

        /// <summary>Changing it sends OnEnable / OnDisable to a MonoBehaviour on an active object.</summary>
        public bool enabled {
            get { return this.m_Enabled; }
            set {
                if (this.m_Enabled == value) return;
                this.m_Enabled = value;
                EngineLoop.Sync(this);
            }
        }

        public bool isActiveAndEnabled {
            get { return this.m_Enabled && this.m_GameObject.activeInHierarchy; }
        }
    }
}
