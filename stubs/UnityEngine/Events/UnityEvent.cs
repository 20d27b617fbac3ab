// Part of the engine stand-in: stands in for UnityEngine.Events.UnityEvent and UnityEvent<T0>.
using System;

namespace UnityEngine.Events {
    /// <summary>
    /// Unlike Unity, UnityEvent&lt;T0&gt; here has no AddListener, and neither event has
    /// RemoveListener.
    /// </summary>
    [Serializable]
    public class UnityEvent : UnityEventBase {
        public void AddListener(UnityAction call) {
            this.AddCall(call);
        }

        public void Invoke() {
            this.Invoke(new object[0], d => ((UnityAction)d)());
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase {
        public void Invoke(T0 arg0) {
            this.Invoke(new object[] { arg0 }, d => ((UnityAction<T0>)d)(arg0));
        }
    }
}
