// Part of the engine stand-in: stands in for UnityEngine.Events.UnityEventBase (the listener lists).
using System;
using System.Collections.Generic;

namespace UnityEngine.Events {
    /// <summary>
    /// Persistent listeners (set in views, copied by Instantiate) are called first, then the runtime
    /// listeners added by code (not copied by Instantiate, as in Unity).
    /// </summary>
    [Serializable]
    public abstract class UnityEventBase {
        [SerializeField]
        private List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();
        private List<Delegate> m_Calls;

        private List<Delegate> calls {
            get { return this.m_Calls ?? (this.m_Calls = new List<Delegate>()); }
        }

        internal void AddPersistentListener(Object target, string method, string argument) {
            this.m_PersistentCalls.Add(new PersistentCall { target = target, methodName = method, argument = argument });
        }

        protected void AddCall(Delegate call) {
            this.calls.Add(call);
        }

        /// <summary>Calls the persistent listeners with the event's arguments, then hands each runtime listener to run.</summary>
        protected void Invoke(object[] args, Action<Delegate> run) {
            foreach (PersistentCall call in this.m_PersistentCalls.ToArray()) {
                call.Invoke(args);
            }
            foreach (Delegate d in this.calls.ToArray()) {
                run(d);
            }
        }
    }
}
