// Engine stand-in: UnityEngine.Object, the base of every engine object (identity, fake null,
// Instantiate, Destroy, DontDestroyOnLoad, FindObjectOfType).
using System;

namespace UnityEngine {
    public class Object {
        static int s_NextId;
        internal int m_InstanceID;
        internal string m_Name = "";
        internal bool m_Destroyed;

        public Object() {
            this.m_InstanceID = ++s_NextId;
        }

        /// <summary>A component shares the name of its GameObject.</summary>
        public string name {
            get { return this is Component c && c.m_GameObject is not null ? c.m_GameObject.m_Name : this.m_Name; }
            set {
                if (this is Component c && c.m_GameObject is not null) c.m_GameObject.m_Name = value;
                else this.m_Name = value;
            }
        }

        public override string ToString() {
            return this.name + " (" + this.GetType().FullName + ")";
        }

        internal static bool Alive(Object o) {
            return o is not null && !o.m_Destroyed;
        }

        // Destroyed objects compare equal to null, as Unity's fake null.
        public static bool operator ==(Object a, Object b) {
            bool aDead = !Alive(a), bDead = !Alive(b);
            if (aDead || bDead) return aDead && bDead;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) {
            return !(a == b);
        }

        public static implicit operator bool(Object o) {
            return Alive(o);
        }

        public override bool Equals(object other) {
            return other is Object o ? this == o : other == null && !Alive(this);
        }

        public override int GetHashCode() {
            return this.m_InstanceID;
        }

        /// <summary>A memberwise copy with its own identity (Instantiate of a plain asset).</summary>
        internal Object CloneShallow() {
            Object o = (Object)this.MemberwiseClone();
            o.m_InstanceID = ++s_NextId;
            o.m_Destroyed = false;
            return o;
        }

        public static Object Instantiate(Object original, Transform parent) {
            return Cloner.Clone(original, parent, false, default, default);
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) {
            return Cloner.Clone(original, null, true, position, rotation);
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object {
            return (T)Instantiate((Object)original, parent);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object {
            return (T)Instantiate((Object)original, position, rotation);
        }

        /// <summary>Takes effect at the end of the current frame.</summary>
        public static void Destroy(Object obj) {
            Destroy(obj, 0f);
        }

        /// <summary>Takes effect at the end of the first frame at least t seconds of game time later.</summary>
        public static void Destroy(Object obj, float t) {
            if (Alive(obj)) EngineLoop.ScheduleDestroy(obj, t);
        }

        /// <summary>Marks the root of the object's hierarchy to survive SceneManager.LoadScene.</summary>
        public static void DontDestroyOnLoad(Object target) {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go is not null) go.transform.root.gameObject.m_DontDestroy = true;
        }

        /// <summary>The first live component of type T on an active scene object (assets excluded).</summary>
        public static T FindObjectOfType<T>() where T : Object {
            foreach (GameObject go in EngineLoop.objects) {
                if (go.m_Destroyed || !go.activeInHierarchy) continue;
                if (go is T g) return g;
                foreach (Component c in go.m_Components) {
                    if (c is T t && !c.m_Destroyed) return t;
                }
            }
            return null;
        }
    }
}
