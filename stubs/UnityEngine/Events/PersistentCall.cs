// Part of the engine stand-in: a persistent listener of a UnityEvent (an entry of the editor's list).
using System;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;

namespace UnityEngine.Events {
    /// <summary>
    /// Calls a method (or property setter) by name on a target object, private ones too: with the
    /// argument given in the view when there is one, else with the event's own arguments when the
    /// method takes them, else with none.
    /// </summary>
    [Serializable]
    public class PersistentCall {
        public Object target;
        public string methodName;
        public string argument;

        internal void Invoke(object[] eventArgs) {
            // A destroyed target is skipped, as Unity does.
            if (this.target == null) {
                return;
            }
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            for (Type t = this.target.GetType(); t != null; t = t.BaseType) {
                foreach (MethodInfo m in t.GetMethods(flags | BindingFlags.DeclaredOnly)) {
                    if (m.Name != this.methodName && m.Name != "set_" + this.methodName) {
                        continue;
                    }
                    ParameterInfo[] ps = m.GetParameters();
                    object[] args = null;
                    if (this.argument != null) {
                        if (ps.Length == 1) {
                            args = new object[] { Convert(this.argument, ps[0].ParameterType) };
                        }
                    } else if (ps.Length == eventArgs.Length && Fits(ps, eventArgs)) {
                        args = eventArgs;
                    } else if (ps.Length == 0) {
                        args = new object[0];
                    }
                    if (args != null) {
                        m.Invoke(this.target, BindingFlags.DoNotWrapExceptions, null, args, null);
                        return;
                    }
                }
            }
            Debug.LogError("UnityEvent: no method " + this.methodName + " to call on " + this.target.name);
        }

        private static bool Fits(ParameterInfo[] ps, object[] args) {
            for (int i = 0; i < ps.Length; i++) {
                if (args[i] == null ? ps[i].ParameterType.IsValueType : !ps[i].ParameterType.IsInstanceOfType(args[i])) {
                    return false;
                }
            }
            return true;
        }

        private static object Convert(string value, Type type) {
            if (type == typeof(string)) {
                return value;
            }
            return TypeDescriptor.GetConverter(type).ConvertFromString(null, CultureInfo.InvariantCulture, value);
        }
    }
}
