// Engine stand-in: UnityEngine.GameObject (components, active state, Find, SendMessage).
using System;
using System.Collections.Generic;

namespace UnityEngine {
    public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }

    public sealed class GameObject : Object {
        internal Transform m_Transform;
        internal readonly List<Component> m_Components = new List<Component>();
        internal bool m_Active = true;
        internal bool m_DontDestroy;
        bool m_AssetFlag;

        /// <summary>
        /// A plain field, so any int is kept as the layer; Unity's layer property accepts only 0 to
        /// 31 and logs an error for any other value.
        /// </summary>
        public int layer;

        public GameObject() : this("New Game Object") {
        }

        public GameObject(string name, params Type[] components) {
            this.m_Name = name;
            this.m_Transform = new Transform();
            this.m_Transform.m_GameObject = this;
            this.m_Components.Add(this.m_Transform);
            EngineLoop.Register(this);
            EngineLoop.Register(this.m_Transform);
            foreach (Type t in components) this.AddComponent(t);
        }

        /// <summary>A prefab asset: set on the root, inherited by every object under it.</summary>
        internal bool isAsset {
            get { return this.m_AssetFlag || (this.m_Transform.m_Parent is not null && this.m_Transform.m_Parent.m_GameObject.isAsset); }
            set { this.m_AssetFlag = value; }
        }

        public Transform transform {
            get { return this.m_Transform; }
        }

        public GameObject gameObject {
            get { return this; }
        }

        public bool activeSelf {
            get { return this.m_Active; }
        }

        /// <summary>Active itself and all its parents; never true for a prefab asset.</summary>
        public bool activeInHierarchy {
            get {
                for (GameObject g = this; ; g = g.m_Transform.m_Parent.m_GameObject) {
                    if (!g.m_Active) return false;
                    if (g.m_Transform.m_Parent is null) return !g.m_AssetFlag;
                    if (g.m_AssetFlag) return false;
                }
            }
        }

        public void SetActive(bool value) {
            if (this.m_Active == value) return;
            this.m_Active = value;
            EngineLoop.SyncTree(this);
        }

        public T AddComponent<T>() where T : Component {
            return (T)this.AddComponent(typeof(T));
        }

        public Component AddComponent(Type componentType) {
            return this.AddComponentCore(componentType, true);
        }

        internal Component AddComponentCore(Type type, bool withRequired) {
            if (type == typeof(Transform)) return this.m_Transform;
            if (type == typeof(RectTransform)) return this.UseRectTransform();
            if (withRequired) {
                foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true)) {
                    if (this.GetComponent(req.m_Type) == null) this.AddComponentCore(req.m_Type, true);
                }
            }
            Component c = (Component)Activator.CreateInstance(type, true);
            c.m_GameObject = this;
            this.m_Components.Add(c);
            EngineLoop.Register(c);
            EngineLoop.Sync(c);
            return c;
        }

        /// <summary>Replaces the plain Transform by a RectTransform in place, as Unity does for UI objects.</summary>
        RectTransform UseRectTransform() {
            Transform old = this.m_Transform;
            if (old is RectTransform existing) return existing;
            RectTransform rt = new RectTransform();
            rt.m_GameObject = this;
            rt.m_LocalPosition = old.m_LocalPosition;
            rt.m_LocalRotation = old.m_LocalRotation;
            rt.m_LocalScale = old.m_LocalScale;
            rt.m_Parent = old.m_Parent;
            if (old.m_Parent is not null) old.m_Parent.m_Children[old.m_Parent.m_Children.IndexOf(old)] = rt;
            foreach (Transform child in old.m_Children) {
                child.m_Parent = rt;
                rt.m_Children.Add(child);
            }
            this.m_Components[0] = rt;
            this.m_Transform = rt;
            old.m_Destroyed = true;
            EngineLoop.Register(rt);
            return rt;
        }

        public T GetComponent<T>() {
            foreach (Component c in this.m_Components) {
                if (c is T t) return t;
            }
            return default(T);
        }

        public Component GetComponent(Type type) {
            foreach (Component c in this.m_Components) {
                if (type.IsInstanceOfType(c)) return c;
            }
            return null;
        }

        public T[] GetComponents<T>() {
            List<T> list = new List<T>();
            foreach (Component c in this.m_Components) {
                if (c is T t) list.Add(t);
            }
            return list.ToArray();
        }

        public T GetComponentInChildren<T>(bool includeInactive = false) {
            T[] all = this.GetComponentsInChildren<T>(includeInactive);
            return all.Length > 0 ? all[0] : default(T);
        }

        /// <summary>Depth first, this object included; inactive objects only when asked.</summary>
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) {
            List<T> list = new List<T>();
            this.CollectInChildren(list, includeInactive);
            return list.ToArray();
        }

        void CollectInChildren<T>(List<T> list, bool includeInactive) {
            if (!includeInactive && !this.activeInHierarchy) return;
            foreach (Component c in this.m_Components) {
                if (c is T t) list.Add(t);
            }
            foreach (Transform child in this.m_Transform.m_Children) child.m_GameObject.CollectInChildren(list, includeInactive);
        }

        /// <summary>An active scene object by name, or by a "a/b" path of names ("/a/b" starts at a root).</summary>
        public static GameObject Find(string name) {
            bool rootOnly = name.StartsWith("/");
            string[] parts = name.Trim('/').Split('/');
            foreach (GameObject go in EngineLoop.objects) {
                if (go.m_Destroyed || go.m_Name != parts[0] || !go.activeInHierarchy) continue;
                if (rootOnly && go.m_Transform.m_Parent is not null) continue;
                Transform t = go.m_Transform;
                for (int i = 1; i < parts.Length && t is not null; i++) {
                    Transform next = null;
                    foreach (Transform child in t.m_Children) {
                        if (child.m_GameObject.m_Name == parts[i] && child.m_GameObject.m_Active) { next = child; break; }
                    }
                    t = next;
                }
                if (t is not null) return t.m_GameObject;
            }
            return null;
        }

        public void SendMessage(string methodName, object value) {
            Messages.Send(this, methodName, value, SendMessageOptions.RequireReceiver);
        }

        public void SendMessage(string methodName, SendMessageOptions options) {
            Messages.Send(this, methodName, null, options);
        }
    }
}
