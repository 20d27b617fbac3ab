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

        public string tag {
            get { return this.m_GameObject.tag; }
            set { this.m_GameObject.tag = value; }
        }

        public bool CompareTag(string tag) {
            return this.m_GameObject.tag == tag;
        }

        /// <summary>
        /// Called once a frame (after LateUpdate) on every enabled component of an active object whose
        /// class overrides it: the engine's own components (Animator, ParticleSystem) advance here.
        /// </summary>
        internal virtual void OnEngineFrame() {
        }

        public T GetComponent<T>() {
            return this.m_GameObject.GetComponent<T>();
        }

        public Component GetComponent(Type type) {
            return this.m_GameObject.GetComponent(type);
        }

        public T[] GetComponents<T>() {
            return this.m_GameObject.GetComponents<T>();
        }

        public T GetComponentInChildren<T>(bool includeInactive = false) {
            return this.m_GameObject.GetComponentInChildren<T>(includeInactive);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false) {
            return this.m_GameObject.GetComponentsInChildren<T>(includeInactive);
        }

        public T GetComponentInParent<T>() {
            return this.m_GameObject.GetComponentInParent<T>();
        }

        public void SendMessage(string methodName) {
            this.m_GameObject.SendMessage(methodName);
        }

        public void SendMessage(string methodName, object value) {
            this.m_GameObject.SendMessage(methodName, value);
        }

        public void SendMessage(string methodName, SendMessageOptions options) {
            this.m_GameObject.SendMessage(methodName, options);
        }

        public void SendMessage(string methodName, object value, SendMessageOptions options) {
            this.m_GameObject.SendMessage(methodName, value, options);
        }

        public void BroadcastMessage(string methodName, object parameter = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) {
            this.m_GameObject.BroadcastMessage(methodName, parameter, options);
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
