// Engine stand-in: the deep copy behind Object.Instantiate, by Unity's serialization rules.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine {
    internal static class Cloner {
        const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly object Skip = new object();

        /// <summary>
        /// Copies the original's whole object tree (a component copies its object's tree and returns
        /// the copy's counterpart). Awake/OnEnable run once the copy is complete and re-pointed.
        /// </summary>
        internal static Object Clone(Object original, Transform parent, bool setPose, Vector3 position, Quaternion rotation) {
            if (original is not (GameObject or Component)) {
                Object copy = original.CloneShallow();
                copy.name = original.name + "(Clone)";
                return copy;
            }
            GameObject source = original as GameObject ?? ((Component)original).m_GameObject;
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            List<Component> pairs = new List<Component>();
            using (EngineLoop.DeferAwake()) {
                GameObject root = CopyTree(source, map, pairs);
                for (int i = 0; i < pairs.Count; i += 2) CopyFields(pairs[i], pairs[i + 1], map, 0);
                root.m_Name = source.m_Name + "(Clone)";
                Transform t = root.m_Transform;
                if (parent is not null) {
                    t.SetParent(parent, false);
                } else if (!setPose) {
                    setPose = true;
                    position = source.m_Transform.position;
                    rotation = source.m_Transform.rotation;
                }
                if (setPose) {
                    t.position = position;
                    t.rotation = rotation;
                }
            }
            return map[original];
        }

        /// <summary>Builds the copy's objects and components, recording original → copy.</summary>
        static GameObject CopyTree(GameObject source, Dictionary<Object, Object> map, List<Component> pairs) {
            GameObject copy = new GameObject(source.m_Name);
            copy.m_Active = source.m_Active;
            copy.layer = source.layer;
            map[source] = copy;
            if (source.m_Transform is RectTransform) copy.AddComponentCore(typeof(RectTransform), false);
            foreach (Component c in source.m_Components) {
                Component d = c is Transform ? copy.m_Transform : copy.AddComponentCore(c.GetType(), false);
                map[c] = d;
                pairs.Add(c);
                pairs.Add(d);
            }
            foreach (Transform child in source.m_Transform.m_Children) {
                Transform t = CopyTree(child.m_GameObject, map, pairs).m_Transform;
                t.m_Parent = copy.m_Transform;
                copy.m_Transform.m_Children.Add(t);
            }
            return copy;
        }

        /// <summary>Every public or [SerializeField] instance field, base classes included
        /// (readonly and [NonSerialized] ones are not saved by Unity, so not copied).</summary>
        static void CopyFields(object source, object target, Dictionary<Object, Object> map, int depth) {
            for (Type t = source.GetType(); t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType) {
                foreach (FieldInfo f in t.GetFields(Declared)) {
                    if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
                    if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false)) continue;
                    object v = Map(f.GetValue(source), map, depth);
                    if (v != Skip) f.SetValue(target, v);
                }
            }
        }

        /// <summary>
        /// One value by the copy rules: an engine object inside the copied tree → its copy, outside →
        /// the same; plain values as is; arrays and lists → new ones; a [Serializable] class or struct
        /// → copied field by field; anything else (delegates, dictionaries, ...) is not copied (Skip).
        /// </summary>
        static object Map(object v, Dictionary<Object, Object> map, int depth) {
            if (v == null) return null;
            if (v is Object o) return map.TryGetValue(o, out Object copy) ? copy : o;
            Type t = v.GetType();
            if (v is string || t.IsPrimitive || t.IsEnum) return v;
            if (v is Delegate) return Skip;
            if (t.IsArray) {
                Array a = (Array)v;
                Array n = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) {
                    object e = Map(a.GetValue(i), map, depth);
                    if (e != Skip) n.SetValue(e, i);
                }
                return n;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) {
                IList n = (IList)Activator.CreateInstance(t);
                foreach (object item in (IList)v) {
                    object e = Map(item, map, depth);
                    n.Add(e == Skip ? null : e);
                }
                return n;
            }
            bool serializable = t.IsDefined(typeof(SerializableAttribute), false) && !(t.Namespace ?? "").StartsWith("System");
            if (!serializable || depth >= 10) return t.IsValueType ? v : Skip;
            object result = t.IsValueType ? v : New(t);
            CopyFields(v, result, map, depth + 1);
            return result;
        }

        static object New(Type t) {
            ConstructorInfo ctor = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            return ctor != null ? ctor.Invoke(null) : RuntimeHelpers.GetUninitializedObject(t);
        }
    }
}
