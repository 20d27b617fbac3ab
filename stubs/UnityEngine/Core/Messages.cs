// Engine stand-in: Unity's message dispatch (Awake, Update, ... and SendMessage) by reflection.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {
    internal static class Messages {
        const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        /// <summary>The message methods of one component class (null where it has none).</summary>
        internal sealed class Table {
            internal MethodInfo awake, onEnable, start, update, lateUpdate, onGUI, onDisable, onDestroy;
            internal bool hook;
        }

        static readonly Dictionary<Type, Table> s_Tables = new Dictionary<Type, Table>();

        internal static Table Of(Type type) {
            if (s_Tables.TryGetValue(type, out Table t)) return t;
            t = new Table();
            if (typeof(MonoBehaviour).IsAssignableFrom(type)) {
                t.awake = Find(type, "Awake");
                t.onEnable = Find(type, "OnEnable");
                t.start = Find(type, "Start");
                t.update = Find(type, "Update");
                t.lateUpdate = Find(type, "LateUpdate");
                t.onGUI = Find(type, "OnGUI");
                t.onDisable = Find(type, "OnDisable");
                t.onDestroy = Find(type, "OnDestroy");
            }
            t.hook = type.GetMethod("OnEngineFrame", BindingFlags.Instance | BindingFlags.NonPublic).DeclaringType != typeof(Component);
            s_Tables[type] = t;
            return t;
        }

        /// <summary>The most derived parameterless method of that name, private ones included.</summary>
        static MethodInfo Find(Type type, string name) {
            for (Type k = type; k != null && k != typeof(MonoBehaviour); k = k.BaseType) {
                MethodInfo m = k.GetMethod(name, Declared, null, Type.EmptyTypes, null);
                if (m != null) return m;
            }
            return null;
        }

        /// <summary>Calls a message; an exception is logged and the engine goes on, as Unity does.</summary>
        internal static object Call(Component target, MethodInfo method, object[] args = null) {
            if (method == null) return null;
            try {
                return method.Invoke(target, args);
            } catch (TargetInvocationException e) {
                Debug.LogException(e.InnerException);
                return null;
            }
        }

        /// <summary>A method of that name taking no argument or the one given (null fits any reference parameter).</summary>
        internal static MethodInfo FindReceiver(Type type, string name, object value) {
            for (Type k = type; k != null && k != typeof(MonoBehaviour); k = k.BaseType) {
                MethodInfo noArg = null, oneArg = null;
                foreach (MethodInfo m in k.GetMethods(Declared)) {
                    if (m.Name != name) continue;
                    ParameterInfo[] ps = m.GetParameters();
                    if (ps.Length == 0) noArg = m;
                    else if (ps.Length == 1 && (value == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(value))) oneArg = m;
                }
                MethodInfo pick = value == null ? noArg ?? oneArg : oneArg ?? noArg;
                if (pick != null) return pick;
            }
            return null;
        }

        /// <summary>SendMessage: every MonoBehaviour on the object with a receiver.</summary>
        internal static void Send(GameObject go, string name, object value, SendMessageOptions options) {
            bool received = false;
            foreach (Component c in go.m_Components.ToArray()) {
                if (!(c is MonoBehaviour) || c.m_Destroyed) continue;
                MethodInfo m = FindReceiver(c.GetType(), name, value);
                if (m == null) continue;
                received = true;
                Call(c, m, m.GetParameters().Length == 1 ? new[] { value } : null);
            }
            if (!received && options == SendMessageOptions.RequireReceiver) {
                Debug.LogError("SendMessage " + name + " has no receiver!");
            }
        }
    }
}
